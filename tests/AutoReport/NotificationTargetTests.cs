/*
 * Drives the e-mail and FTP notification targets from metadata rows built out of name/value pairs.
 * It checks that validation names the missing element and the message ID, and that the mail
 * message is assembled from case-insensitive keys. It also checks that FTP validation asks for a
 * port and a file-naming rule before sending is reached, and that sending then fails on the
 * licence check.
 */
using System;
using System.Linq;
using System.Text;
using BRIVOVEX.Core.Notification;
using Xunit;

namespace BRIVOVEX.Tests.AutoReport
{
    /// <summary>
    /// Delivery of a stored notification: the e-mail target's checks and message, the FTP target's
    /// checks and its refusal while the FTP component has no licence. tests/App.config turns the
    /// e-mail test mode off.
    /// </summary>
    public class NotificationTargetTests
    {
        /// <summary>
        /// Takes alternating names and values, so an odd-length argument throws on the last name;
        /// the third column, PropertyData, starts null.
        /// </summary>
        private static dsdNotification Metadata(params string[] namesAndValues)
        {
            var ds = new dsdNotification();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                ds.NFY_NotificationMetadata.Rows.Add(namesAndValues[i], namesAndValues[i + 1], null);
            return ds;
        }

        [Fact]
        public void EmailTargetNamesTheMissingSettingAndBuildsTheMessage()
        {
            // A server and a recipient alone are not enough: the missing "from" element is
            // reported together with the message ID passed to the constructor.
            var ex = Assert.Throws<ApplicationException>(() => new EmailNotificationTarget(Metadata("SmtpServer", "mail", "to", "a@x.example"), 42).ValidateNotificationData());
            Assert.Contains("Metadata element from", ex.Message);
            Assert.Contains("message ID 42", ex.Message);
            Assert.Throws<ApplicationException>(() => new EmailNotificationTarget(Metadata(), 42).ValidateNotificationData());

            // The keys are given in mixed case and the recipient is padded with spaces; the
            // assertions below show that lookup ignores case and that the address is trimmed.
            var ds = Metadata("smtpserver", "mail", "TO", " a@x.example ", "from", "b@x.example", "subject", "Run",
                "body", "<p>Done<br>Ok</p>", "ishtml", "True", "cc", "c@x.example,d@x.example", "encoding", "utf8",
                "attachment_count", "1", "attachment0", "text/csv", "attachment0filename", "out.csv");
            // The attachment's bytes go in PropertyData, the column that Metadata leaves null.
            ds.NFY_NotificationMetadata.First(x => x.PropertyName == "attachment0").PropertyData = Encoding.ASCII.GetBytes("a,b");
            var target = new EmailNotificationTarget(ds, 42);
            target.ValidateNotificationData();
            // CreateMailMessage is called only after ValidateNotificationData has passed on the
            // same target.
            var mail = target.CreateMailMessage();

            Assert.Equal("a@x.example", mail.To.Single().Address);
            // The HTML body yields two alternate views; StripHtml, checked last, turns the closing
            // paragraph tag and the line break into newlines, so "<p>Done<br>Ok</p>" becomes
            // "Done\nOk\n".
            Assert.Equal(2, mail.AlternateViews.Count);
            // The comma-separated cc value is split into two addresses, and "utf8" maps to
            // Encoding.UTF8.
            Assert.Equal(2, mail.CC.Count);
            Assert.Equal(Encoding.UTF8, mail.SubjectEncoding);
            Assert.Equal("out.csv", mail.Attachments.Single().Name);
            Assert.Equal("Done\nOk\n", target.StripHtml("<p>Done<br>Ok</p>"));
        }

        [Fact]
        public void FtpTargetChecksItsSettingsAndIsRefusedWithoutALicence()
        {
            // Server, credentials and attachment count are present, but without a port the
            // validation names the port element.
            var ex = Assert.Throws<ApplicationException>(() => new FTPNotificationTarget(Metadata("server", "ftp.x.example", "username", "u", "password", "p", "attachment_count", "1"), 7).ValidateNotificationData());
            Assert.Contains("Metadata element port", ex.Message);

            var noName = Metadata("server", "ftp.x.example", "username", "u", "password", "p", "attachment_count", "1", "port", "21");
            // A port alone is still not enough; the file needs a naming rule, which
            // createUniqueFileName supplies in the next case.
            ex = Assert.Throws<ApplicationException>(() => new FTPNotificationTarget(noName, 7).ValidateNotificationData());
            Assert.Contains("Unable to determine how to name this file", ex.Message);

            var ds = Metadata("server", "ftp.x.example", "username", "u", "password", "p", "attachment_count", "1", "port", "21", "createUniqueFileName", "true");
            // With valid settings, SendNotification reaches the FTP component and the licence
            // failure is wrapped in an "Unable to FTP File" message.
            ex = Assert.Throws<ApplicationException>(() => new FTPNotificationTarget(ds, 7).SendNotification());
            Assert.StartsWith("Unable to FTP File", ex.Message);
            Assert.Contains("licence key", ex.Message);
        }
    }
}
