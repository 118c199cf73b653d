/*
 * Declares the host a portal controller draws into. It swaps content for a controller, sets the
 * title and icon, reinitializes controls with an optional title and icon, and exposes
 * CloseMPDashboard.
 */
using System.Windows;

namespace BRIVOVEX.Core.Portal
{
    public interface IPortalViewPort
    {
        void ChangeViewContent(IPortalController portalController, FrameworkElement content);
        void SetTitle(string Title);
        void SetIcon(string IconPath);
        void ReInitControls(IPortalController sender, string title = "", string icon = "");
        bool CloseMPDashboard();
    }
}
