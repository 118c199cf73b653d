using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Data;

using System;


namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Helper class to flatten out a deep nested dataset
    /// </summary>
    public static class DataSetPlaner
    {

        #region Private Structures

        /// <summary>
        /// Pairs a source table with those of its rows that belong under the current flattened row.
        /// An empty Rows array is a valid entry and means this table's columns must be blanked.
        /// </summary>
        private struct PROCDATA
        {
            /// <summary>
            /// The DataRow collection to process from the source DataTable
            /// </summary>
            public PROCDATA(DataTable SrcTbl, DataRow[] drs)
            {
                this.SourceTable = SrcTbl;
                this.Rows = drs;
            }
            public DataTable SourceTable;
            public DataRow[] Rows;
        }

        /// <summary>
        /// Holds the index of the first column in the flattened table that belongs to a source
        /// table. Each table's columns sit in one contiguous block starting at this index.
        /// </summary>
        private class INFO
        {
            public INFO(int StartCol)
            {
                this.StartCol = StartCol;
            }

            public int StartCol;

            // Set once an empty entry has pushed this table's children and cleared until the next
            // row is written, so relations that form a cycle push empty entries only once.
            public bool Cleared;
        }

        #endregion Private Structures

        /// <summary>
        /// flattens a given dataset to produce a new dataset with only 1 table that has all the data
        /// of the original dataset flattened out if there are more then 1 root table the data of the other tables will be lost
        /// </summary>
        /// <param name="dsInput">dataset to flatten</param>
        /// <param name="UseRootPlaceHolderTable">If true, all root tables are moved under a placeholder table</param>
        /// <returns>flattened dataset</returns>
        /// 
        public static DataSet FlattenData(DataSet dsInput, bool UseRootPlaceHolderTable = false)
        {
            // Checked first because GetRootTables on an empty set would return nothing, and that
            // would be reported as a circular relation instead.
            if (dsInput.Tables.Count == 0)
                throw new ArgumentException("The dataset passed does not have any tables");

            DataSet DestDS = new DataSet();

            // contains a mapping between relationname and the information on the data to add or remove
            Dictionary<DataTable, List<DataRelation>> ParentRelationMap = new Dictionary<DataTable, List<DataRelation>>();

            // A root table is one that is never the child of a relation. If every table is a child
            // somewhere, none is found and the relations are treated as circular.
            DataTable[] RootTables = GetRootTables(dsInput);

            if (RootTables.Length == 0)
                throw new ApplicationException("Could not determine root table(s) due to a possible circular relation");

            //map the parent table to its children tables
            foreach (DataRelation Rel in dsInput.Relations)
            {
                // A table that is parent in no relation gets no entry, so every lookup below
                // checks ContainsKey before indexing.
                if (!ParentRelationMap.ContainsKey(Rel.ParentTable))
                    ParentRelationMap.Add(Rel.ParentTable, new List<DataRelation>());

                ParentRelationMap[Rel.ParentTable].Add(Rel);
            }

            //Process the data in each root table
            foreach (DataTable RootTable in RootTables)
            {
                // create the destination table and add it to the new destination set
                DataTable DestTable = DestDS.Tables.Add(RootTable.TableName);

                //Used to get start column indexes
                Dictionary<DataTable, INFO> TableInfo = new Dictionary<DataTable, INFO>();

                //create the destination field structure
                BuildFlatFields(DestTable, RootTable, ParentRelationMap, new Stack<DataRelation>(), TableInfo);


                //----------
                //Process the table data using recursion

                // used as a stack to keep track of the data to process
                Stack<PROCDATA> ToProcess = new Stack<PROCDATA>();

                // Select() with no filter returns all current rows of the root table, so each root
                // row starts its own run of flattened rows.
                ToProcess.Push(new PROCDATA(RootTable, RootTable.Select()));
                // TableInfo is rebuilt for each root table because column offsets are only valid
                // in the destination table they were computed for.
                FillData(DestTable, ParentRelationMap, ToProcess, TableInfo);
            }

            // Links every flattened root table to one single-row parent so the result has a single
            // top table. The flattened rows keep their data and only gain the link column.
            if (UseRootPlaceHolderTable)
            {
                DataTable PHTBL = DestDS.Tables.Add("PlaceHolderTable");
                DataColumn PHClmn = new DataColumn("_PlaceholderID", typeof(System.Int64));
                PHTBL.Columns.Add(PHClmn);
                // The only placeholder row has ID 1, which every child column below defaults to.
                PHTBL.Rows.Add(new object[] { 1 });

                foreach (DataTable rootTable in RootTables)
                {
                    DataColumn c = new DataColumn("_PlaceholderID", typeof(System.Int64));
                    // Adding a column with a default value to a table that already holds rows
                    // fills those rows with it. Every flattened row therefore points at
                    // placeholder row 1 and the relation can be created.
                    c.DefaultValue = 1;
                    DestDS.Tables[rootTable.TableName].Columns.Add(c);
                    DestDS.Relations.Add("rel" + rootTable.TableName + "_PH", PHClmn, c);
                }
            }




            return DestDS;
        }


        /// <summary>
        /// Flattens the given dataset and then converts it to a CSV (Commma seperated file) and returns a string
        /// </summary>
        /// <param name="dsInput">dataset to flatten</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        /// <returns></returns>
        public static string FlattenToCSV(DataSet dsInput, bool CaptionsAsHeaders)
        {
            // Only Tables[0] is exported, which is the flattened table of the first root table
            // found. Tables built for any other root are dropped here.
            return FlattenToCSV(FlattenData(dsInput)
        .Tables[0], CaptionsAsHeaders);
        }


        /// <summary>
        /// Converts the given DataTable to a CSV (Commma seperated file) and returns a string
        /// </summary>
        /// <param name="dtInput">DataTable</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        /// <returns></returns>
        public static string FlattenToCSV(DataTable dtInput, bool CaptionsAsHeaders)
        {
            StringBuilder sb = new StringBuilder();

            // The array is reused for every line, and each slot is overwritten per row, so no
            // value carries over from the previous row.
            string[] items = new string[dtInput.Columns.Count];

            for (int i = 0; i < dtInput.Columns.Count; i++)
            {
                // Every header and value is wrapped in double quotes and embedded quotes are
                // doubled, e.g. a caption Size "L" is written as "Size ""L""". The quoting also
                // keeps commas inside a single field.
                if (CaptionsAsHeaders)
                    items[i] = string.Format("\"{0}\"", dtInput.Columns[i].Caption.Replace("\"", "\"\""));
                else
                    items[i] = string.Format("\"{0}\"", dtInput.Columns[i].ColumnName.Replace("\"", "\"\""));
            }

            // AppendLine ends each line with Environment.NewLine.
            sb.AppendLine(string.Join(",", items));


            foreach (DataRow dr in dtInput.Rows)
            {

                for (int i = 0; i < dtInput.Columns.Count; i++)
                {
                    // DBNull is written as an empty quoted field, so null and empty string look
                    // the same in the output.
                    if (dr[i] == DBNull.Value)
                        items[i] = "\"\"";
                    else
                        items[i] = string.Format("\"{0}\"", Convert.ToString(dr[i]).Replace("\"", "\"\""));
                }

                sb.AppendLine(string.Join(",", items));
            }

            return sb.ToString();
        }


        /// <summary>
        /// Flattens the given dataset and then converts it to a TAB delimited file and returns a string
        /// </summary>
        /// <param name="dsInput">dataset to flatten</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        /// <returns></returns>
        public static string FlattenToTAB(DataSet dsInput, bool CaptionsAsHeaders)
        {
            return FlattenToTAB(FlattenData(dsInput).Tables[0], CaptionsAsHeaders);
        }


        /// <summary>
        /// Converts the given DataTable to a TAB delimited file and returns a string
        /// </summary>
        /// <param name="dtInput">DataTable</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        /// <returns></returns>
        public static string FlattenToTAB(DataTable dtInput, bool CaptionsAsHeaders)
        {
            StringBuilder sb = new StringBuilder();

            string[] items = new string[dtInput.Columns.Count];

            for (int i = 0; i < dtInput.Columns.Count; i++)
            {
                // No quoting is used here. Tabs inside captions and values become four spaces so
                // that each line keeps the same number of columns.
                if (CaptionsAsHeaders)
                    items[i] = string.Format("{0}", dtInput.Columns[i].Caption.Replace("\t", "    "));
                else
                    items[i] = string.Format("{0}", dtInput.Columns[i].ColumnName.Replace("\t", "    "));
            }

            sb.AppendLine(string.Join("\t", items));


            foreach (DataRow dr in dtInput.Rows)
            {

                for (int i = 0; i < dtInput.Columns.Count; i++)
                {
                    // DBNull becomes an empty field between two tabs.
                    if (dr[i] == DBNull.Value)
                        items[i] = "";
                    else
                        items[i] = Convert.ToString(dr[i]).Replace("\t", "    ").Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                }

                sb.AppendLine(string.Join("\t", items));
            }

            return sb.ToString();
        }


        /// <summary>
        /// Flattens the Dataset (if has more then 1 table) and then writes as an excel spreadsheet
        /// </summary>
        /// <param name="fileName">The destination file path to use (i.e. c:\file.xls)</param>
        /// <param name="ds">The dataset to flatten and export to excel</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        public static void FlattenToExcel(string fileName, DataSet ds, bool CaptionsAsHeaders)
        {
            FlattenToExcel(fileName, FlattenData(ds).Tables[0], CaptionsAsHeaders);
        }


        /// <summary>
        /// Writes the given Datatable to excel as a spreadsheet
        /// </summary>
        /// <param name="fileName">The destination file path to use (i.e. c:\file.xls)</param>
        /// <param name="dt">The datatable to export to excel</param>
        /// <param name="CaptionsAsHeaders">use the captions of columns as the Header names of the columns if available</param>
        public static void FlattenToExcel(string fileName, DataTable dt, bool CaptionsAsHeaders)
        {


            Microsoft.Office.Interop.Excel.Application excel = null;

            int i;
            int j;
            object missing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Excel.Workbook workbook;


            try
            {
                excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(
                   Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                

                if (excel == null)
                {
                    throw new ApplicationException("Unable to Start Microsoft Excel");
                }

                // Turns off Excel prompts, such as the overwrite question SaveAs would otherwise
                // ask when fileName already exists.
                excel.DisplayAlerts = false;
                // The xlWBATWorksheet template creates a workbook with exactly one worksheet, and
                // the cells below write into it.
                workbook = excel.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
                excel.SheetsInNewWorkbook = 1;

                //add headers
                for (i = 0; i < dt.Columns.Count; i++)
                {
                    // Excel cells are 1-based and row 1 holds the headers, so column i goes to
                    // cell (1, i + 1).
                    excel.Cells[1, i + 1] = "";

                    if (CaptionsAsHeaders)
                    {
                        excel.Cells[1, i + 1] = dt.Columns[i].Caption;
                    }
                    else
                    {
                        excel.Cells[1, i + 1] = dt.Columns[i].ColumnName;
                    }
                }

                //add data
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    // Data starts on row 2, directly below the header row.
                    for (j = 0; j < dt.Columns.Count; j++)
                    {
                        // Strings get a leading apostrophe so Excel stores them as text and does
                        // not turn values like 00123 or 1/2 into numbers or dates. Other values go
                        // in through ToString, so DBNull becomes an empty cell and Excel still
                        // parses numbers.
                        if (dt.Rows[i].ItemArray[j] is string)
                        {
                            excel.Cells[i + 2, j + 1] = "'" + dt.Rows[i].ItemArray[j].ToString();
                        }
                        else
                        {
                            excel.Cells[i + 2, j + 1] = dt.Rows[i].ItemArray[j].ToString();
                        }

                    }
                }

                
                ((Microsoft.Office.Interop.Excel._Workbook)excel.ActiveWorkbook).SaveAs(fileName, missing, missing, missing, missing, missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                ((Microsoft.Office.Interop.Excel._Workbook)excel.ActiveWorkbook).Close(true, missing, missing);
                

            }
            finally
            {
                // Quit and release the COM object even when an export step throws; otherwise the
                // Excel process can keep running in the background.
                if (excel != null)
                {
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);
                }
                workbook = null;
                excel = null; 
            }
        }


        #region Private Functions

        /// <summary>
        /// Builds the destination table structure (back AND DOWN recursive)
        /// </summary>
        /// <param name="DestTable"></param>
        /// <param name="CurrentTable"></param>
        /// <param name="ParentRelationMap"></param>
        /// <param name="ToProcess"></param>
        /// <param name="TableInfo"></param>
        private static void BuildFlatFields(DataTable DestTable, DataTable CurrentTable,
            Dictionary<DataTable, List<DataRelation>> ParentRelationMap, Stack<DataRelation> ToProcess,
            Dictionary<DataTable, INFO> TableInfo)
        {

            // Walks the relation tree depth-first with an explicit stack. Every child relation of
            // the current table is pushed on its first visit, then one is popped and handled by a
            // recursive call. The pop order decides the column order, so the last relation pushed
            // for a table gets its columns first.
            if (ParentRelationMap.ContainsKey(CurrentTable) && !TableInfo.ContainsKey(CurrentTable))
            {
                //Stack down and get parent tables
                foreach (DataRelation Rel in ParentRelationMap[CurrentTable])
                    ToProcess.Push(Rel);
            }


            //don't process this table more then once
            if (!TableInfo.ContainsKey(CurrentTable))
            {
                // StartCol is the column count before this table's columns are added. E.g. a root
                // with 3 columns puts its first child's block at index 3. FillData writes a
                // table's values at StartCol plus the source column index, so all of this table's
                // columns must be added here, in source order.
                TableInfo.Add(CurrentTable, new INFO(DestTable.Columns.Count));

                //Now build fields...can't have duplicates
                // so a prefix becomes neccessary
                foreach (DataColumn ClmnOrg in CurrentTable.Columns)
                {
                    // Names are prefixed with the source table name, e.g. column ID of table
                    // Orders becomes Orders_ID.
                    string ClmnName = string.Format("{0}_{1}", CurrentTable.TableName, ClmnOrg.ColumnName);
                    if (DestTable.Columns.Contains(ClmnName))
                    {
                        //still have name conflicts
                        //so add an ever increasing number
                        //to column name....hopefully this will fix the problem
                        byte col = 0;
                        // A clash that is still left is resolved with a numeric suffix tried from
                        // 0 upward, e.g. Orders_ID0, then Orders_ID1.
                        for (; col < byte.MaxValue; col++)
                        {
                            if (!DestTable.Columns.Contains(ClmnName + Convert.ToString(col)))
                            {
                                //found one
                                ClmnName += Convert.ToString(col);
                                break;
                            }
                        }

                        if (col == byte.MaxValue)
                        {
                            //ok we are going to error here 
                            throw new ApplicationException(string.Format("Over {0} columns with the same name on table {1}", byte.MaxValue, CurrentTable.TableName));
                        }
                    }

                    if (!DestTable.Columns.Contains(ClmnName))
                    {
                        // if we are here ok no problem
                        using (DataColumn newClmn = new DataColumn(ClmnName, ClmnOrg.DataType))
                        {
                            // Nulls are allowed because a row whose child table has no matching
                            // rows leaves that child's columns empty.
                            newClmn.AllowDBNull = true;
                            // An empty caption falls back to the source column name, without the
                            // table prefix.
                            if (ClmnOrg.Caption == "")
                                newClmn.Caption = ClmnOrg.ColumnName;
                            else
                                newClmn.Caption = ClmnOrg.Caption;
                            newClmn.MaxLength = ClmnOrg.MaxLength;

                            DestTable.Columns.Add(newClmn);
                        }
                    }
                }
            }


            //done
            if (ToProcess.Count == 0)
                return;


            // Continues with the next pending relation, which may have been pushed by an earlier
            // call; the whole walk shares the same stack.
            DataRelation NextRel = ToProcess.Pop();
            BuildFlatFields(DestTable, NextRel.ChildTable, ParentRelationMap, ToProcess, TableInfo);

        }

        /// <summary>
        /// Adds the given data to the destination table and processes any other child rows 
        /// build on the current row in other tables if child rows are avialable
        /// </summary>
        /// <param name="DestTable">Destination table</param>
        /// <param name="ParentRelationMap">dictionary with table names and their relations</param>
        /// <param name="ToProcess">Queue of DataRows to process from source tables</param> 
        private static void FillData(DataTable DestTable, Dictionary<DataTable, List<DataRelation>> ParentRelationMap,
            Stack<PROCDATA> ToProcess, Dictionary<DataTable, INFO> TableInfo)
        {


            //Are we finished with all the data
            if (ToProcess.Count == 0)
                return;


            //GET the datarow from the source that we are currently working with
            PROCDATA ProcItem = ToProcess.Pop();

            // Each stack entry holds the rows of one source table that belong under the last
            // destination row. Those rows are written into the table's own column block, and the
            // rest of the destination row is carried over from the row before it.
            DataRow[] Rows = ProcItem.Rows;


            //get the first row from the stack, and remove it from the collection
            if (Rows.Length == 0)
            {
                // even through there is no data to process
                // we still need to treat this as a dataconflict (Clear everthing)
                // if the destination row has data
                if (DestTable.Rows.Count > 0)
                    ClearRowFields(ProcItem.SourceTable, DestTable.Rows[DestTable.Rows.Count - 1], TableInfo[ProcItem.SourceTable].StartCol);

                // With no rows, the last destination row may still hold values copied from an
                // earlier sibling. This table's block was cleared above, and its child tables get
                // empty entries so their blocks are cleared too.
                if (ParentRelationMap.ContainsKey(ProcItem.SourceTable) && !TableInfo[ProcItem.SourceTable].Cleared)
                {
                    TableInfo[ProcItem.SourceTable].Cleared = true;
                    //Stack down on the children tables
                    foreach (DataRelation Rel in ParentRelationMap[ProcItem.SourceTable])
                        ToProcess.Push(new PROCDATA(Rel.ChildTable, new DataRow[0]));
                }

                //Keep recursing.....
                FillData(DestTable, ParentRelationMap, ToProcess, TableInfo);
            }
            else
            {

                //was the destination table blank
                if (DestTable.Rows.Count == 0)
                {

                    //if first time in, we need to add a new row
                    DataRow NewDestData2 = DestTable.NewRow();
                    // The first row written needs a destination row to fill; every later row is
                    // made by copying the last one.
                    DestTable.Rows.Add(NewDestData2);
                }


                //we have data...
                //loop through all the rows present
                for (int counter = 0; counter < Rows.Length; counter++)
                {
                    // Children of this row are pushed before the recursive call below, so they are
                    // handled next and land on the destination row that holds this row. E.g. an
                    // order with two lines becomes two destination rows that repeat the order
                    // columns, each with one line in the line columns.
                    DataRow SrcData = Rows[counter];

                    //find out if there is any more child information 
                    //that need to be added on other tables
                    if (ParentRelationMap.ContainsKey(SrcData.Table))
                    {
                        //Add children to process queue
                        foreach (DataRelation Rel in ParentRelationMap[SrcData.Table])
                            ToProcess.Push(new PROCDATA(Rel.ChildTable, SrcData.GetChildRows(Rel)));
                    }


                    // check to see if we are creating a new row
                    if (counter > 0)
                    {
                        // we are creating a new row
                        // hence we must replicate the existing columns 
                        // and then load the new row later
                        DestTable.Rows.Add(DestTable.Rows[DestTable.Rows.Count - 1].ItemArray);
                    }


                    //now add all the data from source to detination
                    CopyRowFields(SrcData, DestTable.Rows[DestTable.Rows.Count - 1], TableInfo[ProcItem.SourceTable].StartCol);
                    foreach (INFO Info in TableInfo.Values)
                        Info.Cleared = false;


                    // Now continue to recurse so that the data can be filled in
                    FillData(DestTable, ParentRelationMap, ToProcess, TableInfo);
                }
            }
        }


        /// <summary>
        ///  Clears all the values of the DestRow's fields with blank values
        /// </summary>
        /// <param name="dtSource"></param>
        /// <param name="drDest"></param>
        /// <param name="ColOffset"></param>
        private static void ClearRowFields(DataTable dtSource, DataRow drDest, int ColOffset)
        {
            // Sets every column of the source table's block to DBNull, from ColOffset up to
            // ColOffset plus the table's column count minus one.
            for (int clmn = 0; clmn < dtSource.Columns.Count; clmn++)
            {
                drDest[clmn + ColOffset] = DBNull.Value;
            }
        }

        /// <summary>
        /// Copies the data from the Source row to the Dest row
        /// </summary>
        /// <param name="drSource">Source row for copying data from</param>
        /// <param name="drDest">Destination row for copying data to</param>
        /// <param name="ColOffset">starting offset (in coulmns) if relevant</param>
        private static void CopyRowFields(DataRow drSource, DataRow drDest, int ColOffset)
        {
            // Source column clmn maps to destination column ColOffset + clmn, which relies on the
            // block layout built in BuildFlatFields.
            for (int clmn = 0; clmn < drSource.ItemArray.Length; clmn++)
            {
                drDest[clmn + ColOffset] = drSource[clmn];
            }
        }
        /// <summary>
        /// Returns the tables that do not have parent tables
        /// </summary>
        /// <param name="dsInput"></param>
        /// <returns></returns>
        private static DataTable[] GetRootTables(DataSet dsInput)
        {
            // Starts with all tables and removes each one that is the child of any relation. A
            // table related to itself is removed as well.
            List<DataTable> RootTables = new List<DataTable>();

            //copy all table list so that we can remove those that are not
            //root tables (i.e. those that have parent tables)
            foreach (DataTable table in dsInput.Tables)
                RootTables.Add(table);

            foreach (DataTable ParentSourceTable in dsInput.Tables)
            {
                foreach (DataRelation Rel in dsInput.Relations)
                {
                    //ok this specific table does not a root table 
                    //so remove it from the selection
                    if (object.ReferenceEquals(Rel.ChildTable, ParentSourceTable))
                        if (RootTables.Contains(ParentSourceTable))
                            RootTables.Remove(ParentSourceTable);


                }
            }

            // Keeps the order of dsInput.Tables, so the first root in that order ends up as
            // Tables[0] of the flattened set.
            return RootTables.ToArray();

        }
        #endregion Private Functions


    }




}
