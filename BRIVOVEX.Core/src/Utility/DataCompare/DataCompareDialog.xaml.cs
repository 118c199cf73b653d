/*
 * Shows one DataSet table at a time as a flat list of per-cell comparisons, each with the cell's
 * original and current text. Rows are tinted by CompareToColor. SetData lists the table names and
 * selects the first one. cboTables_SelectionChanged then builds a fresh dsdDataCompare for the
 * chosen table and gives its view to the "cvsData" CollectionViewSource. Row changes in the source
 * table refresh that view source.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Utility.DataCompare
{
    /// <summary>
    /// Interaction logic for DataCompareDialog.xaml
    /// </summary>
    public partial class DataCompareDialog : Window
    {
        private CollectionViewSource _cvsData;
        private DataSet _data;

        public DataCompareDialog()
        {
            this.InitializeComponent();
            _cvsData = (CollectionViewSource)this.FindResource("cvsData");
            this.grdDataCompare.RowLoaded += new EventHandler<RowLoadedEventArgs>(grdDataCompare_RowLoaded);
        }
        #region Events

        /// <summary>
        /// The background binding is attached as each row loads. Header and new-item rows have no
        /// compare data, so they are skipped.
        /// </summary>
        private void grdDataCompare_RowLoaded(object sender, RowLoadedEventArgs e)
        {
            if ((e.Row is GridViewHeaderRow) || (e.Row is GridViewNewRow)) return;

            MultiBinding binding = new MultiBinding();
            // These paths bind to the row's compare item, and their order matches CompareToColor's
            // values[0] and values[1].
            binding.Bindings.Add(new Binding("OriginalValue"));
            binding.Bindings.Add(new Binding("ProposedValue"));
            binding.Converter = new CompareToColor();
            e.Row.SetBinding(Control.BackgroundProperty, binding);
        }
        #endregion

        public void SetData(DataSet data)
        {
            this._data = data;
            foreach (DataTable table in data.Tables)
            {
                // cboTables_SelectionChanged looks tables up by these names, so the order and text
                // must match _data.Tables.
                this.cboTables.Items.Add(table.TableName);
            }
            this.cboTables.SelectedIndex = 0;
        }

        void Data_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataSetHelper.RefreshViewSource(_cvsData);
        }
        private void cboTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dsdDataCompare ds =                               new dsdDataCompare();
            string tableName =                                this.cboTables.SelectedValue.ToString();
            // Each cell becomes one compare row. For example, 2 modified rows with 3 columns give
            // 6 compare rows. Rows in the Deleted or Detached state add nothing.
            foreach (DataRow row in _data.Tables[tableName].Rows)
            {
                foreach (DataColumn c in row.Table.Columns)
                {
                    if (row.RowState == DataRowState.Modified || row.RowState == DataRowState.Unchanged)
                    {
                        // Modified and Unchanged rows have an Original version, so the old and
                        // current values can be read side by side.
                        ds.DataCompare.AddDataCompareRow(c.ColumnName, row[c.ColumnName, DataRowVersion.Original].ToString(), row[c.ColumnName].ToString());
                    }
                    else if (row.RowState == DataRowState.Added)
                    {
                        // Added rows have no Original version. "-----" takes its place, and
                        // CompareToColor paints that green.
                        ds.DataCompare.AddDataCompareRow(c.ColumnName, "-----", row[c.ColumnName].ToString());
                    }
                }
            }
            _data.Tables[tableName].RowChanged += Data_RowChanged; 
           
            DataSetHelper.SetDataSource(_cvsData, ds.DataCompare.AsDataView());
        }
    }
}
