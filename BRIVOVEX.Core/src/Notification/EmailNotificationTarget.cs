/*
 * Sends a notification as an email over SMTP, using name/value rows from the notification
 * dataset's metadata table. SendNotification first runs ValidateNotificationData, which reads the
 * rows into private fields, and then CreateMailMessage builds the MailMessage from those fields,
 * so the builder depends on validation having run first. Required keys missing from the metadata
 * raise ApplicationException, while optional ones default to empty, zero or false. Any failure in
 * the whole send is rethrown as an ApplicationException that wraps the original.
 */
using System;
using System.Configuration;
using NotificatioTypes = BRIVOVEX.Core.Notification.NotificationTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Mail;

namespace BRIVOVEX.Core.Notification
{
    public class EmailNotificationTarget : NotificationTargetBase
    {
        private string _smtpServer = "";
        private string _to = "";
        private string _from = "";
        private string _subject = "";
        private string _body = "";
        private int _attachmentCount = 0;
        private bool _ishtml = false;
        private string _encoding = "";
        private string _cc = "";
        private string _bcc = "";

        public EmailNotificationTarget(dsdNotification NotificationData, long MessageID)
            : base(NotificationData, MessageID)
        {
            _sendMethod = "EMAIL";
        }

        public override bool SendNotification()
        {
            try
            {
                ValidateNotificationData();
                MailMessage mTmp = CreateMailMessage();
                SmtpClient sMail = new SmtpClient(_smtpServer);
                sMail.Send(mTmp);
            }
            catch (Exception x)
            {
                // The caller sees true or an exception, never false; the original exception is
                // kept as the inner exception.
                throw new ApplicationException("Unable to send email: " + x.Message,x);
            }
            return true;
        }

        public override void ValidateNotificationData()
        {
            dsdNotification.NFY_NotificationMetadataDataTable dtMetadata = _dsNotification.NFY_NotificationMetadata;
            if ((dtMetadata == null)
                || (dtMetadata.Count == 0))
            {
                throw new ApplicationException("Metadata for email send was not included in the message. Cannot send email.");
            }

            _smtpServer = GetNotificationProperty(dtMetadata, "smtpserver", true);
            // When the NotificationTestModeEnabled app setting is "1", every message goes to the
            // configured test address instead of the metadata's "to" value, which is then not
            // required.
            if (ConfigurationManager.AppSettings["NotificationTestModeEnabled"].Trim() == "1")
            {
                _to = ConfigurationManager.AppSettings["NotificationTestEmail"].Trim();
            }
            else
            {
                _to = GetNotificationProperty(dtMetadata, "to", true);
            }
            _from = GetNotificationProperty(dtMetadata, "from", true);
            _body = GetNotificationProperty(dtMetadata, "body", true);
            _subject = GetNotificationProperty(dtMetadata, "subject", true);
            // TryParse leaves 0 in the field when the value is missing or not a number, so no
            // attachments are added; in the same way ishtml falls back to false.
            Int32.TryParse(GetNotificationProperty(dtMetadata, "attachment_count", false), out _attachmentCount);
            _bcc = GetNotificationProperty(dtMetadata, "bcc", false);
            _cc = GetNotificationProperty(dtMetadata, "cc", false);
            Boolean.TryParse(GetNotificationProperty(dtMetadata, "ishtml", false), out _ishtml);
            _encoding = GetNotificationProperty(dtMetadata, "encoding", false);
        }

        public String GetNotificationProperty(dsdNotification.NFY_NotificationMetadataDataTable Metadata, String PropertyName, bool HardFail)
        {
            // Names compare case-insensitively and the requested name is trimmed. With duplicate
            // rows the first one wins, and its value is returned trimmed.
            var _q = Metadata.Where(x => x.PropertyName.ToLower() == PropertyName.Trim().ToLower());
            if ((_q == null)
                || (_q.Count() == 0))
            {
                if (HardFail)
                {
                    throw new ApplicationException(String.Format("Metadata element {0} for email send was not included in the message ID {1}. Cannot send email.", PropertyName, MessageID));
                }

                return "";
            }

            return _q.First().PropertyValue.Trim();
        }

        public Attachment AttachmentFromProperty(dsdNotification.NFY_NotificationMetadataDataTable Metadata, String AttachmentID, bool HardFail)
        {
            // Attachments are stored as rows named "attachment0", "attachment1" and so on, whose
            // value is the MIME content type and whose binary data is the file. An optional
            // "attachmentNfilename" row gives the file name. The ID is appended as given and
            // compared against the lowercased row name.
            var _q = Metadata.Where(x => x.PropertyName.ToLower() == "attachment" + AttachmentID);
            var _q2 = Metadata.Where(x => x.PropertyName.ToLower() == ("attachment" + AttachmentID + "filename"));

            if ((_q == null)
                || (_q.Count() == 0))
            {
                if (HardFail)
                {
                    throw new ApplicationException(String.Format("Mail Attacment ID {0} for email was not included in the message ID {1}. Cannot send email.", AttachmentID, MessageID));
                }
                return null;
            }

            String _contentType = _q.First().PropertyValue;
            byte[] _data = _q.First().PropertyData;
            MemoryStream _s = new MemoryStream(_data);
            _s.Seek(0, System.IO.SeekOrigin.Begin);
            var _fileRow = _q2.FirstOrDefault();
            // ContentType parses the stored string, so a malformed content type throws here and
            // fails the send.
            System.Net.Mime.ContentType _mimeType = new System.Net.Mime.ContentType(_contentType);
            System.Net.Mail.Attachment _a = new Attachment(_s, _mimeType);
            if (_fileRow != null)
            {
                String _filename = _fileRow.PropertyValue;
                // An empty file name row leaves the attachment's default name in place.
                if (_filename != "")
                {
                    _a.Name = _filename;
                }
            }

            return _a;
        }

