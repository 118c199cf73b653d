/*
 * Exposes the four validation settings as strings read from and written to its controls directly:
 * name, description and column name come from text boxes, and the type comes from a combo box. No
 * separate copy is kept, so the values are whatever the controls hold when ValidationStepShape
 * saves.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// Interaction logic for ValidationStepUI.xaml
    /// </summary>
    public partial class ValidationStepUI : UserControl
    {
        public ValidationStepUI()
        {
            InitializeComponent();
        }

        public string ValidationName
        {
            get
            {
                return txtName.Text;
            }
            set
            {
                txtName.Text = value;
            }
        }

        public string ValidationDescription
        {
            get
            {
                return txtDescription.Text;
            }
            set
            {
                txtDescription.Text = value;
            }
        }

        public string ValidationType
        {
            get
            {
                // An unselected combo box yields an empty string, which ValidationStep's type
                // switch treats as Information; "E" maps to Error and "W" to Warning.
                if (cboType.SelectedValue == null) return "";
                return cboType.Text;
            }
            set
            {
                cboType.SelectedValue = value;
            }
        }

        public string ValidationColumnName
        {
            get
            {
                return txtColumnName.Text;
            }
            set
            {
                txtColumnName.Text = value;
            }
        }
    }
}
