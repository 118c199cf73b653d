/*
 * Ad hoc report helpers that fetch report metadata and templates from the IAdhocReport WCF service
 * and keep each result in Cache under a string key, so later calls skip the service. Loading
 * report or picklist data copies the cached template into the static
 * _currentLoadedAdhocReportTemplate field. It may then show prompt dialogs, adds filters,
 * parameters or smart filter rows to that copy, runs it on the service and can flatten the result.
 * The PreviewReport overloads load data this way and then read the same field to decide how the
 * designer shows it. The field therefore holds the latest load, and each load overwrites it.
 */
using BRIVOVEX.Core.RefPicklist;
using BRIVOVEX.Core.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;

namespace BRIVOVEX.Core.AdhocReport
{
    /// <summary>
    /// All members are static; the only state besides Cache is the working template field declared
    /// at the end.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The sort puts the highest AdhocReportTemplateID first, so when several rows have
        /// IsDefault set, the newest one wins. When none has it, the result is null rather than an
        /// exception.
        /// </summary>
        public static dsdAdhocReportTemplate.AdhocReportTemplateRow GetDefaultTemplate(dsdAdhocReportTemplate AdhocReport)
        {
            DataRow[] templates = AdhocReport.AdhocReportTemplate.Select("IsDefault=1", "AdhocReportTemplateID DESC");

            if (templates.Length == 0) return null;
            else return (dsdAdhocReportTemplate.AdhocReportTemplateRow)templates[0];
        }

        /// <summary>
        /// This overload never calls the service. It returns what the ID key holds, which the name
        /// overload below fills, and gives Cache.GetObject's null when nothing was stored yet.
        /// </summary>
        public static dsdAvailFields GetAdhocAvailFields(long AdhocReportID)
        {
            string cacheName = string.Format("Grid_ID{0}_AvailFields", AdhocReportID);

            return (dsdAvailFields)Cache.GetObject(cacheName);
        }

        /// <summary>
        /// On a cache miss, the one service result is stored under two keys. For example, report
        /// "Orders" answered with AdhocReportID 42 fills "Grid_Orders_AvailFields" and
        /// "Grid_ID42_AvailFields", so a later lookup by either name or ID hits the cache.
        /// </summary>
        public static dsdAvailFields GetAdhocAvailFields(string AdhocReportName)
        {
            string cacheName = string.Format("Grid_{0}_AvailFields", AdhocReportName);

            if (Cache.GetObject(cacheName) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                ADHOCAVAILFIELDDATA data = proxy.GetAvailableFields(Cache.SessionToken, AdhocReportName);

                string cacheNameByAdhocReportID = string.Format("Grid_ID{0}_AvailFields", data.AdhocReportID);
                //Store cachedName Grid_ (the grid viewer uses the name for its query) and Grid_ID (MyEngine will use ID for its query)
                Cache.SetObject(cacheName, data.AvailFieldsDataSet);
                Cache.SetObject(cacheNameByAdhocReportID, data.AvailFieldsDataSet);
            }

            return (dsdAvailFields)Cache.GetObject(cacheName);
        }

        /// <summary>
        /// GetAllFields and GetRelationPaths share one cache key and store the whole
        /// ADHOCAVAILFIELDDATA, not only its dataset. A call to either one fills the cache for the
        /// other.
        /// </summary>
        public static dsdAvailFields GetAllFields(string RootTableName)
        {
            string cacheName = string.Format("Grid_RT{0}_AvailFields", RootTableName);

            if (Cache.GetObject(cacheName) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                ADHOCAVAILFIELDDATA temp = proxy.GetAllAvailableFields(Cache.SessionToken, RootTableName);
                Cache.SetObject(cacheName, temp);
            }

            // The cached object is the full service response, so it is cast back and only its
            // field dataset is handed out.
            return ((ADHOCAVAILFIELDDATA)Cache.GetObject(cacheName)).AvailFieldsDataSet;
        }

