using System;
using System.Linq;
using System.Text;
using System.Data;

namespace BRIVOVEX.Core.FFImport
{
    /// <summary>
    /// Holds the field mapping definition, the source table and the destination schema. It builds a
    /// filled copy of the destination and collects warnings and errors per row in Errors.
    /// </summary>
    public class FFImport
    {
        public DataSet TestDataSet;
        private DataSet _dsDest;
        private DataTable _dtSource;
        private BRIVOVEX.Core.FFImport.ISupportFFImport _rowAdder;
        private BRIVOVEX.Core.FFImport.WizardControls.IProgressContext _prg;
        public bool _isComplete = false;

        // This property allows Import Status Messages to be appended to the ProgressStatus Field.
        public string ProgressStatus { get; set; }

        // This value tracks whether or not the Source Data has changed (which will force another validation of the FFImport)

        public bool _sourceDataHasChanged = false;
        // Used to designate if there is an error in the control.  It is set during the ImportDataMonitored call
        private string _errorText = "";
        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                _errorText = value;
            }
        }

        // Variables to hold the data that was found

        private dsdImportErrors.ErrorsDataTable _errors = new dsdImportErrors.ErrorsDataTable();
        public dsdImportErrors.ErrorsDataTable Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                _errors = value;
            }
        }
        private int _totalWarnings;
        public int TotalWarnings
        {
            get
            {
                return _totalWarnings;
            }
            set
            {
                _totalWarnings = value;
            }
        }
        private int _totalErrors;
        public int TotalErrors
        {
            get
            {
                return _totalErrors;
            }
            set
            {
                _totalErrors = value;
            }
        }
        private int _RowCountToImport;
        public int RowCountToImport
        {
            get
            {
                // Every read replaces the stored value with the current source row count, so a
                // value assigned through the setter is not kept. The source table must be set
                // before this is read.
                _RowCountToImport = _dtSource.Rows.Count;
                return _RowCountToImport;
            }
            set
            {
                _RowCountToImport = value;
            }
        }
        private int _rowValidationProgress;
        public int RowValidationProgress
        {
            get
            {
                return _rowValidationProgress;
            }
            set
            {
                _rowValidationProgress = value;
            }
        }
        private int _RowCounterImportProgress;
        public int RowCounterImportProgress
        {
            get
            {
                return _RowCounterImportProgress;
            }
            set
            {
                _RowCounterImportProgress = value;
            }
        }

        // this class will hold the Import Variables and mappings
        private dsdFFImport _dsFFImport = new dsdFFImport();

        // This StringBuilder will hold the session Log File
        private System.Text.StringBuilder _log = new StringBuilder();

        // This Sets the Destination DataSet (where the file will be imported to)

        public void SetDestDataSet(System.Data.DataSet dsDest)
        {
            _dsDest = dsDest;
        }

        // This Sets the Source Data Table (where the raw field mapping comes from)

        public void SetSourceDataTable(System.Data.DataTable dtSource)
        {
            _sourceDataHasChanged = true;
            _dtSource = dtSource;
        }

        // This sets the provider or the ability to add Validation and Import Methods 

        public void SetRowAdder(BRIVOVEX.Core.FFImport.ISupportFFImport RowAdder)
        {
            _rowAdder = RowAdder;
        }

        // Allows read access to the provider of the Validation and Import Methods

        public BRIVOVEX.Core.FFImport.ISupportFFImport RowAdder
        {
            get
            {
                return _rowAdder;
            }
        }

        // The progress display that is updated during the import and the validation

        public BRIVOVEX.Core.FFImport.WizardControls.IProgressContext Progress
        {
            get
            {
                return _prg;
            }
            set
            {
                _prg = value;
            }
        }

        // Allows the destination table to be used publicly
        
        public DataTable SourceTable
        {
            get
            {
                return _dtSource;
            }
        }


        // Allows read access to the main import data definition file

        public dsdFFImport ImportDataDefinition
        {
            get
            {
                return _dsFFImport;
            }
        }

        // Allows read access to the Logging Method while the import is going on
        
        public string ImportLog
        {
            get
            {
                return _log.ToString();
            }
        }

        // determines if the address screen will be the final screen before the progress (or bgw starts).
        // If this is true, the submit button is shown which will then execute the finish method to process the background worker
        private bool _finalScreen = false;
        public bool FinalScreen
        {
            get
            {
                return _finalScreen;
            }
            set
            {
                _finalScreen = value;
            }
        }


        /// <summary>
        /// Title is used as the description as well.
        /// </summary>
        public void AddDictionaryDefinition(DataColumn dcField, String Title, bool ToUpper=false)
        {
            AddDictionaryDefinition(dcField, false, Title, Title, ToUpper);
        }
        public void AddDictionaryDefinition(DataColumn dcField, String Title, String Description, bool ToUpper=false)
        {
            AddDictionaryDefinition(dcField, false, Title, Description, ToUpper);
        }
        /// <summary>
        /// New definition rows start with an empty MappedField, which every lookup here treats as
        /// unmapped until a mapping is assigned.
        /// </summary>
        public void AddDictionaryDefinition(DataColumn dcField, bool IsKeyField, String Title, String Description, bool ToUpper = false)
        {
            _dsFFImport.DataDefinition.AddDataDefinitionRow(
                dcField.Table.TableName,
                IsKeyField,
                dcField.ColumnName,
                Title,
                Description,
                "",
                ToUpper
            );
        }



        public string GetMappedField(string TableName, string FieldName)
        {
            // The names go inside single quotes in the filter expression, so they must not contain
            // a single quote. The same rule holds for every Select in this class.
            dsdFFImport.DataDefinitionRow[] drMappedFiles = (dsdFFImport.DataDefinitionRow[])_dsFFImport.DataDefinition.Select( string.Format("TableName='{0}' AND FieldName='{1}'", TableName, FieldName) );
            // A missing definition row gives "", the same value as an unmapped field. With
            // duplicate rows the first one wins.
            if (drMappedFiles.Length == 0) return "";
            return drMappedFiles[0].MappedField;
        }

        public void AddLogLine(string LogText)
        {
            // Row numbers in Errors are 1-based, so the 0-based source index gets +1. This entry
            // is not counted in TotalWarnings, and its category "Warning(s)" differs from the
            // "Warning" used for server results.
            _errors.AddErrorsRow(_RowCounterImportProgress+1, LogText, "Warning(s)", "", "");
        }

        /// <summary>
        /// Imports into a copy of the destination, then runs the server validation while a timer
        /// polls its progress. ProgressStatus and Progress must be set first. Any exception ends up
        /// in ErrorText, leaving _isComplete false and Finish uncalled.
        /// </summary>
        public void ImportDataMonitored()
        {
            ErrorText = "";
            _prg.UpdateStatus(ProgressStatus);
            try
            {
                _isComplete = false;
                // A new table replaces the old one, so a reference taken earlier from Errors keeps
                // the previous run's entries.
                _errors = new dsdImportErrors.ErrorsDataTable();
                _totalErrors = 0;
                _totalWarnings = 0;

                // Copy takes schema and rows, so _dsDest stays as supplied and each run starts
                // from the same data.
                System.Data.DataSet dsData = _dsDest.Copy();
                // Only root tables start the walk. Child tables are filled from inside the
                // recursion, under their parent rows.
                foreach (System.Data.DataTable dtDest in dsData.Tables)
                {
                    // This Method will read from a Table which has no parent row to request connection tables.
                    // since datatable JOINS are represented by the ParentRelations property (for joins where we need
                    // parent table as primary and child table as the requesting table).

                    if (dtDest.ParentRelations.Count == 0)
                    {
                        ImportData(dtDest, null, 0);
                    }
                }


                // Set before validation because the server check receives both this instance and
                // TestDataSet.
                TestDataSet = dsData;

                // Now that the tables are imported, we need to run the server validation.

                System.Timers.Timer tick1 = new System.Timers.Timer();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so tick1_Tick calls
                // the progress context from another thread while ValidateServerData blocks this
                // one.
                tick1.Elapsed += (sender, e) => tick1_Tick(sender, e);
                tick1.Interval = 500;

                _prg.UpdateProgress(0);
                // The scale is the row count of the first table in the copy.
                _prg.UpdateMaximum(TestDataSet.Tables[0].Rows.Count);
                _prg.UpdateStatus("Validating server info");

                tick1.Enabled = true;
                tick1.Start();

                BRIVOVEX.Core.DataManager.dsdValidation ValidationResult = RowAdder.ValidateServerData(this, this.TestDataSet);

                // Stopped before the results are read, so no further ticks update progress.
                tick1.Stop();
                tick1.Enabled = false;

                // Type "E" counts as an error and "W" as a warning; any other type adds nothing.
                // Each referenced row yields its own entry, so one result naming three rows adds
                // three.
                foreach (BRIVOVEX.Core.DataManager.dsdValidation.ValidationRow drValidation in ValidationResult.Validation)
                {
                    if (drValidation.Type == "E")
                    {                                 
                        foreach (BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow drRef in drValidation.GetValidationRefRows() )
                        {
                            string MappedField = "";
                            DataRow[] fields = (DataRow[])_dsFFImport.DataDefinition.Select(string.Format("TableName='{0}' AND FieldName='{1}'", drRef.TableName, drRef.ColumnName));
                            // MappedField is the source column name. It stays "" when the
                            // referenced column has no definition row.
                            if (fields.Count() > 0) MappedField = ((dsdFFImport.DataDefinitionRow)fields[0]).MappedField;

                            // RowOrdinal is 0-based; +1 matches the numbering used by the import
                            // messages.
                            _errors.AddErrorsRow(drRef.RowOrdinal+1, drValidation.Description, "Error", MappedField, drRef.ColumnName);
                            _totalErrors++;
                        }
                    }

                    else if (drValidation.Type == "W")
                    {
                        foreach (BRIVOVEX.Core.DataManager.dsdValidation.ValidationRefRow drRef in drValidation.GetValidationRefRows())
                        {

                            string MappedField = "";
                            DataRow[] fields = (DataRow[])_dsFFImport.DataDefinition.Select(string.Format("TableName='{0}' AND FieldName='{1}'", drRef.TableName, drRef.ColumnName));
                            if (fields.Count() > 0) MappedField = ((dsdFFImport.DataDefinitionRow)fields[0]).MappedField;
                            _errors.AddErrorsRow(drRef.RowOrdinal+1, drValidation.Description, "Warning", MappedField, drRef.ColumnName);
                            _totalWarnings++;
                        }
                    }
                }
                
                _isComplete = true;
                _prg.Finish();
            }
            catch (Exception anyEx)
            {
                ErrorText = anyEx.Message;
            }
        }

        //http://stackoverflow.com/questions/28594192/thread-in-c-sharp
        private void tick1_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Shown as "current/maximum", e.g. "120/400" when ValidationProgress returns 120 and
            // Max is 400.
            int nextProgress = RowAdder.ValidationProgress();
            _prg.UpdateProgress(nextProgress);
            _prg.UpdateStep(string.Format("{0}/{1}", nextProgress, _prg.Max));
            
        }




        /// <summary>
        /// Same import as ImportDataMonitored, but without validation and without clearing Errors
        /// or the totals. Progress must be set, because the recursion reports through it.
        /// </summary>
        public DataSet ImportData()
        {
           
 
            // begin the logging
            _log.Length = 0;

            // make a copy of the destination dataset
            System.Data.DataSet dsData = _dsDest.Copy();


            foreach (System.Data.DataTable dtDest in dsData.Tables)
            {
                // This Method will read from a Table which has no parent row to request connection tables.
                // since datatable JOINS are represented by the ParentRelations property (for joins where we need
                // parent table as primary and child table as the requesting table).

                if (dtDest.ParentRelations.Count == 0)
                {
                    ImportData(dtDest, null, 0);
                }
            }

            return dsData;

        }

        // Now set the Recursive Import Method
        private void ImportData(System.Data.DataTable dtDest, System.Data.DataRow drParent, int RowStart)
        { 
            // Fills dtDest from source rows starting at RowStart. A root table (drParent null)
            // starts at row 0. A child table starts at its parent's source row and returns at the
            // first row whose mapped parent values differ, so consecutive source rows sharing
            // parent values become children of one parent row.
            bool IsRecursive;

            if (drParent == null)
            {
                IsRecursive = false;
                RowStart = 0;
            }
            else
            {
                IsRecursive = true;
            }

            System.Data.DataRow drCurrent = null;
            System.Data.DataRow drNext;

            // A new destination row is made for the first row taken. After that, one is made only
            // when the mapped values differ from the current row and at least one mapped source
            // value is non-blank (&& binds before ||). Example, with the parent mapped to column 1
            // and the child to column 2: rows (A,1),(A,2),(B,3) give parent A with children 1 and
            // 2, then parent B with child 3. Row (A,2) opens no second parent because its parent
            // values match A.
            while (RowStart < _dtSource.Rows.Count)
            {
                drNext = _dtSource.Rows[RowStart];
                _RowCounterImportProgress = RowStart;
                _prg.UpdateProgress(_RowCounterImportProgress);

                // The first row of a child walk is always taken, since it is the row that opened
                // the parent.
                if (drCurrent != null && IsRecursive && HasParentChanged(drNext, drCurrent, dtDest))
                {
                    return;
                }

                // This will check to see if there are mapped fields.  It is important to check for mapped fields because
                // some destination tables don't have mappable fields.  An example is a field that can be mapped in one
                // file format only.  When the other file format has no such field, no mapping is allowed and no import
                // should take place for this destination table.

                if (HasMappedChildren(dtDest, true) == false && _dsFFImport.DataDefinition.Select(string.Format("TableName='{0}' AND MappedField <> ''", dtDest.TableName)).Length == 0)
                {
                    return;
                }

                // Here is the logic for determining if a new row is required.  If this is the first row and the drCurrent row is null
                // then a new row is always required.

                if (drCurrent == null || HasMappedDataRowChanged(drNext, drCurrent) && !this.AreAllMappedFieldsBlank(drNext, dtDest))
                {
                    // The AddImportRow is slightly different in that it requires the parent in the call.  If there is no parent
                    // the other import row is called which requires no parent row parameter.
                    if (IsRecursive)
                        drCurrent = _rowAdder.AddImportRow(this, drParent, dtDest, drNext);
                    else
                        drCurrent = _rowAdder.AddImportRow(this, dtDest, drNext);

                    // only optionally add the rows
                    if (drCurrent != null)
                    {



                        // During the copying of fields, we need to detect missing / incorrect setting
                        // which we log into the Errors Value
                        ImportMappedFields(drNext, drCurrent);

                        // If this current row has child tables, then we need to loop through the relations collection to find
                        // the cooresponding child tables and call the ImportData method 
                        if (HasMappedChildren(dtDest, true) == true)
                        {
                            // Reached only when AddImportRow returned a row. A null return skips
                            // the source row; if no row exists yet, the next source row is tried
                            // as the first again.
                            foreach (System.Data.DataRelation drChildRelation in dtDest.ChildRelations)
                            {
                                // Each child relation walks from the same RowStart, so sibling
                                // child tables see the same group of source rows.
                                ImportData(drChildRelation.ChildTable, drCurrent, RowStart);
                            }
                        }
                    }
                }

                RowStart++;
            }
        }

        /// <summary>
        /// True only when every mapped source value for dtDest trims to empty; a table with no
        /// mapped fields also gives true. Any exception, such as a mapped column missing from the
        /// source, counts as not blank.
        /// </summary>
        private bool AreAllMappedFieldsBlank(System.Data.DataRow drSource, System.Data.DataTable dtDest)
        {
            // get a list of the Mapped fields from the field definition
            dsdFFImport.DataDefinitionRow[] drMappedFiles = (dsdFFImport.DataDefinitionRow[])_dsFFImport.DataDefinition.Select(string.Format("TableName='{0}' AND MappedField <> ''", dtDest.TableName));

            foreach (dsdFFImport.DataDefinitionRow drFields in drMappedFiles)
            {
                try
                {
                    // This is to simulate ANY (OR) kind of field mapping allowing us to create brand new rows when the mapped fields intercept 


                    System.Data.DataColumn dcDestField;
                    dcDestField = dtDest.Columns[drFields.FieldName];

                    if (drSource[drFields.MappedField].ToString().Trim() != "")
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies each mapped source value into drDest, converting by the destination column type.
        /// Each field has its own try, so one failed field is logged and the rest are still copied.
        /// </summary>
        private void ImportMappedFields(System.Data.DataRow drSource, System.Data.DataRow drDest)
        {
            // get a list of the Mapped fields from the field definition
            dsdFFImport.DataDefinitionRow[] drMappedFiles = (dsdFFImport.DataDefinitionRow[])_dsFFImport.DataDefinition.Select( string.Format("TableName='{0}' AND MappedField <> ''", drDest.Table.TableName));

            foreach (dsdFFImport.DataDefinitionRow drFields in drMappedFiles)
            {
                try
                {
                    // Since we are copying a file name that contains the source column name, we do not need to
                    // pass the source column name as a second field.

                    System.Data.DataColumn dcDestField;
                    dcDestField = drDest.Table.Columns[drFields.FieldName];

                    if (dcDestField.DataType == typeof(string))
                    {
                        // Upper-casing writes back into the source row, so the source table keeps
                        // the upper-cased text. HasMappedDataRowChanged applies the same rule
                        // before comparing.
                        if (drFields.ToUpper == true) drSource[drFields.MappedField] = Convert.ToString(drSource[drFields.MappedField]).ToUpper();
                        // MaxLength is -1 when unlimited, hence the > 0 test. Example: with
                        // MaxLength 5, "ABCDEFG" is stored as "ABCDE" and a warning is logged.
                        if ( Convert.ToString(drSource[drFields.MappedField]).Length > dcDestField.MaxLength && dcDestField.MaxLength>0)
                        {
                            drDest[drFields.FieldName] = Convert.ToString(drSource[drFields.MappedField]).Substring(0, dcDestField.MaxLength);
                            _errors.AddErrorsRow(
                                Utility.Data.GetRowIndex(drSource) + 1,
                                string.Format("Row [{0}]: Column <{1}> was truncated to {2} characters (from <{3}> to <{4}>) which is the maximum allowed length of the destination field.", Utility.Data.GetRowIndex(drSource) + 1,  drFields.MappedField, dcDestField.MaxLength, drSource[drFields.MappedField], drDest[drFields.FieldName]),
                                "Warning(s)",
                                drFields.MappedField,
                                drFields.FieldName);
                            _totalWarnings++;
                        }
                        else
                        {
                                drDest[drFields.FieldName] = Convert.ToString(drSource[drFields.MappedField]);
                        }
                    }
                    else if (dcDestField.DataType == typeof(DateTime))
                    {
                        // A null source value leaves the destination field unset and logs nothing.
                        if (!drSource.IsNull(drFields.MappedField))
                        {
                            // The cast needs a string source column; any other type throws and is
                            // logged by the catch. Parsing uses the current culture.
                            if (this.IsDate((string)drSource[drFields.MappedField]))
                            {
                                // The text itself is assigned; the DataColumn converts it to
                                // DateTime.
                                drDest[drFields.FieldName] = drSource[drFields.MappedField];
                            }
                            else if (IsExcelDate((string)drSource[drFields.MappedField]))
                            {
                                // Any text that parses as a number, including negatives and
                                // fractions, is read as a day serial.
                                drDest[drFields.FieldName] = ConvertFromExcelDate(Convert.ToDouble(drSource[drFields.MappedField]));
                            }
                            else
                            {
                                _errors.AddErrorsRow(Utility.Data.GetRowIndex(drSource) + 1, string.Format("Row [{0}]: DATETIME Conversion ERROR! Unable to convert <{1}> to a valid DateTime", Utility.Data.GetRowIndex(drSource) + 1, drSource[drFields.MappedField]), "Error(s)", drFields.MappedField, drFields.FieldName);
                                _totalErrors++;
                            }
                        }
                    }
                    else if (dcDestField.DataType == typeof(bool))
                    {
                        bool bTf=false;
                        // TryParse accepts only "true" or "false" in any case, with surrounding
                        // whitespace. The text is assigned and the column converts it.
                        if (Boolean.TryParse(drSource[drFields.MappedField].ToString(), out bTf))
                        {
                            drDest[drFields.FieldName] = drSource[drFields.MappedField];
                        }
                        else
                        {
                            // DBNull gives "" here, so a null source value becomes false.
                            switch (drSource[drFields.MappedField].ToString().ToUpper().Trim())
                            {
                                case "Y":
                                case "YES":
                                case "TRUE":
                                case "X":
                                case "1":
                                    drDest[drFields.FieldName] = true;
                                    break;
                                case "N":
                                case "NO":
                                case "FALSE":
                                case "":
                                case "0":
                                    drDest[drFields.FieldName] = false;
                                    break;
                                default:
                                    _errors.AddErrorsRow(Utility.Data.GetRowIndex(drSource) + 1, string.Format("Row [{0}]: Boolean Conversion ERROR! Unable to convert <{1}> to a Boolean. Valid True Values = Y, 1, YES, TRUE, X. Valid False Values = N,FALSE,<BLANK>", Utility.Data.GetRowIndex(drSource) + 1, drSource[drFields.MappedField]), "Error(s)", drFields.MappedField, drFields.FieldName);
                                    _totalErrors++;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Other types receive the text and rely on the column's conversion. Text
                        // that does not convert, such as "abc" into an int column, throws and is
                        // logged by the catch.
                        drDest[drFields.FieldName] = Convert.ToString(drSource[drFields.MappedField]);
                    }
                }
                catch (Exception anyEx)
                {
                    _errors.AddErrorsRow(Utility.Data.GetRowIndex(drSource) + 1, string.Format("Unhandled Error on Row [{0}]: {1}",  (Utility.Data.GetRowIndex(drSource) + 1), anyEx.Message), "Error(s)", drFields.MappedField, drFields.FieldName);
                    _totalErrors++;
                }
            }
        }
        

        /// <summary>
        /// Serial 1 is 1900-01-01, so serial 2 is 1900-01-02 and 1.5 is 1900-01-01 12:00. Excel
        /// counts a 1900-02-29 that never was (serial 60), so from there on one day less is added:
        /// serial 61 is 1900-03-01 and 45000 is 2023-03-15. Values outside the DateTime range throw.
        /// </summary>
        public DateTime ConvertFromExcelDate(double ExcelDate)
        {
          return new DateTime(1900, 1, 1).AddDays(ExcelDate - (ExcelDate < 60 ? 1 : 2));

        }

        public bool IsExcelDate(string  anyString)
        {
            double i;
            // Uses the current culture; any parseable number qualifies.
            return double.TryParse(anyString, out i);
        }

        public bool IsDate(string anyString)
        {
                DateTime anyDt;
                // Uses the current culture.
                return DateTime.TryParse(anyString, out anyDt);
        }

        // determines if the current parent of a source data record is different from the current
        // destination data parent row.  This is compared via the union query from the parent
        // mapped fields relation scheme in the _dsFFImport Dataset file.

        private bool HasParentChanged(System.Data.DataRow drSource, System.Data.DataRow drCurrent, System.Data.DataTable dtDestTable)
        {

            // Checks every parent relation of the destination table; one changed parent is enough.
            foreach (System.Data.DataRelation drRelation in dtDestTable.ParentRelations)
            {
                if (HasMappedDataRowChanged(drSource, drCurrent.GetParentRow(drRelation)))
                    return true;
            }
            return false;
        }



        // Determines if the Mapped Child Row is different from the Source Parent Row.

        private bool HasMappedDataRowChanged(System.Data.DataRow drSource, System.Data.DataRow drRow)
        {
            // Ancestors are compared first, so a change in any mapped ancestor value counts as a
            // change of this row. A table with no definition rows at all reports a change for
            // every source row.
            foreach (System.Data.DataRelation drRelation in drRow.Table.ParentRelations)
            {
                if (HasMappedDataRowChanged(drSource, drRow.GetParentRow(drRelation)))
                    return true;
            }



            // removing this will ensure that even though a table did not have any mapped fields, 
            // the current destination data will be checked for a change.
            if (_dsFFImport.DataDefinition.Select(string.Format("TableName='{0}'", drRow.Table.TableName)).Length == 0) return true;

            foreach (System.Data.DataColumn dcDestField in drRow.Table.Columns)
            {
                dsdFFImport.DataDefinitionRow[] dsdMappedFields = (dsdFFImport.DataDefinitionRow[])_dsFFImport.DataDefinition.Select(string.Format("TableName='{0}' AND FieldName='{1}' AND MappedField <> ''", dcDestField.Table.TableName, dcDestField.ColumnName));
                if ( dsdMappedFields.Length == 0)
                {
                    // if there are no mapped fields, this cannot do anything.
                }
                else
                {

                    foreach (dsdFFImport.DataDefinitionRow drMappedField in dsdMappedFields)
                    {
                        // Upper-cased as in ImportMappedFields, so a ToUpper field compares equal
                        // to what was stored.
                        string t = (drMappedField.ToUpper) ? Convert.ToString(drSource[drMappedField.MappedField]).ToUpper() : Convert.ToString(drSource[drMappedField.MappedField]);
                        // Compared as ImportMappedFields stores it: text cut to MaxLength, and
                        // other types as the value made of the text, so "Y" matches a stored true
                        // and a date or number matches whatever its text form. A null stored
                        // value is compared as empty text.
                        if (dcDestField.DataType == typeof(string) && dcDestField.MaxLength > 0 && t.Length > dcDestField.MaxLength) t = t.Substring(0, dcDestField.MaxLength);
                        if (dcDestField.DataType != typeof(string) && !drRow.IsNull(dcDestField))
                        {
                            if (!Equals(SourceAsStored(t, dcDestField), drRow[dcDestField])) return true;
                        }
                        else if (t != Convert.ToString(drRow[dcDestField])) return true;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// The value ImportMappedFields makes of a source text for a non-text column: Y/N style
        /// booleans, Excel day serials for dates, and otherwise the column's own conversion. Text
        /// that does not convert is returned as it is, so it compares as changed.
        /// </summary>
        private object SourceAsStored(string text, System.Data.DataColumn dcDestField)
        {
            try
            {
                if (dcDestField.DataType == typeof(DateTime) && !IsDate(text) && IsExcelDate(text)) return ConvertFromExcelDate(Convert.ToDouble(text));
                if (dcDestField.DataType == typeof(bool))
                {
                    switch (text.ToUpper().Trim())
                    {
                        case "Y": case "YES": case "X": case "1": return true;
                        case "N": case "NO": case "": case "0": return false;
                    }
                }
                return Convert.ChangeType(text, dcDestField.DataType, dcDestField.Table.Locale);
            }
            catch
            {
                return text;
            }
        }

        // Determines if the destination table has any fields or if it is a parent table which has mappable child rows 

        public bool HasMappedChildren(System.Data.DataTable dtToCheck, bool IsParent)
        {
            // With IsParent true, only descendant tables count, not dtToCheck's own mappings. The
            // recursion passes false so that each descendant's own mappings count.
            foreach (System.Data.DataRelation drRelation in dtToCheck.ChildRelations)
            {
                if (HasMappedChildren(drRelation.ChildTable, false)) return true;
            }
            if (IsParent) return false;

            if (_dsFFImport.DataDefinition.Select( string.Format("TableName='{0}' AND MappedField <> ''", dtToCheck.TableName)).Length != 0)  return true;

            return false;
    }
    }
}
