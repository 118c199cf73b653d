/*
 * Gives static, lazily built access to the branding assembly and the images embedded in it. The
 * file name comes from the BrandingFileName app setting and defaults to Brand.dll.
 * BrandingAssembly loads that file from the folder of the executing assembly. WindowIcon,
 * LoginImage and DownloadImage each read a fixed manifest resource from that assembly on first
 * access and return the cached result afterwards.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Configuration;

namespace BRIVOVEX.LaunchPad
{
    public static class LaunchpadHelper
    {
        /// <summary>
        /// Null means the setting has not been read yet; after the first read the field is never
        /// null again.
        /// </summary>
        private static string _BrandingFileName = null;
        public static string BrandingFileName
        {
            get
            {
                if (_BrandingFileName == null)
                {
                    _BrandingFileName = ConfigurationManager.AppSettings["BrandingFileName"];
                    // A missing or empty setting falls back to Brand.dll.
                    if (string.IsNullOrEmpty(_BrandingFileName)) _BrandingFileName = "Brand.dll";
                }
                
                return _BrandingFileName;
            }
        }

        private static Assembly _brandingAssembly = null;
        public static Assembly BrandingAssembly
        {
            get
            {
                // Only an access that finds the cache empty loads the assembly; later accesses
                // return the stored instance.
                if (_brandingAssembly == null)
                {
                    string launchpadPath, brandingPath;

                    try
                    {
                        launchpadPath = Assembly.GetExecutingAssembly().Location;
                        // For a launcher in folder D and the default name, this gives D\Brand.dll.
                        brandingPath = Path.GetDirectoryName(launchpadPath) + Path.DirectorySeparatorChar + BrandingFileName;
                        _brandingAssembly = Assembly.LoadFrom(brandingPath);
                    }
                    catch
                    {
                        // If the configured file fails to load, the name is reset to Brand.dll and
                        // the load is retried. An exception from this second load reaches the
                        // caller and leaves the cache null, so the next access tries again.
                        _BrandingFileName = "Brand.dll";
                        launchpadPath = Assembly.GetExecutingAssembly().Location;
                        brandingPath = Path.GetDirectoryName(launchpadPath) + Path.DirectorySeparatorChar + BrandingFileName;
                        _brandingAssembly = Assembly.LoadFrom(brandingPath);
                    }
                }

                return _brandingAssembly;
            }
        }

        private static BitmapImage _icon = null;
        public static BitmapImage WindowIcon
        {
            get
            {
                if (_icon == null)
                {
                    // The resource name is fixed, so the branding assembly must embed
                    // Brand.Resources.Icon.ico; GetManifestResourceStream returns null when the
                    // name is absent.
                    Stream imageStreamSource = BrandingAssembly.GetManifestResourceStream("Brand.Resources.Icon.ico");
                    _icon = new BitmapImage();
                    // StreamSource must be set between BeginInit and EndInit for the bitmap to
                    // read it.
                    _icon.BeginInit();
                    _icon.StreamSource = imageStreamSource;
                    _icon.EndInit();
                }

                return _icon;
            }
        }

        private static System.Windows.Controls.Image _login = null;
        /// <summary>
        /// Returns one shared Image element. As a WPF element it can sit in only one parent at a
        /// time.
        /// </summary>
        public static System.Windows.Controls.Image LoginImage
        {
            get
            {
                if (_login == null)
                {
                    Stream imageStreamSource = BrandingAssembly.GetManifestResourceStream("Brand.Resources.login.jpg");
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = imageStreamSource;
                    bmp.EndInit();

                    _login = new System.Windows.Controls.Image();
                    _login.Source = bmp;
                    // Size comes from pixel counts, so a 300x200-pixel picture is shown 300 units
                    // wide and 200 tall whatever its DPI.
                    _login.Height = bmp.PixelHeight;
                    _login.Width = bmp.PixelWidth;
                }
                return _login;
            }
        }

        private static System.Windows.Controls.Image _download = null;
        /// <summary>
        /// Built the same way as LoginImage from the download.jpg resource, and likewise a single
        /// shared element.
        /// </summary>
        public static System.Windows.Controls.Image DownloadImage
        {
            get
            {
                if (_download == null)
                {
                    Stream imageStreamSource = BrandingAssembly.GetManifestResourceStream("Brand.Resources.download.jpg");
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = imageStreamSource;
                    bmp.EndInit();

                    _download = new System.Windows.Controls.Image();
                    _download.Source = bmp;
                    _download.Height = bmp.PixelHeight;
                    _download.Width = bmp.PixelWidth;
                }
                return _download;
            }
        }

        private static string _baseFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "\\";
    }
}
