/*
 * Defines a typed DataSet with two tables, Validation and ValidationHelp, which the constructor
 * builds. ValidationHelper loads one of these per application, editor and server flag through the
 * service. It then looks up rows by ValidationKey and Language and reads their ValidationText.
 * Typed row properties read and write columns by name, so each name string must match the one the
 * table constructor adds.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Validations
{
    /// <summary>
    /// The validation messages: one row per application, editor, key and language, with its text,
    /// and the help entries of each message.
    /// </summary>
    [Serializable]
    public class dsdValidationData : DataSet
    {
        /// <summary>
        /// Backed by a field, so the mode reads IncludeSchema until a caller sets it; DataSet reads
        /// this property when it serializes.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Only this constructor calls InitializeDerivedDataSet; without that call the accessors
        /// below find no tables.
        /// </summary>
        public dsdValidationData()
        {
            InitializeDerivedDataSet();
        }

        protected dsdValidationData(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Table names here match the names the accessors look up; a renamed table makes its
        /// accessor return null, since the cast of a missing table yields null.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdValidationData";
            Tables.Add(new ValidationDataTable());
            Tables.Add(new ValidationHelpDataTable());
        }

        public ValidationDataTable Validation
        {
            get { return (ValidationDataTable)Tables["Validation"]; }
        }

        public ValidationHelpDataTable ValidationHelp
        {
            get { return (ValidationHelpDataTable)Tables["ValidationHelp"]; }
        }

        /// <summary>
        /// The constructor adds the columns in a fixed order; ValidationApplicationKey,
        /// ValidationEditorKey, ValidationKey and Language are added with a third argument of true.
        /// </summary>
        [Serializable]
        public class ValidationDataTable : TypedTable<ValidationRow>
        {
            public ValidationDataTable() : base("Validation")
            {
                AddColumn("ValidationApplicationKey", typeof(string), true);
                AddColumn("ValidationEditorKey", typeof(string), true);
                AddColumn("ValidationKey", typeof(string), true);
                AddColumn("Language", typeof(string), true);
                AddColumn("ValidationText", typeof(string));
                AddColumn("IsServerValidation", typeof(bool));
                AddColumn("CreatedBy", typeof(string));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("ModifiedBy", typeof(string));
                AddColumn("ModifiedOn", typeof(DateTime));
            }

            /// <summary>
            /// Lookups are by column name, so these stay valid only while the constructor keeps the
            /// same names.
            /// </summary>
            public DataColumn ValidationKeyColumn
            {
                get { return Columns["ValidationKey"]; }
            }

            public DataColumn ValidationTextColumn
            {
                get { return Columns["ValidationText"]; }
            }

            public DataColumn IsServerValidationColumn
            {
                get { return Columns["IsServerValidation"]; }
            }
        }

        [Serializable]
        public class ValidationHelpDataTable : TypedTable<ValidationHelpRow>
        {
            public ValidationHelpDataTable() : base("ValidationHelp")
            {
            }
        }

        /// <summary>
        /// Each property passes its column name to Get or Set; renaming a column in
        /// ValidationDataTable means changing the matching string here too.
        /// </summary>
        public class ValidationRow : TypedRow
        {
            public ValidationRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ValidationApplicationKey
            {
                get { return Get<string>("ValidationApplicationKey"); }
                set { Set("ValidationApplicationKey", value); }
            }

            public string ValidationEditorKey
            {
                get { return Get<string>("ValidationEditorKey"); }
                set { Set("ValidationEditorKey", value); }
            }

            public string ValidationKey
            {
                get { return Get<string>("ValidationKey"); }
                set { Set("ValidationKey", value); }
            }

            public string Language
            {
                get { return Get<string>("Language"); }
                set { Set("Language", value); }
            }

            public string ValidationText
            {
                get { return Get<string>("ValidationText"); }
                set { Set("ValidationText", value); }
            }

            /// <summary>
            /// ValidationHelper caches its message sets with this flag in the cache key, so a
            /// server and a client message set for the same application and editor are kept apart.
            /// </summary>
            public bool IsServerValidation
            {
                get { return Get<bool>("IsServerValidation"); }
                set { Set("IsServerValidation", value); }
            }

            public string CreatedBy
            {
                get { return Get<string>("CreatedBy"); }
                set { Set("CreatedBy", value); }
            }

            public DateTime CreatedOn
            {
                get { return Get<DateTime>("CreatedOn"); }
                set { Set("CreatedOn", value); }
            }

            public string ModifiedBy
            {
                get { return Get<string>("ModifiedBy"); }
                set { Set("ModifiedBy", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
            }
        }

        public class ValidationHelpRow : TypedRow
        {
            public ValidationHelpRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
