/*
 * Lets the user pick the starting table from a combo box filled with a DataSet's table names. The
 * chosen name is kept in a field that StartingTable reads and writes. On load, the stored name is
 * pushed back into the combo box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// Interaction logic for StartStepUI.xaml
    /// </summary>
    public partial class StartStepUI : UserControl
    {
        string _startingTable;
        /// <summary>
        /// Raised while Loaded sets the selection, so the selection handler returns early and the
        /// stored name is not overwritten.
        /// </summary>
        bool _updatingvalue = false;
        public StartStepUI()
        {
            InitializeComponent();
        }

        public string StartingTable
        {
            get
            {
                return _startingTable;
            }
            set
            {
                _startingTable = value;
            }
        }
        
        private void cboTable_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (_updatingvalue) return;
            _startingTable = cboTable.SelectedValue.ToString();
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            _updatingvalue = true;
            cboTable.SelectedItem = _startingTable;
            _updatingvalue = false;
        }

        public void SetData(DataSet Data)
        {
            // Only an empty list is filled, so repeated calls keep the items and the current
            // choice. The first table becomes the initial selection.
            if (cboTable.Items.Count == 0)
            {
                foreach (DataTable dt in Data.Tables)
                {
                    cboTable.Items.Add(dt.TableName);
                }
                cboTable.SelectedItem = Data.Tables[0].TableName;
            }
        }
    }
}
