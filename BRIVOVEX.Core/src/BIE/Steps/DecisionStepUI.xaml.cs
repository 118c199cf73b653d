using System.Data;
using System.IO;
using System.Windows.Controls;
using System.Xml.Serialization;
using DevExpress.Data.Filtering;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// Interaction logic for DecisionStepUI.xaml: the table a DecisionStep checks and the filter
    /// every row of that table has to pass.
    /// </summary>
    public partial class DecisionStepUI : UserControl
    {
        DataSet _data;
        string _selectedTable = "";

        public DecisionStepUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Kept apart from the combo box so it can be set before the table list is filled.
        /// </summary>
        public string SelectedTable
        {
            get { return _selectedTable; }
            set { _selectedTable = value; }
        }

        /// <summary>
        /// The filter as XML of a CriteriaOperator, the form DecisionStep deserializes; "" when no
        /// filter is set, which DecisionStep takes as an empty expression.
        /// </summary>
        public string ExpressionText
        {
            get
            {
                if (filterControl.ActualFilterCriteria == null) return "";
                XmlSerializer serializer = new XmlSerializer(typeof(CriteriaOperator));
                // Written as UTF-8, as DecisionStep reads it back.
                MemoryStream ms = new MemoryStream();
                serializer.Serialize(ms, filterControl.ActualFilterCriteria);
                ms.Position = 0;
                return new StreamReader(ms).ReadToEnd();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    filterControl.FilterCriteria = null;
                    return;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(CriteriaOperator));
                filterControl.FilterCriteria = (CriteriaOperator)serializer.Deserialize(new StringReader(value));
            }
        }

        /// <summary>
        /// Fills the table list once and selects the stored table, or the first one when none is
        /// stored.
        /// </summary>
        public void SetData(DataSet Data)
        {
            if (cboTable.Items.Count > 0) return;
            _data = Data;
            string stored = _selectedTable;
            foreach (DataTable dt in Data.Tables)
                cboTable.Items.Add(dt.TableName);
            cboTable.SelectedItem = Data.Tables.Contains(stored) ? stored : Data.Tables[0].TableName;
        }

        private void cboTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboTable.SelectedItem == null) return;
            _selectedTable = cboTable.SelectedItem.ToString();
            filterControl.SourceControl = _data.Tables[_selectedTable];
        }
    }
}
