using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace BRIVOVEX.Core.Validations.Admin
{
  public partial class ValidationLink : UserControl, IHomeScreenLink
  {
    private PortalController _controller = null;
    private ValidationDashboard _validationDashboard = null;


    private string _masterTableHeaderName = "Validation";
    public string MenuLabel
    {
      get { return _masterTableHeaderName; }
      set { _masterTableHeaderName = value; }
    }

    private int _displayOrder = 80;
    public int DisplayOrder
    {
      get { return _displayOrder; }
      set { _displayOrder = value; }
    }

    private string _groupName = "System Management";
    public string GroupName
    {
      get { return _groupName; }
      set { _groupName = value; }
    }

    private int _groupDisplayOrder = 10;
    public int GroupDisplayOrder
    {
      get { return _groupDisplayOrder; }
      set { _groupDisplayOrder = value; }
    }

    /// <summary>
    /// Visibility is decided once, at construction, from the SRAdmin role.
    /// </summary>
    private bool _isDisplayed = Roles.HasAccess("SRAdmin");
    public bool IsDisplayed
    {
      get { return _isDisplayed; }
      set { _isDisplayed = value; }
    }

    public ValidationLink(PortalController Controller)
    {
      InitializeComponent();
      _controller = Controller;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // The finally block always clears the wait cursor, even if AddMenuItems or SetCurrentView
      // throws.
      try
      {
        // Cursor...display an hourglass
        Mouse.OverrideCursor = Cursors.Wait;

        // Keep one object of the dashboard since it's a singleton
        if (_validationDashboard == null)
        {
          // The dashboard is created on the first click and reused after that, so its grid and
          // selection survive between clicks.
          _validationDashboard = new ValidationDashboard();
        }

        // Call the AddMenuItems() method of the PortalController so this control
        // can add menu header items to the Application.Instance ribbon bar.  At
        // runtime, the headers will appear on the menu.
        _controller.AddMenuItems(_validationDashboard);

        // Control dashboard's view switches to the one passed to it
        _controller.SetCurrentView(_validationDashboard, true, HeaderTitle.Content.ToString(), "");
      }
      finally
      {
        // Cursor...refresh to the default cursor
        Mouse.OverrideCursor = null;
      }
    }
  }
}
