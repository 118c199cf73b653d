using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Icons
{
    /// <summary>
    /// The animated "loading" icon that reports and the import wizard show while they work.
    /// </summary>
    public class GifImage : ContentControl
    {
        public GifImage()
        {
            Content = new ProgressBar { IsIndeterminate = true, MinWidth = 16, MinHeight = 16 };
            Visibility = Visibility.Collapsed;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
