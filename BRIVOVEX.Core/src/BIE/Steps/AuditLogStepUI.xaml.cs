/*
 * User control exposing a text box and a checkbox as LogText and ExecuteTrue, read and written by
 * AuditLogStepShape.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.BIE.Steps
{
  /// <summary>
  /// Interaction logic for AuditLogStepUI.xaml
  /// </summary>
  public partial class AuditLogStepUI : UserControl
  {
    public AuditLogStepUI()
    {
      InitializeComponent();
    }

    public string LogText
    {
      get
      {
        return txtLogText.Text;
      }
      set
      {
        txtLogText.Text = value;
      }
    }

    public bool ExecuteTrue
    {
      get
      {
        // Reading requires the checkbox to hold true or false, not null.
        return chkExecuteTrue.IsChecked.Value;
      }
      set
      {
        chkExecuteTrue.IsChecked = value;
      }
    }
  }
}