        public static string[] GetRelationPaths(string RootTableName)
        {
            string cacheName = string.Format("Grid_RT{0}_AvailFields", RootTableName);

            if (Cache.GetObject(cacheName) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                ADHOCAVAILFIELDDATA temp = proxy.GetAllAvailableFields(Cache.SessionToken, RootTableName);
                Cache.SetObject(cacheName, temp);
            }

            // Same cached response as GetAllFields, returning its RelationPaths member instead.
            return ((ADHOCAVAILFIELDDATA)Cache.GetObject(cacheName)).RelationPaths;
        }

        /// <summary>
        /// Reference data is cached under one fixed key for all reports and is fetched at most once
        /// while that entry stays in the cache.
        /// </summary>
        public static dsdAdhocReportReference GetReference()
        {
            const string cacheName = "AdhocReferenceDataSet";
            object data;

            // The assignment inside the test reads the cache once and reuses the value, instead of
            // looking it up again after the check.
            if ((data = Cache.GetObject(cacheName)) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();

                data = proxy.GetReferenceData(Cache.SessionToken);
                Cache.SetObject(cacheName, data);
            }

            return (dsdAdhocReportReference)data;
        }

        /// <summary>
        /// The || short-circuits. With ForceRefresh true, the cache is not read and the service is
        /// always asked, and the fresh result then replaces both cache entries.
        /// </summary>
        public static dsdAdhocReportDetails GetReportDetails(long AdhocReportID, bool ForceRefresh)
        {
            string cacheName = string.Format("AdhocDetails_{0}", AdhocReportID);
            dsdAdhocReportDetails response;

            if (ForceRefresh || (response = (dsdAdhocReportDetails)Cache.GetObject(cacheName)) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                response = proxy.GetReportDetails(Cache.SessionToken, AdhocReportID);

                // An answer with no AdhocReport row is returned to the caller but not cached, so
                // the next call asks the service again.
                if (response.AdhocReport.Count > 0)
                {
                    // Caching under both the ID key and the report's name key lets the by-name
                    // overload reuse this result.
                    Cache.SetObject(cacheName, response);

                    //Store name lookup
                    Cache.SetObject(string.Format("AdhocDetailsByName_{0}", response.AdhocReport[0].Name), response);
                }
            }

            return response;
        }

        /// <summary>
        /// Mirror of the ID overload: it looks up by name, then caches the result under the name
        /// key and under the ID key taken from the first AdhocReport row.
        /// </summary>
        public static dsdAdhocReportDetails GetReportDetails(string AdhocReportName, bool ForceRefresh)
        {
            string cacheName = string.Format("AdhocDetailsByName_{0}", AdhocReportName);
            dsdAdhocReportDetails response;

            if (ForceRefresh || (response = (dsdAdhocReportDetails)Cache.GetObject(cacheName)) == null)
            {
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                response = proxy.GetReportDetailsByName(Cache.SessionToken, AdhocReportName);

                if (response.AdhocReport.Count > 0)
                {
                    Cache.SetObject(cacheName, response);

                    //Store name lookup
                    Cache.SetObject(string.Format("AdhocDetails_{0}", response.AdhocReport[0].AdhocReportID), response);
                }
            }

            return response;
        }
     
