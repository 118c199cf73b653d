/*
 * Lets the user tick which grid columns the report sorts by, keeping the fabricated GridColumns
 * rows and the template column rows in step. An OrderByPriority of -1 means a column is not
 * sorted. SetDataBindings copies every grid column except the watch list column into a private
 * AvailGridColumns table. A column is pre-ticked there when its priority is above -1. On OK, newly
 * ticked columns are appended after the current highest priority with ascending direction, and
 * unticked ones are reset to -1.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace BRIVOVEX.Core.AdhocReport.DynamicGrid
{
    /// <summary>
    /// Interaction logic for ChooseOrderByColumn.xaml
    /// </summary>
    public partial class ChooseOrderByColumn : Window
    {
        CollectionViewSource _cvsColList;
        dsdFabricatedData _orderFabData = new dsdFabricatedData();
        dsdFabricatedData _fabData;
        dsdAdhocReportTemplate.AdhocReportTemplateRow _templateRow;

        public ChooseOrderByColumn()
        {
            this.InitializeComponent();

            _cvsColList = (CollectionViewSource)this.FindResource("cvsColList");
        }

        public void SetDataBindings(dsdFabricatedData fabData, dsdAdhocReportTemplate.AdhocReportTemplateRow templateRow)
        {
            _fabData = fabData;
            _templateRow = templateRow;

            // Clearing first means calling SetDataBindings again rebuilds the list instead of
            // duplicating rows.
            _orderFabData.AvailGridColumns.Clear();

            var cover = fabData.GridColumns
                .Where(x => x.FieldName != "__AdhocWatchList__")
                .OrderBy(c => c.DisplayOrder);

            foreach (dsdFabricatedData.GridColumnsRow col in cover)
            {
                bool blnIsSelected = false;

                // A column counts as sorted when a grid row with its template column ID has a
                // priority above -1.
                dsdFabricatedData.GridColumnsRow checkRow = fabData.GridColumns.
                    Where(x => x.AdhocReportTemplateColumnID == col.AdhocReportTemplateColumnID && x.OrderByPriority > -1).FirstOrDefault();
                    
                if (checkRow != null) blnIsSelected = true;    

                // The AdhocReportColumnID field carries the template column ID here, which is how
                // cmdOK_Click matches ticked rows back to GridColumns.
                _orderFabData.AvailGridColumns.AddAvailGridColumnsRow(col.AdhocReportTemplateColumnID, col.Title, col.Description,
                    col.DisplayOrder, blnIsSelected, col.LogicalTableName, col.FieldName, "");
            }

            _cvsColList.Source = new System.Data.DataView(this._orderFabData.AvailGridColumns, "", "DisplayOrder ASC", System.Data.DataViewRowState.CurrentRows);
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            System.Data.EnumerableRowCollection<int> checkOrderBy = from x in _fabData.GridColumns select x.OrderByPriority;

            int maxOrder = -1;
            // Starting at -1 makes the first priority 0 when nothing is sorted yet; with existing
            // priorities 0 and 1, new columns get 2, then 3.
            if (checkOrderBy.Count() > 0) maxOrder = checkOrderBy.Max();

            foreach (dsdFabricatedData.AvailGridColumnsRow col in this._orderFabData.AvailGridColumns)
            {
                var result =
                        from x in _fabData.GridColumns
                        where x.AdhocReportTemplateColumnID == col.AdhocReportColumnID
                        select x;

                // Find the fabricated column row from the column selection
                dsdFabricatedData.GridColumnsRow fabCol = result.FirstOrDefault();

                if (fabCol != null)
                {
                    // Find the column row in the template
                    dsdAdhocReportTemplate.AdhocReportTemplateColumnRow btc = 
                        _templateRow.GetAdhocReportTemplateColumnRows().Where(x => x.AdhocReportTemplateColumnID == fabCol.AdhocReportTemplateColumnID)
                        .FirstOrDefault();

                    // The change is applied only when both the grid row and the template row
                    // exist, so the two never disagree.
                    if (btc != null) 
                    {
                        // Update the OrderBy against the fabricated data row and the template row
                        if (col.IsSelected == true)
                        {
                            // Columns that were already sorted keep their priority and direction;
                            // only newly ticked ones are appended.
                            if (fabCol.OrderByPriority < 0)
                            {
                                maxOrder++;
                                fabCol.OrderByPriority = maxOrder;
                                fabCol.OrderByDirection = "ASC";
                                btc.OrderByPriority = maxOrder;
                                btc.OrderByDirection = "ASC";
                            }
                        }
                        else
                        {
                            // Other priorities are not renumbered, so unticking can leave gaps,
                            // e.g. 0 and 2 remaining.
                            fabCol.OrderByPriority = -1;
                            btc.OrderByPriority = -1;
                        }
                    }
                }
            }

            // Changes are already written to both datasets, so closing is all that remains.
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
