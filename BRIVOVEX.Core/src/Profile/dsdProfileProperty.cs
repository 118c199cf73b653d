/*
 * Defines a typed DataSet with a single ProfileProperty table of named values per profile, built
 * on the TypedTable and TypedRow helpers. The public constructor adds the table through
 * InitializeDerivedDataSet, the ProfileProperty accessor fetches it back by name, and
 * AddProfilePropertyRow fills a row positionally.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// Named property values stored for a profile (for example the plugin XAML snippets).
    /// </summary>
    [Serializable]
    public class dsdProfileProperty : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfileProperty()
        {
            InitializeDerivedDataSet();
        }

        protected dsdProfileProperty(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProfileProperty";
            Tables.Add(new ProfilePropertyDataTable());
        }

        public ProfilePropertyDataTable ProfileProperty
        {
            // Yields null if no table named ProfileProperty is in the collection.
            get { return (ProfilePropertyDataTable)Tables["ProfileProperty"]; }
        }

        [Serializable]
        public class ProfilePropertyDataTable : TypedTable<ProfilePropertyRow>
        {
            public ProfilePropertyDataTable() : base("ProfileProperty")
            {
                // ProfilePropertyID comes from AddIdentity, which is why AddProfilePropertyRow
                // passes null in that first slot.
                AddIdentity("ProfilePropertyID");
                AddColumn("ProfileID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
                AddColumn("IsEnabled", typeof(bool));
            }

            public ProfilePropertyRow AddProfilePropertyRow(long ProfileID, string PropertyName, string PropertyValue, bool IsEnabled)
            {
                // The remaining four values follow the column order, so ProfileID goes to the
                // second column and IsEnabled to the fifth.
                return AddRow(null, ProfileID, PropertyName, PropertyValue, IsEnabled);
            }
        }

        /// <summary>
        /// Exposes ProfilePropertyID, PropertyName and PropertyValue; ProfileID and IsEnabled have
        /// no property here and are read by column name.
        /// </summary>
        public class ProfilePropertyRow : TypedRow
        {
            public ProfilePropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ProfilePropertyID
            {
                get { return Get<long>("ProfilePropertyID"); }
                set { Set("ProfilePropertyID", value); }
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
        }
    }
}
