/*
 * Typed DataSet with one table, ProfilePropertyHierarchy, in which each property row pairs the
 * profile's own ID and value with the parent's ID, value and profile name, plus a description. The
 * parameterless constructor builds the schema through InitializeDerivedDataSet. The typed accessor
 * finds the table by the name its constructor passes to the base class, so those two strings must
 * stay equal. Rows reach each column by its name string, so renaming a column breaks every
 * property that still uses the old string.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Profile
{
    /// <summary>
    /// A profile's properties with those it inherits: a null ProfilePropertyID means "not on this profile", -1 "not saved yet", and a ParentProfilePropertyID above 0 "inherited".
    /// </summary>
    [Serializable]
    public class dsdProfilePropertyHeirarchy : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so the schema travels with serialized data unless a caller
        /// picks another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdProfilePropertyHeirarchy()
        {
            InitializeDerivedDataSet();
        }

        protected dsdProfilePropertyHeirarchy(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdProfilePropertyHeirarchy";
            // The table's constructor adds all seven columns, so the table is complete before it
            // joins the set.
            Tables.Add(new ProfilePropertyHierarchyDataTable());
        }

        public ProfilePropertyHierarchyDataTable ProfilePropertyHierarchy
        {
            // Looks the table up by name and casts it. The cast fails if a table of another type
            // holds that name.
            get { return (ProfilePropertyHierarchyDataTable)Tables["ProfilePropertyHierarchy"]; }
        }

        [Serializable]
        public class ProfilePropertyHierarchyDataTable : TypedTable<ProfilePropertyHierarchyRow>
        {
            public ProfilePropertyHierarchyDataTable() : base("ProfilePropertyHierarchy")
            {
                AddColumn("ProfilePropertyID", typeof(long));
                AddColumn("ParentProfilePropertyID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
                AddColumn("ParentPropertyValue", typeof(string));
                AddColumn("ParentProfileName", typeof(string));
                AddColumn("Description", typeof(string));
            }

            /// <summary>
            /// The parameters follow the order in which the constructor adds the columns, so
            /// adding, removing or moving a column means changing this list too. ProfilePropertyID
            /// is a plain long here, so a row that is not on this profile is added with some value
            /// and then cleared with SetProfilePropertyIDNull.
            /// </summary>
            public ProfilePropertyHierarchyRow AddProfilePropertyHierarchyRow(long ProfilePropertyID, long ParentProfilePropertyID, string PropertyName, string PropertyValue, string ParentPropertyValue, string ParentProfileName, string Description)
            {
                return AddRow(ProfilePropertyID, ParentProfilePropertyID, PropertyName, PropertyValue, ParentPropertyValue, ParentProfileName, Description);
            }
        }

        public class ProfilePropertyHierarchyRow : TypedRow
        {
            public ProfilePropertyHierarchyRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A long cannot carry a null, so call IsProfilePropertyIDNull first on any row that
            /// may not be on this profile.
            /// </summary>
            public long ProfilePropertyID
            {
                get { return Get<long>("ProfilePropertyID"); }
                set { Set("ProfilePropertyID", value); }
            }

            public long ParentProfilePropertyID
            {
                get { return Get<long>("ParentProfilePropertyID"); }
                set { Set("ParentProfilePropertyID", value); }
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

            public string ParentPropertyValue
            {
                get { return Get<string>("ParentPropertyValue"); }
                set { Set("ParentPropertyValue", value); }
            }

            public string ParentProfileName
            {
                get { return Get<string>("ParentProfileName"); }
                set { Set("ParentProfileName", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public bool IsProfilePropertyIDNull()
            {
                return IsNull("ProfilePropertyID");
            }

            public void SetProfilePropertyIDNull()
            {
                Set("ProfilePropertyID", null);
            }
        }
    }
}
