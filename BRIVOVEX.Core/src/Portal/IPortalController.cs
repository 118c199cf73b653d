/*
 * Declares a portal controller that supplies header, tab and main content, a display order and a
 * display check. It receives its IPortalViewPort and module key, and enables or disables commands
 * by name.
 */
using System.Windows;

namespace BRIVOVEX.Core.Portal
{
    public interface IPortalController
    {
        FrameworkElement GetHeaderContent();
        FrameworkElement GetTabContent();
        FrameworkElement GetContent();
        int DisplayOrder { get; }
        void SetPortalViewPort(IPortalViewPort portalViewPort);
        bool CanBeDisplayed();
        void SetModuleKey(string moduleKey);
        void EnableCommand(string command);
        void DisableCommand(string command);
    }
}
