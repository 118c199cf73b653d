/*
 * A debug login window that points the app at a chosen deployment and opens a database session for
 * the typed username. The constructor prefills the username from lastlogin.txt. A deployment
 * button copies the connection string named by its Tag into the exe config's DG35ConnectString and
 * refreshes that section, so the later Login_Internal call reads the new value. On success the
 * username is saved, the token is cached and the dialog closes with true.
 */
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Debug
{
    public partial class LoginLocation : Window
    {
        private string _loginLocationName;

        public LoginLocation()
        {
            InitializeComponent();
            if (File.Exists("lastlogin.txt"))
            {
                var lines = File.ReadLines("lastlogin.txt");
                // Only the first line is used; an empty file leaves the box null.
                txtLogin.Text = lines.FirstOrDefault();
            }
        }

        public string LoginLocationName
        {
            get { return _loginLocationName; }
            set { _loginLocationName = value; }
        }

        #region Events
        private void cmdChooseDeployment_Click(object sender, RoutedEventArgs e)
        {
            var thebutton = (Button)sender;
            // The button's caption becomes the location name exposed by LoginLocationName.
            _loginLocationName = thebutton.Content.ToString();
            string tag = System.Convert.ToString(thebutton.Tag);
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings["DG35ConnectString"].Value = ConfigurationManager.AppSettings[tag];
            config.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, ConfigurationManager.AppSettings would keep serving the
            // cached, older connection string to Login_Internal.
            ConfigurationManager.RefreshSection("appSettings");

            //service domain
            WCFHost.UpdateServiceDomainAppConfig();

            var sessiontoken = Login_Internal(txtLogin.Text);
            // An empty string is the failure signal, covering a null or DBNull scalar from the
            // procedure.
            if (sessiontoken == "")
            {
                MsgBox.Show(this,"Invalid login");
            }
            else
            {
                if (File.Exists("lastlogin.txt"))
                {
                    try
                    {
                        File.Delete("lastlogin.txt");
                    }
                    catch (System.Exception ex)
                    {
                        MsgBox.Show(this,"Error deleting file: " + ex.Message);
                        // Returning here drops the new session: no token is cached and the dialog
                        // stays open.
                        return;
                    }
                }

                File.WriteAllLines("lastlogin.txt", new[] { txtLogin.Text });
                Cache.SessionToken = sessiontoken;
                this.DialogResult = true;
                this.Close();   
            }
        }
        #endregion

        public string Login_Internal(string Username)
        {
            var token = Guid.NewGuid().ToString();
            var tokenDB = "";
            var hostIp = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            var ipString = "0.0.0.0";
            if (hostIp != null) ipString = hostIp.ToString();

            using (var con = new SqlConnection(ConfigurationManager.AppSettings["DG35ConnectString"]))
            {
                con.Open();
                using (var cmd = new SqlCommand("CreateSession_Internal", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@Token", SqlDbType.VarChar, 50).Value = token;
                    cmd.Parameters.Add("@Username", SqlDbType.VarChar, 150).Value = Username;
                    cmd.Parameters.Add("@IPAddress", SqlDbType.VarChar, 40).Value = ipString;
                   
                    // The result is the first column of the first row the procedure returns, not
                    // the GUID generated above.
                    tokenDB = System.Convert.ToString(cmd.ExecuteScalar());
                }
                con.Close();
            }

            return tokenDB;
        }
    }
}
