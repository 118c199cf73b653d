/*
 * Dialog around an expression editor control: the caller sets ExpressionText, OK copies the
 * control's text back and closes with DialogResult true, and Cancel closes with false, keeping the
 * earlier value.
 */
using System.Data;
using System.Windows;

using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.BIE
{
  /// <summary>
  /// Interaction logic for ExpressionEditorDialog.xaml
  /// </summary>
  public partial class ExpressionEditorDialog : Window
  {
    string _expressionText = "";

    public ExpressionEditorDialog()
    {
      InitializeComponent();
    }

    public string ExpressionText
    {
      set
      {
        _expressionText = value;
        expressionEdit.ExpressionText = _expressionText;
      }
      get
      {
        return _expressionText;
      }
    }

    /// <summary>
    /// Only an empty table gets a default row for the editor; with rows present, the editor's Item
    /// is left as it was.
    /// </summary>
    public void SetData(DataTable DataTable)
    {
      if (DataTable.Rows.Count == 0)
      {
        DataRow newRow = DataSetHelper.DefaultRow(DataTable);
        expressionEdit.Item = newRow;
      }
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      // Shows the editor's current text without closing or storing it.
      MessageBox.Show(expressionEdit.ExpressionText);
    }

    private void btnCancel_Click_1(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }

    private void btnOK_Click_1(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
      _expressionText = expressionEdit.ExpressionText;
      this.Close();
    }
  }
}