        /// <summary>
        /// On a cache miss, all templates of the report are fetched and one is kept. Rows are
        /// ranked by UserID, then ProfileID, both descending as strings, then by the highest ID.
        /// Convert.ToString turns DBNull into an empty string, which sorts last in descending
        /// order, so rows with a user come before rows without one. Because the comparison is
        /// textual, UserID "9" ranks ahead of "10".
        /// </summary>
        public static dsdAdhocReportTemplate LoadPicklistTemplate(string AdhocReportName)
        {

            if (Cache.GetObject(string.Format("{0}_PicklistTemplate", AdhocReportName)) == null)
            {
                //We need to load the grid to get the new grid id for further queries on it to use the GridID
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                dsdAdhocReportTemplate grid = proxy.GetAllTemplates(Cache.SessionToken, AdhocReportName);

                //New method for getting the default grid
                var orderResult = from x in grid.AdhocReportTemplate
                                  orderby Convert.ToString(x["UserID"]) descending,
                                      Convert.ToString(x["ProfileID"]) descending,
                                      x.AdhocReportTemplateID descending
                                  select x;

                // A report with no templates at all ends in an ArgumentException instead of an
                // empty dataset being cached.
                if (orderResult.Count() == 0) throw new ArgumentException("Could not find the picklist: " + AdhocReportName);

                // The query is lazy, so the rows are first collected into a list and only then
                // deleted. Deleting while the query still enumerates the table would change it
                // mid-loop.
                var filteredList = from x in grid.AdhocReportTemplate
                                   where x.AdhocReportTemplateID != orderResult.First().AdhocReportTemplateID
                                   select x;

                List<DataRow> deleteList = new List<DataRow>();

                foreach (var x in filteredList) deleteList.Add(x);

                foreach (var y in deleteList) y.Delete();

                // AcceptChanges removes the deleted rows, so the cached dataset keeps a single
                // template row. Callers Copy() it before changing it.
                grid.AcceptChanges();

                Cache.SetObject(string.Format("{0}_PicklistTemplate", AdhocReportName), grid);
            }

            dsdAdhocReportTemplate loadedGrid = (dsdAdhocReportTemplate)Cache.GetObject(string.Format("{0}_PicklistTemplate", AdhocReportName));

            return loadedGrid;
        }

        /// <summary>
        /// Same selection as the single-argument overload, but only among templates with the given
        /// name. The cache key includes both names, so each template name is cached separately.
        /// </summary>
        public static dsdAdhocReportTemplate LoadPicklistTemplate(string AdhocReportName, string AdhocReportTemplateName)
        {
            string AdhocReportTemplateKey = string.Format("{0}_{1}_PicklistTemplate", AdhocReportName, AdhocReportTemplateName);

            if (Cache.GetObject(AdhocReportTemplateKey) == null)
            {
                //We need to load the grid to get the new grid id for further queries on it to use the GridID
                IAdhocReport proxy = WCF.Create<IAdhocReport>();
                dsdAdhocReportTemplate grid = proxy.GetAllTemplates(Cache.SessionToken, AdhocReportName);

                //New method for getting the default grid
                var orderResult = from x in grid.AdhocReportTemplate
                                   where x.Name == AdhocReportTemplateName
                                   orderby Convert.ToString(x["UserID"]) descending,
                                        Convert.ToString(x["ProfileID"]) descending,
                                        x.AdhocReportTemplateID descending
                                  select x;

                // The error names only the report, even when the report exists and only the
                // template name has no match.
                if (orderResult.Count() == 0) throw new ArgumentException("Could not find the picklist: " + AdhocReportName);

                var filteredList = from x in grid.AdhocReportTemplate
                                   where x.AdhocReportTemplateID != orderResult.First().AdhocReportTemplateID
                                   select x;

                List<DataRow> deleteList = new List<DataRow>();

                foreach (var x in filteredList) deleteList.Add(x);

                foreach (var y in deleteList) y.Delete();

                grid.AcceptChanges();

                Cache.SetObject(AdhocReportTemplateKey, grid);
            }

            dsdAdhocReportTemplate loadedGrid = (dsdAdhocReportTemplate)Cache.GetObject(AdhocReportTemplateKey);

            return loadedGrid;
        }

