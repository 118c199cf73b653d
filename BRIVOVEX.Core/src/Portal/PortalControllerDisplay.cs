using System.Windows.Media.Animation;

namespace BRIVOVEX.Core.Portal
{
    /// <summary>
    /// A portal's entry in the navigation pane, with the storyboards that show and hide it.
    /// </summary>
    public class PortalControllerDisplay
    {
        public IPortalController PortalController { get; set; }
        public Storyboard ShowStory { get; set; }
        public Storyboard HideStory { get; set; }
        public bool ShowStoryActive { get; set; }
        public bool HideStoryActive { get; set; }
    }
}