        #region " Creating The SMTP Client "

        public MailMessage CreateMailMessage()
        {
            MailMessage mTmp = new MailMessage(_from, _to);

            mTmp.Subject = _subject;

            // HTML bodies get two alternate views: the HTML itself and a plain-text version made
            // by StripHtml, so clients without HTML support still get readable text. Plain bodies
            // are also passed through StripHtml.
            if (_ishtml)
            {
                mTmp.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(_body, null, "text/html"));
                mTmp.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(StripHtml(_body), null, "text/plain"));
            }
            else
            {
                mTmp.Body = StripHtml(_body);
            }

            if (_bcc != "")
            {
                // Lists are comma-separated, and each piece becomes a MailAddress as it stands, so
                // an invalid entry throws and fails the send.
                String[] _bccStmp = _bcc.Split(new char[] { ',' });
                foreach (var _bccItem in _bccStmp)
                {
                    mTmp.Bcc.Add(new MailAddress(_bccItem));
                }
            }

            if (_cc != "")
            {
                String[] _ccStmp = _cc.Split(new char[] { ',' });
                foreach (var _ccItem in _ccStmp)
                {
                    mTmp.CC.Add(new MailAddress(_ccItem));
                }
            }

            mTmp.IsBodyHtml = _ishtml;
            if (_encoding.Trim() != "")
            {
                Encoding _encd = null;
                // Names match case-insensitively after trimming, and any unrecognized name, e.g.
                // "latin1", falls back to Encoding.Default. The chosen encoding applies to both
                // body and subject.
                switch (_encoding.Trim().ToLower())
                {
                    case "ascii":
                        _encd = Encoding.ASCII;
                        break;
                    case "bigendianunicode":
                        _encd = Encoding.BigEndianUnicode;
                        break;
                    case "unicode":
                        _encd = Encoding.Unicode;
                        break;
                    case "utf32":
                        _encd = Encoding.UTF32;
                        break;
                    case "utf7":
                        _encd = Encoding.UTF7;
                        break;
                    case "utf8":
                        _encd = Encoding.UTF8;
                        break;
                    default:
                        _encd = Encoding.Default;
                        break;

                }

                mTmp.BodyEncoding = _encd;
                mTmp.SubjectEncoding = _encd;

            }
            if(_attachmentCount > 0)
            {
                // With attachment_count 2 this loads attachment0 and attachment1. HardFail is
                // true, so a missing row throws rather than being skipped.
                for (int _count = 0; _count < _attachmentCount; _count++)
			    {
                    mTmp.Attachments.Add(AttachmentFromProperty(_dsNotification.NFY_NotificationMetadata, _count.ToString().Trim(), true));
			    }
            }
            return mTmp;
        }

        /// <summary>
        /// Turns simple HTML into plain text: line breaks become newlines, horizontal rules a
        /// dashed line, and list items "  - " bullets. Closing paragraph, div and list tags become
        /// newlines, and all remaining tags are removed. For example "&lt;LI&gt;Tea&lt;/LI&gt;"
        /// becomes "  - Tea" followed by a newline.
        /// </summary>
        public string StripHtml(string HtmlString)
        {
            Regex breakReplace = new Regex("<BR[ /]*>", RegexOptions.IgnoreCase);
            Regex ruleReplace = new Regex("<HR[ /]*>", RegexOptions.IgnoreCase);
            Regex listItemReplace = new Regex("<LI>", RegexOptions.IgnoreCase);
            Regex removeTags = new Regex("<UL>|</UL>|<OL>|</OL>|</LI>|</P>|</DIV>", RegexOptions.IgnoreCase);
            Regex stripOut = new Regex("<[^>]*>");

            // Entities are decoded before tags are removed, so an encoded "&lt;b&gt;" turns into a
            // tag and is stripped as well.
            string output = breakReplace.Replace(WebUtility.HtmlDecode(HtmlString), "\n");
            output = ruleReplace.Replace(output, "\n------------------------------------------------------------------------------\n");
            output = listItemReplace.Replace(output, "  - ");
            output = removeTags.Replace(output, "\n");
            output = stripOut.Replace(output, "");

            return output;
        }
        #endregion

   }
}
