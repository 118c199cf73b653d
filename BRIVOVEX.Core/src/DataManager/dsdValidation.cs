/*
 * Collects validation results for a DataSet and maps them back onto that set's rows. A message
 * goes into Validation with a one-letter Type, AddValidation can attach a ValidationRef naming the
 * table, column and row position it concerns, and SetRowErrors later copies each message's
 * Description onto the matching row as a column or row error. ClearValidation removes the
 * references for one cell and drops a message once it has none left. Rows are located by their
 * index in the table's Rows collection, so a reference stays accurate only while rows keep their
 * positions.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.DataManager
{
    /// <summary>
    /// Validation messages (Type "E" error, "W" warning, "I" information), the data cells they point at, and their help entries.
    /// </summary>
    [Serializable]
    public class dsdValidation : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serialization writes the schema with the data.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdValidation()
        {
            InitializeDerivedDataSet();
        }

        protected dsdValidation(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdValidation";
            Tables.Add(new ValidationDataTable());
            Tables.Add(new ValidationRefDataTable());
            Tables.Add(new ValidationHelpDataTable());
            Relations.Add("FK_Validation_ValidationRef", Validation.Columns["ValidationID"], ValidationRef.Columns["ValidationID"]);
            Relations.Add("FK_Validation_ValidationHelp", Validation.Columns["ValidationID"], ValidationHelp.Columns["ValidationID"]);
        }

        public ValidationDataTable Validation
        {
            get { return (ValidationDataTable)Tables["Validation"]; }
        }

        public ValidationRefDataTable ValidationRef
        {
            get { return (ValidationRefDataTable)Tables["ValidationRef"]; }
        }

        public ValidationHelpDataTable ValidationHelp
        {
            get { return (ValidationHelpDataTable)Tables["ValidationHelp"]; }
        }

        /// <summary>
        /// Counts only rows not marked Deleted whose Type is exactly "E".
        /// </summary>
        public bool HasValidationErrors()
        {
            return HasType("E");
        }

        public bool HasValidationWarnings()
        {
            return HasType("W");
        }

        public ValidationRow AddValidation(ValidationType type, string name, string description)
        {
            // Error maps to "E" and Warning to "W"; any other value, Information included, falls
            // through to "I". These letters differ from the Wrn, Err and Info names the enum
            // serializes with.
            return Validation.AddValidationRow(type == ValidationType.Error ? "E" : type == ValidationType.Warning ? "W" : "I", name, description);
        }

        public ValidationRow AddValidation(ValidationType type, string name, string description, DataRow row, string column)
        {
            // The message row is added before the row argument is read, so a null row throws and
            // leaves a message with no reference.
            var validation = AddValidation(type, name, description);
            // For a row that is not in its table's Rows, such as a detached one, IndexOf gives -1,
            // which SetRowErrors later skips; ControlName is always left null here.
            ValidationRef.AddValidationRefRow(validation, row.Table.TableName, column, row.Table.Rows.IndexOf(row), null);
            return validation;
        }

        public void ClearValidation(DataRow row, string column)
        {
            string tableName = row.Table.TableName;
            // Matching is by position, as in AddValidation. For example, a reference recorded for
            // ordinal 2 is cleared only by a row now at index 2 of the same table.
            int rowOrdinal = row.Table.Rows.IndexOf(row);
            // ToArray takes a snapshot first, because rows are removed from ValidationRef inside
            // the loop.
            foreach (var reference in ValidationRef.Where(x => x.RowState != DataRowState.Deleted && x.TableName == tableName && x.ColumnName == column && x.RowOrdinal == rowOrdinal).ToArray())
            {
                var validation = reference.ValidationRow;
                // Rows.Remove takes the row out of the table at once rather than marking it
                // Deleted, so it leaves no pending deletion behind.
                ValidationRef.RemoveValidationRefRow(reference);
                // The message goes only when this was its last reference. For example, a message
                // on two cells survives clearing one of them.
                if (validation != null && validation.GetValidationRefRows().Length == 0)
                    Validation.RemoveValidationRow(validation);
            }
        }

        public void SetRowErrors(DataSet data, bool clearErrors)
        {
            if (clearErrors)
            {
                // Clears errors on every row of every table in data, not only on rows that have
                // references.
                foreach (DataTable table in data.Tables)
                    foreach (DataRow row in table.Rows)
                        row.ClearErrors();
            }
            foreach (var reference in ValidationRef.Where(x => x.RowState != DataRowState.Deleted))
            {
                var table = data.Tables[reference.TableName];
                // A table name absent from data gives null and the reference is skipped, as is an
                // ordinal outside 0 to Count-1. For example, RowOrdinal 3 in a table of three rows
                // is skipped.
                if (table == null || reference.RowOrdinal < 0 || reference.RowOrdinal >= table.Rows.Count)
                    continue;
                var row = table.Rows[reference.RowOrdinal];
                // A reference with no Validation parent sets an empty message.
                string message = reference.ValidationRow == null ? "" : reference.ValidationRow.Description;
                // A column the table has receives the message as its column error; otherwise the
                // message becomes the RowError. Each call replaces the earlier text, so when
                // several references hit the same cell or row, the last one enumerated wins.
                if (table.Columns.Contains(reference.ColumnName))
                    row.SetColumnError(reference.ColumnName, message);
                else
                    row.RowError = message;
            }
        }

        private bool HasType(string type)
        {
            // Rows marked Deleted are ignored, so messages deleted but not yet accepted no longer
            // count.
            return Validation.Any(x => x.RowState != DataRowState.Deleted && x.Type == type);
        }

        [Serializable]
        public class ValidationDataTable : TypedTable<ValidationRow>
        {
            public ValidationDataTable() : base("Validation")
            {
                AddIdentity("ValidationID");
                AddColumn("Type", typeof(string));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
            }

            /// <summary>
            /// Rows.Count includes rows marked Deleted, unlike HasValidationErrors and
            /// HasValidationWarnings.
            /// </summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            public ValidationRow FindByValidationID(long ValidationID)
            {
                return FindRow(ValidationID);
            }

            public ValidationRow AddValidationRow(string Type, string Name, string Description)
            {
                // Null goes into the ValidationID slot, then the three values in column order.
                return AddRow(null, Type, Name, Description);
            }

            public void RemoveValidationRow(ValidationRow row)
            {
                Rows.Remove(row);
            }
        }

        [Serializable]
        public class ValidationRefDataTable : TypedTable<ValidationRefRow>
        {
            public ValidationRefDataTable() : base("ValidationRef")
            {
                // This table has no identity column, so AddValidationRefRow passes the parent's
                // ValidationID as the first value.
                AddColumn("ValidationID", typeof(long));
                AddColumn("TableName", typeof(string));
                AddColumn("ColumnName", typeof(string));
                AddColumn("RowOrdinal", typeof(int));
                AddColumn("ControlName", typeof(string));
            }

            public ValidationRefRow AddValidationRefRow(ValidationRow parentValidationRowByFK_Validation_ValidationRef, string TableName, string ColumnName, int RowOrdinal, string ControlName)
            {
                // Copies the ValidationID of the given message, which must exist in Validation
                // while constraints are enforced.
                return AddRow(parentValidationRowByFK_Validation_ValidationRef.ValidationID, TableName, ColumnName, RowOrdinal, ControlName);
            }

            public void RemoveValidationRefRow(ValidationRefRow row)
            {
                Rows.Remove(row);
            }
        }

        [Serializable]
        public class ValidationHelpDataTable : TypedTable<ValidationHelpRow>
        {
            public ValidationHelpDataTable() : base("ValidationHelp")
            {
                // Linked to Validation only through FK_Validation_ValidationHelp; ClearValidation
                // does not touch these rows.
                AddColumn("ValidationID", typeof(long));
                AddColumn("Type", typeof(string));
                AddColumn("Data", typeof(string));
            }
        }

        public class ValidationRow : TypedRow
        {
            public ValidationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ValidationID
            {
                get { return Get<long>("ValidationID"); }
                set { Set("ValidationID", value); }
            }

            public string Type
            {
                get { return Get<string>("Type"); }
                set { Set("Type", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public ValidationRefRow[] GetValidationRefRows()
            {
                return Children<ValidationRefRow>("FK_Validation_ValidationRef");
            }

            public ValidationHelpRow[] GetValidationHelpRows()
            {
                return Children<ValidationHelpRow>("FK_Validation_ValidationHelp");
            }
        }

        public class ValidationRefRow : TypedRow
        {
            public ValidationRefRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ValidationID
            {
                get { return Get<long>("ValidationID"); }
                set { Set("ValidationID", value); }
            }

            public string TableName
            {
                get { return Get<string>("TableName"); }
                set { Set("TableName", value); }
            }

            public string ColumnName
            {
                get { return Get<string>("ColumnName"); }
                set { Set("ColumnName", value); }
            }

            public int RowOrdinal
            {
                get { return Get<int>("RowOrdinal"); }
                set { Set("RowOrdinal", value); }
            }

            public ValidationRow ValidationRow
            {
                get { return Parent<ValidationRow>("FK_Validation_ValidationRef"); }
            }
        }

        public class ValidationHelpRow : TypedRow
        {
            public ValidationHelpRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Type
            {
                get { return Get<string>("Type"); }
                set { Set("Type", value); }
            }

            public string Data
            {
                get { return Get<string>("Data"); }
                set { Set("Data", value); }
            }
        }
    }
}
