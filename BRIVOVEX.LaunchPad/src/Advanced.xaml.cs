/*
 * Reads the settings file into a dsdSettings when the window opens and fills the controls from it.
 * Save writes each control back as a name and value row and rewrites the whole file. DialogResult
 * is set to true only after the write succeeds, so a failed write shows a message and leaves the
 * window open.
 */
using System;
using System.Text;
using System.Windows;

namespace BRIVOVEX.LaunchPad
{
    /// <summary>
    /// Edits the proxy and rendering settings kept in LaunchPadSettings.xml. The proxy password is
    /// stored as Base64 of its UTF-16 text, which is how the LaunchPad passes it on.
    /// </summary>
    public partial class Advanced : Window
    {
        /// <summary>
        /// TrimEnd stops a doubled backslash when the base directory already ends with one.
        /// </summary>
        private readonly string _settingsFile = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + @"\LaunchPadSettings.xml";
        private readonly dsdSettings _settingsData = new dsdSettings();

        public Advanced()
        {
            InitializeComponent();
            Icon = LaunchpadHelper.WindowIcon;

            // A missing or unreadable file is ignored, leaving the table empty, so every lookup
            // gives "" and the defaults below apply.
            try
            {
                _settingsData.ReadXml(_settingsFile);
            }
            catch { }

            txtProxyServer.Text = GetSetting("ProxyServer");
            txtProxyUsername.Text = GetSetting("ProxyUsername");
            string password = GetSetting("ProxyPassword");
            // An empty stored value stays empty rather than being decoded.
            txtProxyPassword.Password = password == "" ? "" : Encoding.Unicode.GetString(Convert.FromBase64String(password));
            int auth;
            // A value that does not parse as a number, including a missing one, selects index 1.
            cboProxyAuth.SelectedIndex = int.TryParse(GetSetting("ProxyAuth"), out auth) ? auth : 1;
            // Flags are stored as "1" or "0"; any other value, or a missing row, reads as
            // unchecked.
            chkForceSoftwareRendering.IsChecked = GetSetting("ForceSoftwareRendering") == "1";
            chkLaunchpadDebug.IsChecked = GetSetting("LaunchpadDebug") == "1";
        }

        private string GetSetting(string settingName)
        {
            var row = _settingsData.Setting.FindByName(settingName);
            // Both a missing row and a null Value give "".
            return row == null ? "" : row.Value ?? "";
        }

        private void SetSetting(string settingName, string settingValue)
        {
            // Adds the row the first time a name is saved and overwrites it afterwards, so each
            // name keeps one row.
            var row = _settingsData.Setting.FindByName(settingName);
            if (row == null)
                _settingsData.Setting.AddSettingRow(settingName, settingValue);
            else
                row.Value = settingValue;
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            // Only the server name is trimmed; the other text values are saved as typed.
            SetSetting("ProxyServer", txtProxyServer.Text.Trim());
            SetSetting("ProxyUsername", txtProxyUsername.Text);
            SetSetting("ProxyPassword", txtProxyPassword.Password == "" ? "" : Convert.ToBase64String(Encoding.Unicode.GetBytes(txtProxyPassword.Password)));
            SetSetting("ProxyAuth", cboProxyAuth.SelectedIndex.ToString());
            SetSetting("ForceSoftwareRendering", chkForceSoftwareRendering.IsChecked == true ? "1" : "0");
            SetSetting("LaunchpadDebug", chkLaunchpadDebug.IsChecked == true ? "1" : "0");
            try
            {
                _settingsData.WriteXml(_settingsFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing settings: " + ex.Message);
                return;
            }
            DialogResult = true;
        }
    }
}
