/*
 * Defines the code-and-name picklist set: the default constructor names it and adds one
 * RefPicklistData table of two string columns, read through the typed row's Code and Name.
 * RefPicklistCache keeps one such set per context in the Cache and checks codes against its rows.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// The entries of reference picklists (IRefPicklist.GetRefPicklistByContexts): code and name.
    /// </summary>
    [Serializable]
    public class dsdRefPicklist : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdRefPicklist()
        {
            InitializeDerivedDataSet();
        }

        protected dsdRefPicklist(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdRefPicklist";
            // Has to come before any use of RefPicklistData, which finds the table by the name its
            // constructor gives.
            Tables.Add(new RefPicklistDataDataTable());
        }

        public RefPicklistDataDataTable RefPicklistData
        {
            get { return (RefPicklistDataDataTable)Tables["RefPicklistData"]; }
        }

        [Serializable]
        public class RefPicklistDataDataTable : TypedTable<RefPicklistDataRow>
        {
            public RefPicklistDataDataTable() : base("RefPicklistData")
            {
                AddColumn("Code", typeof(string));
                AddColumn("Name", typeof(string));
            }
        }

        public class RefPicklistDataRow : TypedRow
        {
            public RefPicklistDataRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// ValidateRefPicklistData compares this value with ==, an ordinal and case-sensitive
            /// match, so "abc" does not validate against an entry "ABC".
            /// </summary>
            public string Code
            {
                get { return Get<string>("Code"); }
                set { Set("Code", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }
        }
    }
}
