/*
 * Builds the typed DataSet for a whole data dictionary. InitializeDerivedDataSet adds eight tables
 * and then eight named relations between them; the typed properties fetch each table by its name,
 * and the row classes read values by column name and reach parents and children by relation name.
 * Relation names are plain strings shared by Relations.Add and the Parent and Children calls, so
 * renaming one side leaves the other naming a relation that does not exist. DictionaryTable is
 * parent twice to DictionaryTableRelation, once through ParentDictionaryTableID and once through
 * ChildDictionaryTableID. The Add...Row helpers take parent rows and copy their IDs into the new
 * row's key columns.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.DataDictionary
{
    /// <summary>
    /// A data dictionary: its tables with their fields, the roles allowed on tables and fields, and
    /// the relations between its tables with their field pairs.
    /// </summary>
    [Serializable]
    public class dsdDictionary : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serialization writes the schema along with the data unless a
        /// caller changes this property.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Builds the schema at once, so a new instance already has all eight tables, empty, with
        /// their relations in place.
        /// </summary>
        public dsdDictionary()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDictionary(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Overridden to keep the mode in this class's own field rather than in the base property.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// All tables must be added before any relation, because the relation lines reach their
        /// columns through the typed properties. Those properties look tables up by name in Tables
        /// and would get null for a table not yet added.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDictionary";
            Tables.Add(new DictionaryDataTable());
            Tables.Add(new DictionaryRoleDataTable());
            Tables.Add(new DictionaryTableDataTable());
            Tables.Add(new DictionaryTableFieldDataTable());
            Tables.Add(new DictionaryTableFieldRoleDataTable());
            Tables.Add(new DictionaryTableRoleDataTable());
            Tables.Add(new DictionaryTableRelationDataTable());
            Tables.Add(new DictionaryTableRelationFieldDataTable());
            // Relations.Add with two columns also creates constraints: a unique constraint on the
            // parent column and a foreign key on the child column. While constraints are enforced,
            // the foreign key rejects a child whose ID has no parent row, and by default it
            // cascades deletes and key changes from parent to children.
            Relations.Add("FK_DictionaryTable_Dictionary", Dictionary.Columns["DictionaryID"], DictionaryTable.Columns["DictionaryID"]);
            Relations.Add("FK_DictionaryRole_Dictionary", Dictionary.Columns["DictionaryID"], DictionaryRole.Columns["DictionaryID"]);
            Relations.Add("FK_DictionaryTableField_DictionaryTable", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableField.Columns["DictionaryTableID"]);
            Relations.Add("FK_DictionaryTableRole_DictionaryTable", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableRole.Columns["DictionaryTableID"]);
            Relations.Add("FK_DictionaryTableRelation_DictionaryTable", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableRelation.Columns["ParentDictionaryTableID"]);
            // A second relation over the same pair of tables, this one on ChildDictionaryTableID.
            // The two need distinct names so that DictionaryTableRelationRow can reach either
            // parent.
            Relations.Add("FK_DictionaryTableRelation_DictionaryTable1", DictionaryTable.Columns["DictionaryTableID"], DictionaryTableRelation.Columns["ChildDictionaryTableID"]);
            Relations.Add("FK_DictionaryTableFieldRole_DictionaryTableField", DictionaryTableField.Columns["DictionaryTableFieldID"], DictionaryTableFieldRole.Columns["DictionaryTableFieldID"]);
            // Deleting a DictionaryTableRelation row therefore also deletes its
            // DictionaryTableRelationField rows through the default cascade.
            Relations.Add("FK_DictionaryTableRelationField_DictionaryTableRelation", DictionaryTableRelation.Columns["DictionaryTableRelationID"], DictionaryTableRelationField.Columns["DictionaryTableRelationID"]);
        }

        public DictionaryDataTable Dictionary
        {
            get { return (DictionaryDataTable)Tables["Dictionary"]; }
        }

        public DictionaryRoleDataTable DictionaryRole
        {
            get { return (DictionaryRoleDataTable)Tables["DictionaryRole"]; }
        }

        public DictionaryTableDataTable DictionaryTable
        {
            get { return (DictionaryTableDataTable)Tables["DictionaryTable"]; }
        }

        public DictionaryTableFieldDataTable DictionaryTableField
        {
            get { return (DictionaryTableFieldDataTable)Tables["DictionaryTableField"]; }
        }

        public DictionaryTableFieldRoleDataTable DictionaryTableFieldRole
        {
            get { return (DictionaryTableFieldRoleDataTable)Tables["DictionaryTableFieldRole"]; }
        }

        public DictionaryTableRoleDataTable DictionaryTableRole
        {
            get { return (DictionaryTableRoleDataTable)Tables["DictionaryTableRole"]; }
        }

        public DictionaryTableRelationDataTable DictionaryTableRelation
        {
            get { return (DictionaryTableRelationDataTable)Tables["DictionaryTableRelation"]; }
        }

        public DictionaryTableRelationFieldDataTable DictionaryTableRelationField
        {
            get { return (DictionaryTableRelationFieldDataTable)Tables["DictionaryTableRelationField"]; }
        }

        [Serializable]
        public class DictionaryDataTable : TypedTable<DictionaryRow>
        {
            public DictionaryDataTable() : base("Dictionary")
            {
                AddColumn("DictionaryID", typeof(long), true);
            }
        }

        [Serializable]
        public class DictionaryRoleDataTable : TypedTable<DictionaryRoleRow>
        {
            public DictionaryRoleDataTable() : base("DictionaryRole")
            {
                AddIdentity("DictionaryRoleID");
                AddColumn("DictionaryID", typeof(long));
                AddColumn("RoleName", typeof(string));
            }
        }

        [Serializable]
        public class DictionaryTableDataTable : TypedTable<DictionaryTableRow>
        {
            public DictionaryTableDataTable() : base("DictionaryTable")
            {
                AddIdentity("DictionaryTableID");
                AddColumn("DictionaryID", typeof(long));
                AddColumn("TableName", typeof(string));
            }
        }

        [Serializable]
        public class DictionaryTableFieldDataTable : TypedTable<DictionaryTableFieldRow>
        {
            public DictionaryTableFieldDataTable() : base("DictionaryTableField")
            {
                AddIdentity("DictionaryTableFieldID");
                AddColumn("DictionaryTableID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("FieldName", typeof(string));
                AddColumn("DataType", typeof(string));
                AddColumn("DefaultValue", typeof(string));
                AddColumn("Length", typeof(int));
                AddColumn("Precision", typeof(int));
                AddColumn("Scale", typeof(int));
                AddColumn("HitCount", typeof(long));
                AddColumn("IsReadOnly", typeof(bool));
                AddColumn("IsAutoIncrement", typeof(bool));
                AddColumn("IsProfile", typeof(bool));
                AddColumn("IsNullable", typeof(bool));
                AddColumn("IsCounterEnabled", typeof(bool));
                AddColumn("IsPrimaryKey", typeof(bool));
                AddColumn("AuditUpdate", typeof(bool));
                AddColumn("AuditDelete", typeof(bool));
            }
        }

        [Serializable]
        public class DictionaryTableFieldRoleDataTable : TypedTable<DictionaryTableFieldRoleRow>
        {
            public DictionaryTableFieldRoleDataTable() : base("DictionaryTableFieldRole")
            {
                AddIdentity("DictionaryTableFieldRoleID");
                AddColumn("DictionaryTableFieldID", typeof(long));
                AddColumn("RoleName", typeof(string));
                AddColumn("AllowSelect", typeof(bool));
                AddColumn("AllowInsert", typeof(bool));
                AddColumn("AllowUpdate", typeof(bool));
            }

            /// <summary>
            /// Copies the parent field's ID into the new row. For example, a field row with
            /// DictionaryTableFieldID 12 yields a role row whose DictionaryTableFieldID is 12. A
            /// null parent throws NullReferenceException while its ID is read, before any row is
            /// added.
            /// </summary>
            public DictionaryTableFieldRoleRow AddDictionaryTableFieldRoleRow(DictionaryTableFieldRow parentDictionaryTableFieldRowByFK_DictionaryTableFieldRole_DictionaryTableField, string RoleName, bool AllowSelect, bool AllowInsert, bool AllowUpdate)
            {
                // The arguments follow the column order of the constructor, with null in the slot
                // of the identity column.
                return AddRow(null, parentDictionaryTableFieldRowByFK_DictionaryTableFieldRole_DictionaryTableField.DictionaryTableFieldID, RoleName, AllowSelect, AllowInsert, AllowUpdate);
            }
        }

        [Serializable]
        public class DictionaryTableRoleDataTable : TypedTable<DictionaryTableRoleRow>
        {
            public DictionaryTableRoleDataTable() : base("DictionaryTableRole")
            {
                AddIdentity("DictionaryTableRoleID");
                AddColumn("DictionaryTableID", typeof(long));
                AddColumn("RoleName", typeof(string));
                AddColumn("AllowSelect", typeof(bool));
                AddColumn("AllowInsert", typeof(bool));
                AddColumn("AllowUpdate", typeof(bool));
                AddColumn("AllowDelete", typeof(bool));
            }

            /// <summary>
            /// Same pattern as the field role helper: null for the identity, then the table's ID
            /// and the five values in column order.
            /// </summary>
            public DictionaryTableRoleRow AddDictionaryTableRoleRow(DictionaryTableRow parentDictionaryTableRowByFK_DictionaryTableRole_DictionaryTable, string RoleName, bool AllowSelect, bool AllowInsert, bool AllowUpdate, bool AllowDelete)
            {
                return AddRow(null, parentDictionaryTableRowByFK_DictionaryTableRole_DictionaryTable.DictionaryTableID, RoleName, AllowSelect, AllowInsert, AllowUpdate, AllowDelete);
            }
        }

        [Serializable]
        public class DictionaryTableRelationDataTable : TypedTable<DictionaryTableRelationRow>
        {
            public DictionaryTableRelationDataTable() : base("DictionaryTableRelation")
            {
                AddIdentity("DictionaryTableRelationID");
                AddColumn("ParentDictionaryTableID", typeof(long));
                AddColumn("ChildDictionaryTableID", typeof(long));
                AddColumn("RelationName", typeof(string));
            }

            /// <summary>
            /// The first table row fills ParentDictionaryTableID and the second fills
            /// ChildDictionaryTableID; the parameter names differ only by the trailing 1, matching
            /// the relation names.
            /// </summary>
            public DictionaryTableRelationRow AddDictionaryTableRelationRow(DictionaryTableRow parentDictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable, DictionaryTableRow parentDictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1, string RelationName)
            {
                return AddRow(null, parentDictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable.DictionaryTableID, parentDictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1.DictionaryTableID, RelationName);
            }
        }

        [Serializable]
        public class DictionaryTableRelationFieldDataTable : TypedTable<DictionaryTableRelationFieldRow>
        {
            public DictionaryTableRelationFieldDataTable() : base("DictionaryTableRelationField")
            {
                AddIdentity("DictionaryTableRelationFieldID");
                AddColumn("DictionaryTableRelationID", typeof(long));
                // Only DictionaryTableRelationID takes part in a relation; these two field ID
                // columns and the two name columns are plain values that no constraint checks
                // against DictionaryTableField.
                AddColumn("ParentDictionaryTableFieldID", typeof(long));
                AddColumn("ChildDictionaryTableFieldID", typeof(long));
                AddColumn("ParentFieldName", typeof(string));
                AddColumn("ChildFieldName", typeof(string));
            }

            /// <summary>
            /// The names are passed separately rather than read from the field rows, so they need
            /// not match those rows' FieldName. For example, field rows with IDs 3 and 8 under
            /// relation 5 give the values 5, 3, 8 after the identity slot.
            /// </summary>
            public DictionaryTableRelationFieldRow AddDictionaryTableRelationFieldRow(DictionaryTableRelationRow parentDictionaryTableRelationRowByFK_DictionaryTableRelationField_DictionaryTableRelation, DictionaryTableFieldRow parentDictionaryTableFieldRow, DictionaryTableFieldRow childDictionaryTableFieldRow, string ParentFieldName, string ChildFieldName)
            {
                return AddRow(null, parentDictionaryTableRelationRowByFK_DictionaryTableRelationField_DictionaryTableRelation.DictionaryTableRelationID, parentDictionaryTableFieldRow.DictionaryTableFieldID, childDictionaryTableFieldRow.DictionaryTableFieldID, ParentFieldName, ChildFieldName);
            }
        }

        /// <summary>
        /// Rows are created by their table through a DataRowBuilder, which code outside System.Data
        /// cannot construct, so new rows come from the table rather than from this constructor.
        /// </summary>
        public class DictionaryRow : TypedRow
        {
            public DictionaryRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Returns the roles whose DictionaryID equals this dictionary's, through
            /// FK_DictionaryRole_Dictionary.
            /// </summary>
            public DictionaryRoleRow[] GetDictionaryRoleRows()
            {
                return Children<DictionaryRoleRow>("FK_DictionaryRole_Dictionary");
            }
        }

        public class DictionaryRoleRow : TypedRow
        {
            public DictionaryRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string RoleName
            {
                get { return Get<string>("RoleName"); }
                set { Set("RoleName", value); }
            }
        }

        public class DictionaryTableRow : TypedRow
        {
            public DictionaryTableRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DictionaryTableID
            {
                get { return Get<long>("DictionaryTableID"); }
                set { Set("DictionaryTableID", value); }
            }

            /// <summary>
            /// The dictionary whose DictionaryID equals this table's DictionaryID.
            /// </summary>
            public DictionaryRow DictionaryRow
            {
                get { return Parent<DictionaryRow>("FK_DictionaryTable_Dictionary"); }
            }

            /// <summary>
            /// Fields matched on DictionaryTableID; after a cascaded delete of the table, these
            /// rows are deleted as well.
            /// </summary>
            public DictionaryTableFieldRow[] GetDictionaryTableFieldRows()
            {
                return Children<DictionaryTableFieldRow>("FK_DictionaryTableField_DictionaryTable");
            }

            public DictionaryTableRoleRow[] GetDictionaryTableRoleRows()
            {
                return Children<DictionaryTableRoleRow>("FK_DictionaryTableRole_DictionaryTable");
            }
        }

        public class DictionaryTableFieldRow : TypedRow
        {
            public DictionaryTableFieldRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DictionaryTableFieldID
            {
                get { return Get<long>("DictionaryTableFieldID"); }
                set { Set("DictionaryTableFieldID", value); }
            }

            public long DictionaryTableID
            {
                get { return Get<long>("DictionaryTableID"); }
                set { Set("DictionaryTableID", value); }
            }

            public string FieldName
            {
                get { return Get<string>("FieldName"); }
                set { Set("FieldName", value); }
            }

            /// <summary>
            /// The table whose DictionaryTableID equals this field's DictionaryTableID.
            /// </summary>
            public DictionaryTableRow DictionaryTableRow
            {
                get { return Parent<DictionaryTableRow>("FK_DictionaryTableField_DictionaryTable"); }
            }

            public DictionaryTableFieldRoleRow[] GetDictionaryTableFieldRoleRows()
            {
                return Children<DictionaryTableFieldRoleRow>("FK_DictionaryTableFieldRole_DictionaryTableField");
            }
        }

        public class DictionaryTableFieldRoleRow : TypedRow
        {
            public DictionaryTableFieldRoleRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string RoleName
            {
                get { return Get<string>("RoleName"); }
                set { Set("RoleName", value); }
            }
        }

        public class DictionaryTableRoleRow : TypedRow
        {
            public DictionaryTableRoleRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class DictionaryTableRelationRow : TypedRow
        {
            public DictionaryTableRelationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DictionaryTableRelationID
            {
                get { return Get<long>("DictionaryTableRelationID"); }
                set { Set("DictionaryTableRelationID", value); }
            }

            public long ParentDictionaryTableID
            {
                get { return Get<long>("ParentDictionaryTableID"); }
                set { Set("ParentDictionaryTableID", value); }
            }

            /// <summary>
            /// The table named by ParentDictionaryTableID.
            /// </summary>
            public DictionaryTableRow DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable
            {
                get { return Parent<DictionaryTableRow>("FK_DictionaryTableRelation_DictionaryTable"); }
            }

            /// <summary>
            /// The table named by ChildDictionaryTableID; for a relation added by ppDictionary,
            /// this is the same row that the accessor above returns.
            /// </summary>
            public DictionaryTableRow DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1
            {
                get { return Parent<DictionaryTableRow>("FK_DictionaryTableRelation_DictionaryTable1"); }
            }
        }

        public class DictionaryTableRelationFieldRow : TypedRow
        {
            public DictionaryTableRelationFieldRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The relation whose DictionaryTableRelationID this row carries.
            /// </summary>
            public DictionaryTableRelationRow DictionaryTableRelationRow
            {
                get { return Parent<DictionaryTableRelationRow>("FK_DictionaryTableRelationField_DictionaryTableRelation"); }
            }
        }
    }
}
