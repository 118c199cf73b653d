/*
 * Shows the displayable report columns and lets the user tick which ones the ad hoc report
 * template includes, then writes those choices into the template's column rows. SetDataBindings
 * must run before OK, because cmdOK_Click reads the _templateRow and _fabData it stores. It joins
 * column definitions to dictionary fields and turns each match into an AvailGridColumns row. A row
 * is pre-ticked when the template already holds a live column for the same table and field. On OK,
 * newly ticked columns are added to the template and unticked ones are deleted, directly in the
 * template's dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Controls;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// Interaction logic for ChooseColumn.xaml
    /// </summary>
    public partial class ChooseColumn : Window
    {
        CollectionViewSource _cvsColList;
        dsdFabricatedData _fabData;
        dsdAdhocReportTemplate.AdhocReportTemplateRow _templateRow;

        public ChooseColumn()
        {
            this.InitializeComponent();

            // FindResource throws if the window's XAML has no resource with this key.
            _cvsColList = (CollectionViewSource)this.FindResource("cvsColList");
        }

        public void SetDataBindings(dsdAdhocReportDetails adhocDetails, dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow)
        {
            _templateRow = templateRow;

            // The join matches on FieldName alone, so the where clause also requires the
            // dictionary row's table to match the column's logical table; non-displayable columns
            // are left out.
            var cover = from colDef in adhocDetails.AdhocReportColumn
                        join dicTblFld in adhocDetails.DictionaryTableField on colDef.FieldName equals dicTblFld.FieldName
                        where dicTblFld.DictionaryTableRow.LogicalTableName == colDef.LogicalTableName && colDef.IsDisplayable
                        orderby colDef.DisplayOrder
                        select new { colDef, dicTblFld };

            _fabData = new dsdFabricatedData();
            foreach (var col in cover)
            {
                // Description
                string strDescr;
                // Comparing with true treats a false flag as "use the dictionary text"; the same
                // holds for the title below.
                if (col.colDef.UseAlternateDescription == true) strDescr = col.colDef.AlternateDescription;
                else strDescr = col.dicTblFld.Description;

                // Title
                string strTitle;
                if (col.colDef.UseAlternateTitle == true) strTitle = col.colDef.AlternateTitle;
                else strTitle = col.dicTblFld.Title;

                bool blnIsSelected = false;
                // Detached and deleted template rows are skipped, so a column deleted earlier in
                // this session shows as unticked.
                if (templateRow.GetAdhocReportTemplateColumnRows()
                    .Where(btc => btc.RowState != System.Data.DataRowState.Detached && btc.RowState != System.Data.DataRowState.Deleted &&
                        btc.LogicalTableName == col.colDef.LogicalTableName && btc.FieldName == col.colDef.FieldName).Count() > 0) blnIsSelected = true;

                _fabData.AvailGridColumns.AddAvailGridColumnsRow(col.colDef.AdhocReportColumnID, strTitle, strDescr,
                    col.colDef.DisplayOrder, blnIsSelected, col.colDef.LogicalTableName, col.colDef.FieldName, col.colDef.RelationPath);
            }

            // The view shows current rows only, sorted by DisplayOrder, matching the order the
            // rows were added in.
            _cvsColList.Source = new System.Data.DataView(this._fabData.AvailGridColumns, "", "DisplayOrder ASC", System.Data.DataViewRowState.CurrentRows);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            dsdAdhocReportTemplate.AdhocReportTemplateColumnRow[] btcArr = _templateRow.GetAdhocReportTemplateColumnRows();

            //Get the highest field order
            IEnumerable<int> order = _templateRow.GetAdhocReportTemplateColumnRows().Select(x => x.FieldOrder);
            int orderCount = 0;
            // New columns are numbered after the highest existing FieldOrder: with a highest of 4,
            // the first added column gets 5 and the next gets 6; an empty template starts at 1.
            if (order.Count() > 0) orderCount = order.Max();

            // Loop over all the rows in the column selection
            foreach (dsdFabricatedData.AvailGridColumnsRow col in this._fabData.AvailGridColumns)
            {
                // Find the template column row from the column selection
                IEnumerable<dsdAdhocReportTemplate.AdhocReportTemplateColumnRow> result =
                        from x in btcArr
                        where x.RowState != System.Data.DataRowState.Deleted && x.RowState != System.Data.DataRowState.Detached &&
                        x.LogicalTableName == col.LogicalTableName && x.FieldName == col.FieldName
                        select x;

                // If the column isn't found then add the column
                if (result.Count() == 0 && col.IsSelected == true)
                {
                    // The counter is only bumped for columns actually added, so field orders stay
                    // consecutive.
                    orderCount++;
                    ((dsdAdhocReportTemplate)_templateRow.Table.DataSet).AdhocReportTemplateColumn.AddAdhocReportTemplateColumnRow(
                        _templateRow, col.LogicalTableName, col.FieldName, orderCount, col.RelationPath, -1, "");
                }
                else
                // Else if the column is found then delete the column
                if (result.Count() > 0 && col.IsSelected == false)
                {
                    // ToArray materialises the query first, so deleting rows does not change the
                    // sequence while it is being enumerated.
                    foreach (dsdAdhocReportTemplate.AdhocReportTemplateColumnRow x in result.ToArray()) x.Delete();
                }
            }

            // No DialogResult is set; the template rows have already been changed at this point.
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel changes nothing, because edits were only made to the window's own
            // AvailGridColumns copy.
            this.Close();
        }
    }
}
