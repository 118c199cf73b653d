/*
 * Defines a typed DataSet with two unrelated tables, Property and Permission, built on the
 * TypedTable and TypedRow helpers. The public constructor adds them through
 * InitializeDerivedDataSet in that order. The Property and Permission accessors fetch them back by
 * the names their constructors pass to the base. Neither table has an Add...Row helper, and each
 * row class reads and writes its cells by column name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile.Defaults
{
    /// <summary>
    /// The property names a profile can be given (Property, which must stay the first table) and the permission keys.
    /// </summary>
    [Serializable]
    public class dsdPropertyRef : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdPropertyRef()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Passes false so the DataSet base does not build the schema from the stream; nothing else
        /// runs here.
        /// </summary>
        protected dsdPropertyRef(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdPropertyRef";
            // Adding Property first is what places it at Tables[0]; inserting another table before
            // it would move it.
            Tables.Add(new PropertyDataTable());
            Tables.Add(new PermissionDataTable());
        }

        public PropertyDataTable Property
        {
            // Returns null rather than throwing when no table named Property is present, since the
            // collection's name indexer behaves that way.
            get { return (PropertyDataTable)Tables["Property"]; }
        }

        public PermissionDataTable Permission
        {
            get { return (PermissionDataTable)Tables["Permission"]; }
        }

        [Serializable]
        public class PropertyDataTable : TypedTable<PropertyRow>
        {
            public PropertyDataTable() : base("Property")
            {
                // Only PropertyName here and PermissionKey below pass true as AddColumn's third
                // argument.
                AddColumn("PropertyName", typeof(string), true);
                AddColumn("Description", typeof(string));
                AddColumn("IsDeployment", typeof(bool));
                AddColumn("IsSession", typeof(bool));
                AddColumn("IsProfile", typeof(bool));
            }
        }

        [Serializable]
        public class PermissionDataTable : TypedTable<PermissionRow>
        {
            public PermissionDataTable() : base("Permission")
            {
                AddColumn("PermissionKey", typeof(string), true);
            }
        }

        /// <summary>
        /// Every one of the five columns has a matching property, each keyed by the same column
        /// name string used in the table constructor, so the two must be renamed together.
        /// </summary>
        public class PropertyRow : TypedRow
        {
            public PropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PropertyName
            {
                get { return Get<string>("PropertyName"); }
                set { Set("PropertyName", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public bool IsDeployment
            {
                get { return Get<bool>("IsDeployment"); }
                set { Set("IsDeployment", value); }
            }

            public bool IsSession
            {
                get { return Get<bool>("IsSession"); }
                set { Set("IsSession", value); }
            }

            public bool IsProfile
            {
                get { return Get<bool>("IsProfile"); }
                set { Set("IsProfile", value); }
            }
        }

        public class PermissionRow : TypedRow
        {
            public PermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }
    }
}
