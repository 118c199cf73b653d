/*
 * Defines a typed DataSet of two unrelated tables, AvailableProperties and ProfilePropertyValues,
 * built on the TypedTable and TypedRow helpers. The public constructor adds both tables through
 * InitializeDerivedDataSet. The typed accessors then fetch them back by the same names passed to
 * each table's base constructor. Each table's Add...Row method hands its values to AddRow in the
 * order the constructor added the columns, and each row class reads and writes its cells by column
 * name. No relation links the two tables.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile.Defaults
{
    /// <summary>
    /// Client-built profile default values (sent by IProp.SetProfilePropertyDefaults and IPropertyRef.SaveDefaults):
    /// the properties a table offers and the value rows of the selected ones.
    /// </summary>
    [Serializable]
    public class dsdFabricatedData : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema, so serialized instances carry their schema unless a caller
        /// changes it through the property below.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Builds the empty schema; without this call both typed table accessors would return null.
        /// </summary>
        public dsdFabricatedData()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Deserialization constructor: false tells the DataSet base not to construct the schema
        /// from the stream, and this body adds nothing further.
        /// </summary>
        protected dsdFabricatedData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdFabricatedData";
            // The Add order fixes the table indexes: AvailableProperties is Tables[0] and
            // ProfilePropertyValues is Tables[1].
            Tables.Add(new AvailablePropertiesDataTable());
            Tables.Add(new ProfilePropertyValuesDataTable());
        }

        public AvailablePropertiesDataTable AvailableProperties
        {
            // Looks the table up by the name given to its base constructor; if no table of that
            // name is present, the collection's name indexer yields null and so does this
            // property.
            get { return (AvailablePropertiesDataTable)Tables["AvailableProperties"]; }
        }

        public ProfilePropertyValuesDataTable ProfilePropertyValues
        {
            get { return (ProfilePropertyValuesDataTable)Tables["ProfilePropertyValues"]; }
        }

        [Serializable]
        public class AvailablePropertiesDataTable : TypedTable<AvailablePropertiesRow>
        {
            public AvailablePropertiesDataTable() : base("AvailableProperties")
            {
                // Column order matters: AddAvailablePropertiesRow passes its nine values
                // positionally in exactly this order.
                AddColumn("PropertyName", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("IsDeployment", typeof(bool));
                AddColumn("IsSession", typeof(bool));
                AddColumn("IsProfile", typeof(bool));
                AddColumn("IsAvailable", typeof(bool));
                AddColumn("ColumnName", typeof(string));
                AddColumn("IsSelected", typeof(bool));
                AddColumn("DictionaryTableFieldID", typeof(long));
            }

            public AvailablePropertiesRow AddAvailablePropertiesRow(string PropertyName, string Description, bool IsDeployment, bool IsSession, bool IsProfile,
                bool IsAvailable, string ColumnName, bool IsSelected, long DictionaryTableFieldID)
            {
                // For example, the third value, IsDeployment, lands in the third column;
                // reordering either list shifts every later value into the wrong column.
                return AddRow(PropertyName, Description, IsDeployment, IsSession, IsProfile, IsAvailable, ColumnName, IsSelected, DictionaryTableFieldID);
            }
        }

        /// <summary>
        /// Offers typed access to six of the nine columns; IsDeployment, IsSession and IsProfile
        /// have no property here and are reached through the row's column indexer.
        /// </summary>
        public class AvailablePropertiesRow : TypedRow
        {
            public AvailablePropertiesRow(DataRowBuilder builder) : base(builder)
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

            public bool IsAvailable
            {
                get { return Get<bool>("IsAvailable"); }
                set { Set("IsAvailable", value); }
            }

            public string ColumnName
            {
                get { return Get<string>("ColumnName"); }
                set { Set("ColumnName", value); }
            }

            public bool IsSelected
            {
                get { return Get<bool>("IsSelected"); }
                set { Set("IsSelected", value); }
            }

            public long DictionaryTableFieldID
            {
                get { return Get<long>("DictionaryTableFieldID"); }
                set { Set("DictionaryTableFieldID", value); }
            }
        }

        [Serializable]
        public class ProfilePropertyValuesDataTable : TypedTable<ProfilePropertyValuesRow>
        {
            public ProfilePropertyValuesDataTable() : base("ProfilePropertyValues")
            {
                // As with the other table, these nine columns line up one for one with the
                // arguments of AddProfilePropertyValuesRow.
                AddColumn("ProfileID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("PropertyValue", typeof(string));
                AddColumn("IsProfile", typeof(bool));
                AddColumn("DatabasePrefix", typeof(string));
                AddColumn("ColumnName", typeof(string));
                AddColumn("InheritedValue", typeof(string));
                AddColumn("DictionaryTableFieldID", typeof(long));
            }

            public ProfilePropertyValuesRow AddProfilePropertyValuesRow(long ProfileID, string PropertyName, string Description, string PropertyValue, bool IsProfile,
                string DatabasePrefix, string ColumnName, string InheritedValue, long DictionaryTableFieldID)
            {
                return AddRow(ProfileID, PropertyName, Description, PropertyValue, IsProfile, DatabasePrefix, ColumnName, InheritedValue, DictionaryTableFieldID);
            }
        }

        /// <summary>
        /// Typed access covers ProfileID, PropertyName, PropertyValue and InheritedValue; the other
        /// five columns are reached by name, and the three methods below write or test DBNull
        /// directly.
        /// </summary>
        public class ProfilePropertyValuesRow : TypedRow
        {
            public ProfilePropertyValuesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public string PropertyName
            {
                get { return Get<string>("PropertyName"); }
                set { Set("PropertyName", value); }
            }

            public string PropertyValue
            {
                get { return Get<string>("PropertyValue"); }
                set { Set("PropertyValue", value); }
            }

            public string InheritedValue
            {
                get { return Get<string>("InheritedValue"); }
                set { Set("InheritedValue", value); }
            }

            public void SetPropertyValueNull()
            {
                // Writes DBNull through the row indexer rather than the typed setter, which takes
                // a string.
                this["PropertyValue"] = DBNull.Value;
            }

            public bool IsInheritedValueNull()
            {
                // DataRow.IsNull is true when the cell holds DBNull, so callers can test this
                // before reading InheritedValue through its property.
                return IsNull("InheritedValue");
            }

            public void SetInheritedValueNull()
            {
                this["InheritedValue"] = DBNull.Value;
            }
        }
    }
}
