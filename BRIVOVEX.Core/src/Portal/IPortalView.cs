/*
 * Declares a portal view that is initialized with its IPortalController, is activated and
 * deactivated, and reports and executes named commands with arguments.
 */
using System.Windows.Controls;


namespace BRIVOVEX.Core.Portal
{
  public interface IPortalView
  {
    void ExecutePortalCommand(string command, params object[] args);
    bool SupportsPortalCommand(string command);
    void PortalViewActivate();
    void PortalViewDeactivate();
    void PortalViewInitialize(IPortalController portalController);
  }
}
