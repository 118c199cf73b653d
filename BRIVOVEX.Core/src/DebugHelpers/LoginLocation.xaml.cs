/*
 * Debug login dialog. A deployment button's Tag names an appSettings entry, and that entry's value
 * is copied into DG35ConnectString and saved to the exe config. A stored procedure then creates a
 * session for the typed username. A non-empty result becomes Cache.SessionToken and closes the
 * dialog with DialogResult true, and the username is kept in lastlogin.txt to prefill the next
 * launch. The config must be saved and refreshed before Login_Internal runs, because
 * Login_Internal reads its connection string from AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SqlClient;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using BRIVOVEX.Core.Plugin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System.Configuration;

namespace BRIVOVEX.Core.DebugHelpers
{
    /// <summary>
    /// Debug login window that switches the connection string and creates a session for the entered user.
    /// </summary>
    public partial class LoginLocation : Window
    {
        private string _loginLocationName;

        public LoginLocation()
        {
            InitializeComponent();
            // lastlogin.txt is a relative path, so it resolves against the process's current
            // working directory, and only its first line is used.
            if (File.Exists("lastlogin.txt"))
            {
                IEnumerable<string> lines = File.ReadLines("lastlogin.txt");
                txtLogin.Text = lines.FirstOrDefault();
            }
        }

        public string LoginLocationName
        {
            get
            {
                return _loginLocationName;
            }
            set
            {
                _loginLocationName = value;
            }
        }

        private void cmdHavana_Click(object sender, RoutedEventArgs e)
        {

        }

        private void cmdChooseDeployment_Click(object sender, RoutedEventArgs e)
        {
            Button btnLoginLocation = (Button)sender;
            // The button caption is kept as the chosen location name, which LoginLocationName
            // exposes.
            _loginLocationName = btnLoginLocation.Content.ToString();

            //get the connectionstring for user stored in config file

            string sQuery = System.Convert.ToString(btnLoginLocation.Tag);

            System.Configuration.Configuration configFile =
            System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // The button's Tag is an appSettings key, and the value stored under it becomes the
            // new connection string.
            configFile.AppSettings.Settings["DG35ConnectString"].Value =
            System.Configuration.ConfigurationManager.AppSettings[sQuery];
            configFile.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Without this refresh, ConfigurationManager would keep serving cached appSettings,
            // and Login_Internal would connect with the previous string.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");

            WCFHost.UpdateServiceDomainAppConfig();

            string sLoginToken = Login_Internal(txtLogin.Text);

            // An empty token means the procedure returned nothing usable, and that is treated as a
            // failed login.
            if (sLoginToken == "")
            {
                MsgBox.Show(this, "Invalid login");
            }
            else
            {
                //to store the last visited
                if (File.Exists("lastlogin.txt"))
                {
                    try
                    {
                        File.Delete("lastlogin.txt");
                    }
                    catch (Exception ex)
                    {
                        // On a delete failure the method returns here, so the session token stays
                        // unset and the dialog stays open.
                        MsgBox.Show(this, "Error deleting file: " + ex.Message);
                        return;
                    }
                }

                File.WriteAllLines("lastlogin.txt", new String[] { txtLogin.Text });

                Cache.SessionToken = sLoginToken;
                this.DialogResult = true;
                this.Close();
            }
        }

        public string Login_Internal(string Username)
            {
                // A fresh GUID is offered as the candidate token, but the token actually used is
                // whatever the procedure returns.
                string sToken = Guid.NewGuid().ToString();
                string sLoginToken = "";

                IPAddress clientAddress;
                clientAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                string sClientIP = "0.0.0.0";
                if (clientAddress != null)
                    sClientIP = clientAddress.ToString();

                using (SqlConnection dbcon = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DG35ConnectString"]))
                {
                    dbcon.Open();
                    using (SqlCommand dbcmd = new SqlCommand("CreateSession_Internal", dbcon))
                    {
                        dbcmd.CommandType = CommandType.StoredProcedure;
                        dbcmd.Parameters.Add("@Token", SqlDbType.VarChar, 50).Value = sToken;
                        dbcmd.Parameters.Add("@Username", SqlDbType.VarChar, 150).Value = Username;
                        dbcmd.Parameters.Add("@IPAddress", SqlDbType.VarChar, 40).Value = sClientIP;
                        // ExecuteScalar reads the first column of the first row, and
                        // Convert.ToString turns null or DBNull into an empty string.
                        sLoginToken = Convert.ToString(dbcmd.ExecuteScalar());
                    }
                    dbcon.Close();
                }

                return sLoginToken;
            }

    }
}
