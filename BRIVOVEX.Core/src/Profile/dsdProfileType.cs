/*
 * Typed DataSet holding one table, ProfileType, with a short ProfileTypeID and a Name per row. The
 * parameterless constructor builds it through InitializeDerivedDataSet, and the ProfileType
 * accessor finds the table by the same name the table constructor passes to its base.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// The profile types a profile can have.
    /// </summary>
    [Serializable]
    public class dsdProfileType : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfileType()
        {
            InitializeDerivedDataSet();
        }

        protected dsdProfileType(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProfileType";
            Tables.Add(new ProfileTypeDataTable());
        }

        public ProfileTypeDataTable ProfileType
        {
            get { return (ProfileTypeDataTable)Tables["ProfileType"]; }
        }

        [Serializable]
        public class ProfileTypeDataTable : TypedTable<ProfileTypeRow>
        {
            public ProfileTypeDataTable() : base("ProfileType")
            {
                // Only the ID column is added with the third argument set to true. The ID is a
                // short, so it ranges from -32768 to 32767.
                AddColumn("ProfileTypeID", typeof(short), true);
                AddColumn("Name", typeof(string));
            }
        }

        public class ProfileTypeRow : TypedRow
        {
            public ProfileTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public short ProfileTypeID
            {
                // Reads the column by name, so the string has to match the one the table
                // constructor uses.
                get { return Get<short>("ProfileTypeID"); }
                set { Set("ProfileTypeID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }
        }
    }
}
