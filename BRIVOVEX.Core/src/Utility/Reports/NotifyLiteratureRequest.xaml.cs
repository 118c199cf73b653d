/*
 * Collects a postal literature request and registers it with the notification service. The
 * ShowDialog overload here must be used to open the window. It prefills the address fields from
 * the caller's option dictionary and loads the literature drop-down from a comma-separated profile
 * property. It shows the window modally only if that property is not blank. On OK, the three
 * postal-address boxes are merged into one multi-line string and sent with the other fields and
 * the chosen literature type. The window closes only when the service reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Notification;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Utility.Reports
{
    /// <summary>
    /// Interaction logic for NotifyLiteratureRequest.xaml
    /// </summary>
    public partial class NotifyLiteratureRequest : Window
    {
        Dictionary<string, string> _options = new Dictionary<string, string>();
        string[] literatureList;

        public NotifyLiteratureRequest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// notifyOptions must not be null, since each prefill step calls ContainsKey on it; a
        /// missing key leaves that text box unchanged.
        /// </summary>
        public bool? ShowDialog(Dictionary<string, string> notifyOptions)
        {
            _options = notifyOptions;

            //  Now fill everything in from the existing settings
            //  and the literature types from the profile

            if (_options.ContainsKey("literatureto"))
                txtSendTo.Text = _options["literatureto"];
            if (_options.ContainsKey("literatureattn"))
                txtAttn.Text = _options["literatureattn"];
            if (_options.ContainsKey("literaturepostaladdress1"))
                txtPostalAddress1.Text = _options["literaturepostaladdress1"];
            if (_options.ContainsKey("literaturepostaladdress2"))
                txtPostalAddress2.Text = _options["literaturepostaladdress2"];
            if (_options.ContainsKey("literaturepostaladdress3"))
                txtPostalAddress3.Text = _options["literaturepostaladdress3"];
            if (_options.ContainsKey("literaturecity"))
                txtCity.Text = _options["literaturecity"];
            if (_options.ContainsKey("literaturestateprovince"))
                txtStateProvince.Text = _options["literaturestateprovince"];
            if (_options.ContainsKey("literaturepostalcode"))
                txtPostalCode.Text = _options["literaturepostalcode"];

            string p = GetValueFromProfile("Notify_LiteratureTypes");
            if (p.Trim() != "")
            {
                // Entries are split on commas without trimming, so "Brochure, Catalog" yields
                // "Brochure" and " Catalog" with its leading space, and each becomes a drop-down
                // item.
                literatureList = p.Split(',');
                cmbRequestedLiterature.Items.Clear();
                foreach (string l in literatureList)
                {
                    cmbRequestedLiterature.Items.Add(l);
                }
            }
            else
            {
                MsgBox.MsgBox.Show(this, "Unable to locate any literature types to send.");
                // Returns false without showing the window.
                return false;
            }

            return base.ShowDialog();
        }

        /// <summary>
        /// Reads the property from the cached profile and turns null into an empty string, so
        /// callers can call Trim on the result without a null check.
        /// </summary>
        protected string GetValueFromProfile(string ProfilePropertyName)
        {
            string val = "";
            // Return from cached profile
            val = BRIVOVEX.Core.Prop.PropCache.GetProfileProperty(ProfilePropertyName);
            if (String.IsNullOrEmpty(val))
                return "";
            else
                return val;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                INotificationDelivery nd = WCF.Create<INotificationDelivery>();
                NotificationResult nr = null;

                // Blank address lines are skipped and the rest are joined with CRLF, so lines "A",
                // "" and "B" give "A\r\nB", and a blank first line adds no leading break.
                string strAddress = txtPostalAddress1.Text.Trim();

                // Concatenate two additional rows that if not missing
                if (txtPostalAddress2.Text.Trim() != "")
                {
                    if (strAddress != "")
                        strAddress += "\r\n";  // Add a line break
                    strAddress += txtPostalAddress2.Text.Trim();
                }
                if (txtPostalAddress3.Text.Trim() != "")
                {
                    if (strAddress != "")
                        strAddress += "\r\n";  // Add a line break
                    strAddress += txtPostalAddress3.Text.Trim();
                }

                // The requested literature is the combo box's Text, which is empty if nothing was
                // chosen; a ResultCode of 0 means success, and any other value keeps the window
                // open for another try.
                nr = nd.RegisterLiteratureRequest(Cache.SessionToken, txtSendTo.Text, txtAttn.Text, strAddress, txtCity.Text, txtStateProvince.Text, txtPostalCode.Text, cmbRequestedLiterature.Text);
                if (nr.ResultCode != 0)
                {
                    MsgBox.MsgBox.Show(this, "Failed to send literature request: " + nr.ResultDesc);
                }
                else
                {
                    MsgBox.MsgBox.Show(this, "Literature request sent");
                    Close();
                }
            }
            catch (Exception ex)
            {
                MsgBox.MsgBox.Show(this, "Error sending literature request: " + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