        /// <summary>
        /// Loads the named template's data without flattening, then turns code columns into
        /// readable text. For each table named in RefPicklistInfo, each listed column that exists
        /// has its values extended with the matching picklist Name.
        /// </summary>
        public static void PreviewReport(string AdhocName, string AdhocTemplateName, string Filter, Dictionary<string, string> FilterParameters, bool ReplaceFilter, Dictionary<string, Dictionary<string, RefPickListContexts>> RefPicklistInfo)
        {
            DataSet data = LoadAdhocReportTemplateData(AdhocName, AdhocTemplateName, false, Filter, FilterParameters, ReplaceFilter);

            // A cancelled prompt returns no data, and nothing is shown.
            if (data == null) return;

            // Tables with no entry in RefPicklistInfo, and listed columns the table lacks, pass
            // through unchanged.
            foreach (DataTable table in data.Tables)
            {
                if (RefPicklistInfo.ContainsKey(table.TableName))
                {
                    Dictionary<string, RefPickListContexts> overrideColumns = RefPicklistInfo[table.TableName];

                    foreach (var overrideColumn in overrideColumns)
                    {
                        //Okay If there is a foreign key I will provide a way to overer it with a refpicklistcontext

                        if (table.Columns.Contains(overrideColumn.Key))
                        {
                            // The column is made writable only while its values are rewritten,
                            // then set back to read-only below.
                            table.Columns[overrideColumn.Key].ReadOnly = false;

                            dsdRefPicklist picklist = RefPicklistCache.GetRefPicklistData(overrideColumn.Value);

                            DataRow[] rows = table.Select();

                            for (int i = 0; i < rows.Length; i++)
                            {
                                DataRow row = rows[i];

                                // Only the first picklist row whose Code equals the cell text is
                                // used. For example, cell "A1" with a row Code "A1", Name "Active"
                                // becomes "A1, Active". A cell with no match keeps its value.
                                var descriptions = picklist.RefPicklistData.Where(x => x.Code == row[overrideColumn.Key].ToString()).Select(x => x.Name).FirstOrDefault();

                                if (descriptions != null)
                                    row[overrideColumn.Key] = row[overrideColumn.Key] + ", " + descriptions;
                            }

                            //Also Set it back
                            table.Columns[overrideColumn.Key].ReadOnly = true;
                        }
                    }
                }

                //Check the fields for any uids, get their description and append it to the uid followed by a comma!
            }

            // The preview reads its options from the working template that
            // LoadAdhocReportTemplateData just stored.
            LaunchReportPreview(data);
        }

        /// <summary>
        /// Same as the overload above but shows the data without picklist text added to any column.
        /// </summary>
        public static void PreviewReport(string AdhocName, string AdhocTemplateName, string Filter, Dictionary<string, string> FilterParameters, bool ReplaceFilter)
        {
            DataSet data = LoadAdhocReportTemplateData(AdhocName, AdhocTemplateName, false, Filter, FilterParameters, ReplaceFilter);
            if (data == null) return;

            LaunchReportPreview(data);
        }

        /// <summary>
        /// Search-string variant: data goes through the smart filter path (quick search tokens and
        /// query columns) instead of a filter expression.
        /// </summary>
        public static void PreviewReport(string AdhocName, string AdhocTemplateName, string SearchString, string QueryTable, Dictionary<string, string> QueryColumns, bool ReplaceFilter)
        {
            DataSet data = LoadAdhocReportTemplateData(AdhocName, AdhocTemplateName, false, SearchString, QueryTable, QueryColumns, ReplaceFilter);
            if (data == null) return;

            LaunchReportPreview(data);
        }

        /// <summary>
        /// Reads options from the working template, so a load must have run first. It expects at
        /// least one option row of type 3, whose OptionValue is handed to the designer. The type 2
        /// option picks the mode: "User" previews the dataset as loaded, and "UserFlat" previews it
        /// flattened with true. Any other value, including a missing option (left as ""), shows
        /// nothing.
        /// </summary>
        private static void LaunchReportPreview(DataSet data)
        {
            var teply = _currentLoadedAdhocReportTemplate.AdhocReportTemplateOption.Select("AdhocReportOptionTypeID = 3");
            var webReportTemplate = teply[0]["OptionValue"].ToString();

            var reportType = from x in _currentLoadedAdhocReportTemplate.AdhocReportTemplateOption
                             where x.AdhocReportOptionTypeID == 2
                             select x;

            string reportTypeLoaded = "";

            if (reportType.Count() > 0) reportTypeLoaded = reportType.First().OptionValue;

            switch (reportTypeLoaded)
            {
                case "User":
                    ReportDesigner.Controller.PreviewReport(webReportTemplate, data);
                    break;
                case "UserFlat":
                    ReportDesigner.Controller.PreviewReport(webReportTemplate, DataSetPlaner.FlattenData(data, true));
                    break;
            }
        }

