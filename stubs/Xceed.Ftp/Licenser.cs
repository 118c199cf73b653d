// Stand-in for Xceed FTP for .NET (Xceed.Ftp.Licenser), written from this program's calls:
// FTPNotificationTarget.TransferFile sets Licenser.LicenseKey before it creates an FtpClient.
// The licence check stays in force: this stand-in has no valid key, so every key is refused and
// each FtpClient call that talks to a server throws System.ComponentModel.LicenseException.
using System.ComponentModel;

namespace Xceed.Ftp
{
    public static class Licenser
    {
        private static string _licenseKey;

        /// <summary>The key the program supplies. Any value is stored; none is accepted.</summary>
        public static string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        /// <summary>Throws unless the key is valid, which no key is in this stand-in.</summary>
        internal static void Check(object instance)
        {
            string what = string.IsNullOrEmpty(_licenseKey)
                ? "No Xceed FTP licence key was set"
                : "The Xceed FTP licence key \"" + _licenseKey + "\" is not valid";
            throw new LicenseException(typeof(FtpClient), instance,
                what + ": this build's stand-in for Xceed FTP for .NET accepts no licence key, so the FTP component is not licensed and will not connect.");
        }
    }
}
