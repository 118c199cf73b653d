/*
 * Defines the one-table set behind the dynamic picker window: the default constructor names the
 * set and adds DynRefPicklistData, whose typed table and row reach the text columns by name.
 * DynamicRefPicklistPicker.LoadData fills one row per item, and the window hands the chosen row
 * back to the picker.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// The rows a dynamic picker window offers (ISupportDynamicPickerWindow.Data): a name and up to
    /// three more columns whose captions head the window's columns, in DisplayOrder.
    /// </summary>
    [Serializable]
    public class dsdDynamicRefPicklistPickerData : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDynamicRefPicklistPickerData()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDynamicRefPicklistPickerData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDynamicRefPicklistPickerData";
            // Must run before DynRefPicklistData is used, since that property finds the table by
            // the name its constructor passes to the base and gives null when no table of that
            // name is present.
            Tables.Add(new DynRefPicklistDataDataTable());
        }

        public DynRefPicklistDataDataTable DynRefPicklistData
        {
            get { return (DynRefPicklistDataDataTable)Tables["DynRefPicklistData"]; }
        }

        [Serializable]
        public class DynRefPicklistDataDataTable : TypedTable<DynRefPicklistDataRow>
        {
            public DynRefPicklistDataDataTable() : base("DynRefPicklistData")
            {
                // Holds the item's position as a long, e.g. 2 for the third item; the picker turns
                // the chosen row's value back into an index with Convert.ToInt32, so rows must
                // keep the IDs LoadData gave them. Only this column of the table gets the true
                // flag.
                AddColumn("DynRefPicklistDataID", typeof(long), true);
                AddColumn("Name", typeof(string));
                // LoadData captions this column "Description" and Name "Name"; Col2 and Col3 keep
                // the default caption, which is their column name, and receive empty strings.
                AddColumn("Col1", typeof(string));
                AddColumn("Col2", typeof(string));
                AddColumn("Col3", typeof(string));
                AddColumn("DisplayOrder", typeof(int));
            }

            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn Col1Column
            {
                get { return Columns["Col1"]; }
            }

            public DataColumn Col2Column
            {
                get { return Columns["Col2"]; }
            }

            public DataColumn Col3Column
            {
                get { return Columns["Col3"]; }
            }
        }

        public class DynRefPicklistDataRow : TypedRow
        {
            public DynRefPicklistDataRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Col1
            {
                get { return Get<string>("Col1"); }
                set { Set("Col1", value); }
            }

            public string Col2
            {
                get { return Get<string>("Col2"); }
                set { Set("Col2", value); }
            }

            public string Col3
            {
                get { return Get<string>("Col3"); }
                set { Set("Col3", value); }
            }
        }
    }
}