        /// <summary>
        /// Runs the picklist's template without a search or filter of its own.
        /// </summary>
        public static DataSet LoadPicklistData(string PickerName, bool FlattenData)
        {
            // An empty filter makes ProcessPicklistData skip all filter and parameter changes, so
            // the template runs as stored.
            return LoadPicklistData(PickerName, FlattenData, "", new Dictionary<string, string>());
        }

        /// <summary>
        /// The cached template is copied, so the smart filter rows added later change only the
        /// working copy and never the cached one.
        /// </summary>
        public static DataSet LoadPicklistData(string AdhocReportName, bool FlattenData, string SearchString, string QueryTable, Dictionary<string, string> QueryColumns)
        {
            _currentLoadedAdhocReportTemplate = (dsdAdhocReportTemplate)LoadPicklistTemplate(AdhocReportName).Copy();

            return ProcessPicklistData(FlattenData, SearchString, QueryTable, QueryColumns, false);
        }

        /// <summary>
        /// Passes ReplaceFilter true, so a non-empty filter replaces the root filter text instead
        /// of being joined to it with AND. No prompt dialogs are shown on this path.
        /// </summary>
        public static DataSet LoadPicklistData(string AdhocReportName, bool FlattenData, string FilterString, Dictionary<string, string> FilterParams)
        {
            _currentLoadedAdhocReportTemplate = (dsdAdhocReportTemplate)LoadPicklistTemplate(AdhocReportName).Copy();

            return ProcessPicklistData(FlattenData, FilterString, FilterParams, true);
        }

        /// <summary>
        /// Report details, cached by the template's AdhocReportID, supply the root logical table
        /// name. The filter goes into the filter row whose LogicalTableName is empty or that root.
        /// If there is no such row, a new row is added holding the filter.
        /// </summary>
        private static DataSet ProcessPicklistData(bool FlattenData, string Filter, Dictionary<string, string> FilterParameters, bool ReplaceFilter)
        {
            dsdAdhocReportDetails picklistDetails = GetReportDetails(_currentLoadedAdhocReportTemplate.AdhocReportTemplate[0].AdhocReportID, false);

            if (Filter != null && Filter.Length > 0)
            {
                var filterQuery = from x in _currentLoadedAdhocReportTemplate.AdhocReportTemplateFilter
                                  where x.LogicalTableName == "" || x.LogicalTableName == picklistDetails.AdhocReport[0].RootLogicalTableName
                                  select x;

                if (filterQuery.Count() == 0)
                    _currentLoadedAdhocReportTemplate.AdhocReportTemplateFilter.AddAdhocReportTemplateFilterRow(_currentLoadedAdhocReportTemplate.AdhocReportTemplate[0], "", Filter, "", "");
                else
                {
                    // When the row already has text and replacing is off, both are joined. For
                    // example, "Status='A'" plus "Region=3" gives "(Status='A') AND (Region=3)".
                    // Otherwise the new filter overwrites the old text.
                    if (filterQuery.First().FilterData != "" && !ReplaceFilter)
                        filterQuery.First().FilterData = string.Format("({0}) AND ({1})", filterQuery.First().FilterData, Filter);
                    else
                        filterQuery.First().FilterData = string.Format("{0}", Filter);
                }

                // Parameters are added only inside the non-empty filter branch; with an empty
                // filter, FilterParameters are ignored.
                foreach (var kvp in FilterParameters)
                {
                    _currentLoadedAdhocReportTemplate.AdhocReportTemplateParam.AddAdhocReportTemplateParamRow(_currentLoadedAdhocReportTemplate.AdhocReportTemplate[0], kvp.Key, kvp.Value);
                }
            }

            IAdhocReport proxy = WCF.Create<IAdhocReport>();
            DataSet data = proxy.RunReport(Cache.SessionToken, _currentLoadedAdhocReportTemplate, 0, 0, false, null);

            if (FlattenData)
            {
                // Flattening is called with false here, while LaunchReportPreview's "UserFlat"
                // mode passes true.
                DataSet flattenedTable = DataSetPlaner.FlattenData(data, false);
                return flattenedTable;
            }
            return data;
        }

