/*
 * Holds the login and launch settings read from the command line; LoginHelper fills it at startup,
 * and the login window binds to it and copies the typed password into it.
 */
using System.Windows;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Login
{
    public class CmdLineArgs
    {
        public string Token { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string BaseURI { get; set; }
        public bool Debug { get; set; }
        public string DBName { get; set; }
        public string DeploymentVersion { get; set; }
        public string BuildDefinitionName { get; set; }
        public string RelativeURI { get; set; }
    }
}
