using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Loads the images the program ships as resources.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The image at a resource path such as "/BRIVOVEX.Core;component/Icons/Large/Setting.png",
        /// given with or without the pack prefix.
        /// </summary>
        public static ImageSource LoadImageSource(string path)
        {
            return new BitmapImage(new Uri("pack://application:,,," + path.Replace("pack://application:,,,", ""), UriKind.Absolute));
        }
    }
}
