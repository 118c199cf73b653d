/*
 * Window that shows part of the SystemInfoCache data plus drive space, and lets the user copy or
 * email the full GetExtendedInfo text. The constructor fills tbInfo with bold label runs, each
 * followed by a plain value run ending in a newline. The noServices flag hides both email controls
 * and switches the copy confirmation to the standard WPF message box. It also skips wiring the
 * Closed handler that records the email count.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace BRIVOVEX.Core.Utility.SystemInfo
{
    public partial class SystemInfoDisplay : Window
    {
        private bool _noServices = false;
        /// <summary>
        /// Counts only Email calls whose EmailErrorReport returned without throwing.
        /// </summary>
        private int _emailCtr = 0;

        public SystemInfoDisplay(bool noServices = false)
        {
            this.InitializeComponent();

            this._noServices = noServices;
            if (noServices)
            {
                mnuEmail.Visibility = System.Windows.Visibility.Collapsed;
                btnEmail.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                _emailCtr = 0;
                // Subscribed only when services are enabled, so the trace record is written on
                // every close of such a window, even when the count is 0.
                this.Closed += Window_Closed;
            }

            var brsh = Application.Current.TryFindResource("Skin_BackgroundAccentBrush");
            // TryFindResource returns null when the key is absent, and the window then keeps its
            // default background.
            if (brsh != null) this.Background = (Brush)brsh;
            
            this.tbInfo.Inlines.Clear();

            this.tbInfo.Inlines.Add(new Run { Text = "UserName: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = Environment.UserName + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "Computer Name: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = Environment.MachineName + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "Edition: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = SystemInfoCache.GetEdition() + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "Processor: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = SystemInfoCache.GetProcessorName() + Environment.NewLine });
            // When the processor query failed, this run shows only the indentation.
            this.tbInfo.Inlines.Add(new Run { Text = "    " + SystemInfoCache.GetProcessorInfo() + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "Installed RAM: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = SystemInfoCache.GetRAM() + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "System Type: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = SystemInfoCache.GetSystemType() + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = "Memory Page Size: ", FontWeight = FontWeights.Bold });
            this.tbInfo.Inlines.Add(new Run { Text = Environment.SystemPageSize + " Bytes" + Environment.NewLine });
            this.tbInfo.Inlines.Add(new Run { Text = Environment.NewLine });

            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    this.tbInfo.Inlines.Add(new Run { Text = drive.Name.Replace("\\", "").Replace(":", "") + " Drive: ", FontWeight = FontWeights.Bold });
                    // Truncating integer division, so a drive with 0.9 GB free shows 0.
                    this.tbInfo.Inlines.Add(new Run { Text = (drive.TotalFreeSpace / 1024 / 1024 / 1024) + " GB free of " + (drive.TotalSize / 1024 / 1024 / 1024) + " GB" + Environment.NewLine });
                }
            }
            // Only the frameworks are listed here. The folders, languages and updates appear only
            // in the copied or emailed text.
            this.tbInfo.Inlines.Add(new Run { Text = Environment.NewLine + "Installed .NET Frameworks", FontWeight = FontWeights.Bold });
            foreach (var framework in SystemInfoCache.GetFrameworks())
            {
                this.tbInfo.Inlines.Add(new Run { Text = Environment.NewLine + "   " + framework });
            }
        }

        private void mnuCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        private void mnuEmail_Click(object sender, RoutedEventArgs e)
        {
            Email();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            Email();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Copy()
        {
            // The copied text comes from GetExtendedInfo and is built on the first copy or email,
            // then reused.
            Clipboard.SetText(SystemInfoCache.GetExtendedInfo());
            if(_noServices)
            {
                System.Windows.MessageBox.Show("System information copied to clipboard.", "Copied", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // This path is used when services are enabled, and MsgBox.MsgBox.Show replaces the
                // standard box.
                MsgBox.MsgBox.Show("System information copied to clipboard.", "Copied", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void Email()
        {
            try
            {
                var service = WCF.Create<BRIVOVEX.Core.Session.ISession>();
                // Any exception is swallowed, so a failed send gives the user no message and
                // leaves the count unchanged.
                service.EmailErrorReport(Cache.SessionToken, "System Information - " + Cache.GetActiveUsername(), SystemInfoCache.GetExtendedInfo(), "System Information for " + Cache.GetActiveUsername(), null);
                _emailCtr++;
            }
            catch
            {

            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // {0} is the newline, {1} the active username and {2} the count, so user "jd" with 3
            // sends gives "System Information Emailed by jd", a blank line, then "Click count: 3".
            string msg = string.Format("System Information Emailed by {1}{0}{0}Click count: {2}", Environment.NewLine, Cache.GetActiveUsername(), _emailCtr);
            BRIVOVEX.Core.Trace.Trace.Record("Feature", "BRIVOVEX", "System Information Emailed", msg, ByteConversions.ConvertStringToBytes(_emailCtr.ToString()));
        }
    }
}