        /// <summary>
        /// Builds smart filter rows from QueryColumns and from the search text, removes every plain
        /// filter row, and runs the query. First, the search text is tokenized: commas become
        /// spaces, double-quoted phrases are kept whole, and the rest is split on spaces. For
        /// example, `red, "big box" car` gives ["big box", "red", "car"], with quoted phrases
        /// listed before the other words.
        /// </summary>
        private static DataSet ProcessPicklistData(bool FlattenData, string SearchString, string QueryTable, Dictionary<string, string> QueryColumns, bool ReplaceFilter)
        {
            List<string> parameterSplits = new List<string>();
            string modifiedString = SearchString;

            modifiedString = modifiedString.Replace(',', ' ');

            Regex rgx = new Regex("\"(.*?)\"");
            MatchCollection matches = rgx.Matches(modifiedString);

            foreach (Match match in matches)
            {
                var replacevalue = match.Value.Trim(new[] { '"' });

                if (replacevalue.Trim() != "")
                    parameterSplits.Add(replacevalue);

                // The quoted phrase is removed from the text so its words are not added again by
                // the space split below.
                modifiedString = modifiedString.Replace(match.Value, "");
            }

            var otherSplits = modifiedString.Split(' ');

            foreach (var split in otherSplits)
            {
                if (split.Trim() != "")
                    parameterSplits.Add(split.Trim());
            }

            // Only each entry's Value is read; the key plays no part. "Field=text" adds a type 1
            // row with that value. Only the part after the first '=' counts, so "a=b=c" uses "b".
            // "Field=true" or "Field=false" stores "1" or "0" instead. A value with '$' needs at
            // least two '$' signs and adds a type 12 row using the first and third parts. Any
            // other value adds a type 8 row marked as quick search.
            foreach (var querycolumn in QueryColumns)
            {
                string[] valuesplit = querycolumn.Value.Split('=');

                if (valuesplit.Length > 1)
                {
                    bool overridevalue = false;

                    if (Boolean.TryParse(valuesplit[1], out overridevalue))
                    {
                        _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(
                            _currentLoadedAdhocReportTemplate.AdhocReportTemplate[0],
                            1, //User is searching since this will be used to query for text while typing
                            QueryTable,
                            valuesplit[0],
                            overridevalue ? "1" : "0",//Force an actual value on the first one.. will be updated on the query using the wildcard removal of the first one only
                            "",//Don't use the second field for this type of query
                            "", //No further information
                            false,
                            "",
                            "",
                            false,
                            00, //Don't care about prompt order
                            "",
                            false
                        );
                    }
                    else
                    {
                        _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(
                            _currentLoadedAdhocReportTemplate.AdhocReportTemplate[0],
                            1, //User is searching since this will be used to query for text while typing
                            QueryTable,
                            valuesplit[0],
                            valuesplit[1],
                            "",//No second value... its the filter!
                            "", //No further information
                            false,
                            "",
                            "",
                            false,
                            00, //Don't care about prompt order
                            "",
                            false
                        );
                    }


                }
                else
                {
                    //IN CONDITION
                    if (querycolumn.Value.Contains('$'))
                    {
                        var valueSplit = querycolumn.Value.Split('$');

                        _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(
                            _currentLoadedAdhocReportTemplate.AdhocReportTemplate[0],
                            12, //User is searching since this will be used to query for text while typing
                            QueryTable,
                            valueSplit[0],
                            valueSplit[2],
                            "",//Force an actual value on the first one.. will be updated on the query using the wildcard removal of the first one only
                            "", //No further information
                            false,
                            "",
                            "",
                            false,
                            00, //Don't care about prompt order
                            "",
                            false
                        );
                        continue;
                    }
                    else
                    {
   
                         // This is the only branch that sets the final IsQuickSearch argument to
                         // true, so only these rows receive the search tokens below. Value1 stays
                         // empty if the search text has no tokens.
                         _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(
                                _currentLoadedAdhocReportTemplate.AdhocReportTemplate[0],
                                8, //User is searching since this will be used to query for text while typing
                                QueryTable,
                                querycolumn.Value,
                                "",//Force an actual value on the first one.. will be updated on the query using the wildcard removal of the first one only
                                "",//No further information
                                "", //No further information
                                false,
                                "",
                                "",
                                false,
                                00, //Don't care about prompt order
                                "",
                                true
                            );
                    }
                }
            }

            // Every plain filter row is deleted. AcceptChanges then drops them and also commits
            // the smart filter rows added above, so the search is expressed through smart filters
            // alone.
            foreach (dsdAdhocReportTemplate.AdhocReportTemplateFilterRow row in _currentLoadedAdhocReportTemplate.AdhocReportTemplateFilter.Rows)
                row.Delete();

            _currentLoadedAdhocReportTemplate.AcceptChanges();


            // Each quick-search row takes the first token as its value, with prompting and
            // formulas cleared. It is then copied once for each further token. With ["big box",
            // "red", "car"] and one quick-search row on Name, three rows result, with Value1 "big
            // box", "red" and "car".
            if (parameterSplits.Count > 0)
            {
                // ToArray takes a snapshot, so the copies added inside the loop, which are
                // quick-search rows too, are not visited again.
                foreach (var row in _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.ToArray())
                {
                    if (row.IsQuickSearch)
                    {
                        row.Value1Formula = "";
                        row.Value2Formula = "";
                        row.IsPrompt = false;
                        row.Value1 = parameterSplits[0];
                        row.Value2 = "";

                        for (int i = 1; i < parameterSplits.Count; i++)
                        {
                            _currentLoadedAdhocReportTemplate.AdhocReportTemplateSmartFilter.AddAdhocReportTemplateSmartFilterRow(row.AdhocReportTemplateRow, row.AdhocReportFilterTypeID, row.LogicalTableName, row.FieldName, parameterSplits[i], row.Value2, row.InternalDescription, row.UseFormula, row.Value1Formula, row.Value2Formula, row.IsPrompt, row.PromptOrder, row.RelationPath, row.IsQuickSearch);
                        }
                    }
                }
            }

            IAdhocReport proxy = WCF.Create<IAdhocReport>();
            DataSet data;

            if (_currentLoadedAdhocReportTemplate.AdhocReportTemplateFilter.Rows.Count == 0)
                data = proxy.RunSmartReport(Cache.SessionToken, _currentLoadedAdhocReportTemplate, 500, 0, false, null);
            else
                data = proxy.RunReport(Cache.SessionToken, _currentLoadedAdhocReportTemplate, 500, 0, false, null);

            // The first result table must exist. When it has no rows, a row of DBNulls is added
            // and then deleted. Delete on a row still in the Added state removes it at once, so
            // the table stays empty, and the lasting effect is that every column allows DBNull.
            DataSet flattenedTable = DataSetPlaner.FlattenData(data, false);

            if (flattenedTable.Tables[0].Rows.Count == 0)
            {
                foreach (DataColumn column in flattenedTable.Tables[0].Columns)
                    column.AllowDBNull = true;

                DataRow temprow = flattenedTable.Tables[0].NewRow();

                foreach (DataColumn column in flattenedTable.Tables[0].Columns)
                    temprow[column] = DBNull.Value;

                flattenedTable.Tables[0].Rows.Add(temprow);

                flattenedTable.Tables[0].Rows[0].Delete();
            }

            if (FlattenData)
            {
                DataSet flattenedtable = DataSetPlaner.FlattenData(data, false);
                return flattenedtable;
            }
            return data;
        }

