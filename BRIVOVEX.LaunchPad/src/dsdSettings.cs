/*
 * A typed DataSet that holds string name/value pairs in one table named Setting, whose Name and
 * Value columns SettingRow reads and writes. The parameterless constructor builds that table
 * through InitializeDerivedDataSet, and Setting fetches it back by name. FindByName and
 * AddSettingRow go through the TypedTable helpers FindRow and AddRow.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// The LaunchPad's local settings (LaunchPadSettings.xml): one row per named value.
    /// </summary>
    [Serializable]
    public class dsdSettings : DataSet
    {
        /// <summary>
        /// Starts as IncludeSchema, so serializing the DataSet writes the schema along with the
        /// data; the field keeps whatever value a caller sets.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdSettings()
        {
            InitializeDerivedDataSet();
        }

        protected dsdSettings(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdSettings";
            Tables.Add(new SettingDataTable());
        }

        public SettingDataTable Setting
        {
            // Gives null, not an exception, when no table named Setting is present.
            get { return (SettingDataTable)Tables["Setting"]; }
        }

        [Serializable]
        public class SettingDataTable : TypedTable<SettingRow>
        {
            public SettingDataTable() : base("Setting")
            {
                AddColumn("Name", typeof(string), true);
                AddColumn("Value", typeof(string));
            }

            public SettingRow FindByName(string Name)
            {
                return FindRow(Name);
            }

            public SettingRow AddSettingRow(string Name, string Value)
            {
                // Values go in column order: Name first, then Value.
                return AddRow(Name, Value);
            }
        }

        public class SettingRow : TypedRow
        {
            public SettingRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Value
            {
                get { return Get<string>("Value"); }
                set { Set("Value", value); }
            }
        }
    }
}
