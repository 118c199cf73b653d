/*
 * Lets a user email a message, optionally with a report attached as a PDF, through a notification
 * service obtained from WCF.Create. Callers may set Report, SmtpServer and EmailFrom before the
 * window loads, and the Loaded handler fills any left empty from app settings or a fixed default
 * sender. Clicking OK checks the recipient address and sends with or without an attachment,
 * depending on whether Report is set. The window closes only when the service reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Net.Mail;
using System.IO;
using BRIVOVEX.Core.Notification;
using System.Timers;
using DevExpress.XtraReports.UI;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Utility.Reports
{
    /// <summary>
    /// Interaction logic for NotifyEmail.xaml
    /// </summary>
    public partial class NotifyEmail : Window
    {
        /// <summary>
        /// When null, the email goes out with no attachment; otherwise the report is exported to
        /// PDF at send time, so it must be ready to export by then.
        /// </summary>
        public XtraReport Report { get; set; }
        public string SmtpServer { get; set; }
        public string EmailFrom { get; set; }

        public NotifyEmail()
        {
            InitializeComponent();

            // Must Set Event handler in code to get around Loaded Race situation
            Loaded += new RoutedEventHandler(NotifyEmail_Loaded);
        }

        /// <summary>
        /// Runs on the first load, after any caller-set values are in place, so only values still
        /// null or empty are replaced; SmtpServer may stay null if the SMTPServer app setting is
        /// absent.
        /// </summary>
        void NotifyEmail_Loaded(object sender, RoutedEventArgs e)
        {
            // Get Smtp Server if not stipulated
            if (String.IsNullOrEmpty(SmtpServer))
                SmtpServer = System.Configuration.ConfigurationManager.AppSettings.Get("SMTPServer");
            if (String.IsNullOrEmpty(EmailFrom))
                EmailFrom = "nobody@sender.example";

            // Do not need to make this happen twice
            Loaded -= new RoutedEventHandler(NotifyEmail_Loaded);
            
        }

        /// <summary>
        /// Puts keyboard focus in the recipient box once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Do not need to make this happen twice
            Loaded -= new RoutedEventHandler(Window_Loaded);

            //  Put cursor on send to by default
            Keyboard.Focus(txtEmailTo);
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                INotificationDelivery nd;
                byte[] reportPdf;
                NotificationResult nr;

                //  Try to validate the email address
                MailAddress a;
                try
                {
                    // The MailAddress constructor throws FormatException for a malformed address,
                    // handled just below; an empty box raises ArgumentException instead, which
                    // reaches the outer catch as a send error.
                    a = new MailAddress(txtEmailTo.Text);
                }
                catch (FormatException fe) 
                {
                    MsgBox.MsgBox.Show(fe.Message, "Email Address Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    Keyboard.Focus(txtEmailTo);
                    // Returning here still runs the outer finally, so the wait cursor is cleared.
                    return;
                }

                nd = WCF.Create<INotificationDelivery>();
                reportPdf = null;
                nr = null;

                //  Determine if need to send attachment
                if (Report == null)
                {
                   nr = nd.SendEmailNoAttachments(Cache.SessionToken, SmtpServer, txtEmailTo.Text, EmailFrom, txtSubject.Text, txtBody.Text, "", "", false);
                }
                else
                {
                    MemoryStream ms = new MemoryStream();
                    // The whole PDF is built in memory and copied into a byte array, and in the
                    // message it is named report.pdf.
                    Report.ExportToPdf(ms);

                    reportPdf = ms.ToArray();

                    NotificationAttachment na = new NotificationAttachment(reportPdf, "report.pdf", "application/pdf");
                    nr = nd.SendEmailWithAttachments(Cache.SessionToken, SmtpServer, txtEmailTo.Text, EmailFrom, txtSubject.Text, txtBody.Text, "", "", new List<NotificationAttachment> { na }, true);
                }
                // A ResultCode of 0 means success; on failure the window stays open with its
                // fields intact so the user can retry.
                if (nr.ResultCode != 0)
                {
                    MsgBox.MsgBox.Show("Failed to send email: " + nr.ResultDesc);
                }
                else
                {
                    MsgBox.MsgBox.Show("Email Sent");
                    Close();
                }
            }
            catch (Exception ex)
            {
                MsgBox.MsgBox.Show("Error sending email: " + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

    }
}
