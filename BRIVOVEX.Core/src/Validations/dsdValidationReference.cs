/*
 * Defines a typed DataSet with two tables, ValidationApplication and ValidationEditor. Each has a
 * key, a Name and a Description. ccNewModule and ccNewEditor each take the DataSet of their
 * current row and hand it to ValidationManager to save: SaveModuleRecord for an application and
 * SaveEditorRecord for an editor. They then reload the editor's lists.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// The applications (modules) and editors a validation message can belong to, as the editor's
    /// drop-downs list them and as new ones are saved.
    /// </summary>
    [Serializable]
    public class dsdValidationReference : DataSet
    {
        /// <summary>
        /// Backed by a field, so serialization includes the schema unless a caller sets another
        /// mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdValidationReference()
        {
            InitializeDerivedDataSet();
        }

        protected dsdValidationReference(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Both tables come from here, so a DataSet built through the serialization constructor
        /// does not get them from this method.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdValidationReference";
            Tables.Add(new ValidationApplicationDataTable());
            Tables.Add(new ValidationEditorDataTable());
        }

        /// <summary>
        /// Returns null when no table named ValidationApplication exists, since the cast of null is
        /// null.
        /// </summary>
        public ValidationApplicationDataTable ValidationApplication
        {
            get { return (ValidationApplicationDataTable)Tables["ValidationApplication"]; }
        }

        public ValidationEditorDataTable ValidationEditor
        {
            get { return (ValidationEditorDataTable)Tables["ValidationEditor"]; }
        }

        [Serializable]
        public class ValidationApplicationDataTable : TypedTable<ValidationApplicationRow>
        {
            public ValidationApplicationDataTable() : base("ValidationApplication")
            {
                AddColumn("ValidationApplicationKey", typeof(string), true);
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
            }

            /// <summary>
            /// Passes the values in the same order the constructor added the columns: key, then
            /// Name, then Description.
            /// </summary>
            public ValidationApplicationRow AddValidationApplicationRow(string ValidationApplicationKey, string Name, string Description)
            {
                return AddRow(ValidationApplicationKey, Name, Description);
            }
        }

        [Serializable]
        public class ValidationEditorDataTable : TypedTable<ValidationEditorRow>
        {
            public ValidationEditorDataTable() : base("ValidationEditor")
            {
                AddColumn("ValidationEditorKey", typeof(string), true);
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
            }

            /// <summary>
            /// Same order as the constructor's columns: key, then Name, then Description.
            /// </summary>
            public ValidationEditorRow AddValidationEditorRow(string ValidationEditorKey, string Name, string Description)
            {
                return AddRow(ValidationEditorKey, Name, Description);
            }
        }

        /// <summary>
        /// Declares no typed properties; ccNewModule uses the row to reach its table's DataSet, not
        /// its fields.
        /// </summary>
        public class ValidationApplicationRow : TypedRow
        {
            public ValidationApplicationRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class ValidationEditorRow : TypedRow
        {
            public ValidationEditorRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