        /// <summary>
        /// A null return means the user cancelled a prompt dialog, and PreviewReport then shows
        /// nothing. Otherwise the named template's working copy goes through the filter path.
        /// </summary>
        public static DataSet LoadAdhocReportTemplateData(string AdhocReportName, string AdhocReportTemplateName, bool FlattenData, string Filter, Dictionary<string, string> FilterParameters, bool ReplaceFilter)
        {
            _currentLoadedAdhocReportTemplate = (dsdAdhocReportTemplate)LoadPicklistTemplate(AdhocReportName, AdhocReportTemplateName).Copy();

            if (!PopulateUserPromptFields(_currentLoadedAdhocReportTemplate)) return null;

            return ProcessPicklistData(FlattenData, Filter, FilterParameters, ReplaceFilter);
        }

        /// <summary>
        /// Same prompt handling as above, followed by the search and query-column path instead of a
        /// filter expression.
        /// </summary>
        public static DataSet LoadAdhocReportTemplateData(string AdhocReportName, string AdhocReportTemplateName, bool FlattenData, string SearchString, string QueryTable, Dictionary<string, string> QueryColumns, bool ReplaceFilter)
        {
            _currentLoadedAdhocReportTemplate = (dsdAdhocReportTemplate)LoadPicklistTemplate(AdhocReportName, AdhocReportTemplateName).Copy();

            if (!PopulateUserPromptFields(_currentLoadedAdhocReportTemplate)) return null;

            return ProcessPicklistData(FlattenData, SearchString, QueryTable, QueryColumns, ReplaceFilter);
        }

        /// <summary>
        /// Counts filter rows whose text holds the "__PROMPTUSER__" placeholder and smart filter
        /// rows marked IsPrompt, then shows a dialog for each kind found. Both dialogs are handed
        /// this template, either as a constructor argument or as the DataContext. The method
        /// returns true only if every dialog shown returned true; ShowDialog returns a nullable
        /// bool, and "== true" maps both null and false to false. When no dialog is needed, the
        /// result is true.
        /// </summary>
        public static bool PopulateUserPromptFields(dsdAdhocReportTemplate Template)
        {
            //The new default has been set to user prompt of "__PROMPTUSER__" in the filter data...
            //Look through the values of the filterdata for __PROMPTUSER__ to find out if there are any CANCELS
            //Yes Or No even if just one

            int promptForValues = Template.AdhocReportTemplateFilter.Where(x => x.FilterData.Contains("__PROMPTUSER__")).Count();

            // True when the template has any filter row at all, whatever its text.
            bool containsNuggets = Template.AdhocReportTemplateFilter.Select(x => x).Count() > 0;

            int smartFilterPromptCount = Template.AdhocReportTemplateSmartFilter.Where(x => x.IsPrompt).Count();

            bool promptFilterResult = true;
            bool promptSmartFilterResult = true;

            if (promptForValues > 0)
            {
                promptFilterResult = false;

                Report.ccUserPromptValues widget = new Report.ccUserPromptValues(Template);

                promptFilterResult = widget.ShowDialog() == true;
            }

            // The smart filter dialog appears only when prompt rows exist and the template has no
            // filter rows. A template with both shows at most the filter dialog.
            if (smartFilterPromptCount > 0 && !containsNuggets)
            {
                promptSmartFilterResult = false;

                DynamicGrid.PromptUser newparams = new DynamicGrid.PromptUser();

                newparams.DataContext = Template;

                promptSmartFilterResult = newparams.ShowDialog() == true;
            }

            return promptSmartFilterResult && promptFilterResult;
        }

        /// <summary>
        /// Working copy of the template for the latest load. Each Load* call replaces it with a
        /// fresh Copy() of the cached template, then ProcessPicklistData changes it and
        /// LaunchReportPreview reads its options.
        /// </summary>
        private static dsdAdhocReportTemplate _currentLoadedAdhocReportTemplate = null;
    }

}
