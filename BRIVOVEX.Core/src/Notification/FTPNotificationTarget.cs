/*
 * Uploads the first attachment of a notification to an FTP server with the Xceed FTP client,
 * configured by name/value rows in the notification dataset's metadata table. SendNotification
 * runs ValidateNotificationData, which loads server, credentials, port and naming options into
 * private fields. It then runs TransferFile, which connects, logs in, optionally changes folder,
 * names the file and sends it. Any failure is rethrown as an ApplicationException naming the file
 * being created.
 */
using System;
using System.Linq;
using System.Text;
using NotificatioTypes = BRIVOVEX.Core.Notification.NotificationTypes;
using Xceed.Ftp;
using System.IO;

namespace BRIVOVEX.Core.Notification
{
    public class FTPNotificationTarget : NotificationTargetBase
    {
        private string _server="";
        private string _username="";
        private string _password="";
        private int _attachmentCount=0;
        private int _port=0;
        private bool _transferBinary = false;
        private string _uploadFolder="";
        private string _fileName="";
        private string _createdFileName = "";
        private bool _deleteFileFirst = false;
        private bool _useUniqueFilename = false;
        private bool _moveAfterSuccess = false;
        private string _fileExt = "";

        public FTPNotificationTarget(dsdNotification NotificationData, long MessageID)
            : base(NotificationData, MessageID)
        {
            _sendMethod = "FTP";
        }

        public override bool SendNotification()
        {
            try
            {
                ValidateNotificationData();
                TransferFile();
                
            }
            catch (Exception x)
            {
                // _createdFileName is still empty here when the failure happened before the file
                // was named.
                throw new ApplicationException("Unable to FTP File " + _createdFileName + ". " + x.Message);
            }
            
            return true;
        }

        /// <summary>
        /// Same lookup as for email: case-insensitive name, first match wins, trimmed value. A
        /// missing row either throws or yields an empty string.
        /// </summary>
        public String GetNotificationProperty(dsdNotification.NFY_NotificationMetadataDataTable Metadata, String PropertyName, bool HardFail)
        {
            var _q = Metadata.Where(x => x.PropertyName.ToLower() == PropertyName.Trim().ToLower());
            if ((_q == null)
                || (_q.Count() == 0))
            {
                if (HardFail)
                {
                    throw new ApplicationException(String.Format("Metadata element {0} for ftp send was not included in the message ID {1}. Cannot ftp file.", PropertyName, MessageID));
                }
                
                return "";
            }

            return _q.First().PropertyValue.Trim();
        }

        /// <summary>
        /// Returns a stream over the binary data of the row named "attachment" plus the ID; the
        /// caller is the one that closes it.
        /// </summary>
        public MemoryStream AttachmentFromProperty(dsdNotification.NFY_NotificationMetadataDataTable Metadata, String AttachmentID, bool HardFail)
        {
            var _q = Metadata.Where(x => x.PropertyName.ToLower() == "attachment" + AttachmentID);
            if ((_q == null)
                || (_q.Count() == 0))
            {
                if (HardFail)
                {
                    throw new ApplicationException(String.Format("Attachment ID {0} for ftp send was not included in the message ID {1}. Cannot ftp file.", AttachmentID, MessageID));
                }
                return null;
            }

            String _contentType = _q.First().PropertyValue;
            byte[] _data = _q.First().PropertyData;
            MemoryStream _s = new MemoryStream(_data);
            _s.Seek(0, System.IO.SeekOrigin.Begin);
            return _s;
        }


        public override void ValidateNotificationData()
        {
            dsdNotification.NFY_NotificationMetadataDataTable dtMetadata = _dsNotification.NFY_NotificationMetadata;
            if ((dtMetadata == null)
                || (dtMetadata.Count == 0))
            {
                throw new ApplicationException("Metadata for ftp send was not included in the message. Cannot ftp file.");
            }

            _server = GetNotificationProperty(dtMetadata, "server", true);
            _username = GetNotificationProperty(dtMetadata, "username", true);
            _password = GetNotificationProperty(dtMetadata, "password", true);
            // attachment_count and port must be present, but a value that does not parse still
            // leaves 0 rather than failing here.
            Int32.TryParse(GetNotificationProperty(dtMetadata, "attachment_count", true), out _attachmentCount);
            Int32.TryParse(GetNotificationProperty(dtMetadata, "port", true), out _port);

            _fileName = GetNotificationProperty(dtMetadata, "fileName", false);
            Boolean.TryParse(GetNotificationProperty(dtMetadata, "deleteFileFirst", false), out _deleteFileFirst);
            Boolean.TryParse(GetNotificationProperty(dtMetadata, "createUniqueFileName", false), out _useUniqueFilename);
            Boolean.TryParse(GetNotificationProperty(dtMetadata, "transferBinary", false), out _transferBinary);
            Boolean.TryParse(GetNotificationProperty(dtMetadata, "moveAfterSuccess", false), out _moveAfterSuccess);

            _fileExt = GetNotificationProperty(dtMetadata, "fileExt", false);
            _uploadFolder = GetNotificationProperty(dtMetadata, "folder", false);

            // The file must get a name one way or the other: either a unique one is generated or
            // fileName is supplied.
            if ((_useUniqueFilename == false)
                 && (_fileName == ""))
            {
                throw new ApplicationException("The notification has not requested a unique file name be created nor has a file name been provided. Unable to determine how to name this file.");
            }
            


        }

        public void TransferFile()
        {
            Licenser.LicenseKey = "YOUR-XCEED-FTP-LICENSE-KEY";
            FtpClient _ftp = new FtpClient();
            if (_transferBinary)
                _ftp.RepresentationType = Xceed.Ftp.RepresentationType.Binary;
            else
                _ftp.RepresentationType = Xceed.Ftp.RepresentationType.Ascii;
 
            // Connect runs before the try, so QUIT in the finally block is sent only once a
            // connection exists.
            _ftp.Connect(_server, _port);

            try
            {
                _ftp.Login(_username, _password);

                if (_uploadFolder != "")
                    _ftp.ChangeCurrentFolder(_uploadFolder);

                _createdFileName = "";

                // Only the count is checked here; however large it is, only attachment0 is
                // uploaded.
                if (_attachmentCount < 1)
                {
                    throw new ApplicationException(String.Format("No file attached to message ID {0}", MessageID));
                }
                MemoryStream _s = AttachmentFromProperty(_dsNotification.NFY_NotificationMetadata, "0", true);

                if (_useUniqueFilename)
                {
                    // Unique names join the message ID, user name and extension: ID 42, user
                    // "acme" and ext "csv" give "42acme.csv".
                    _createdFileName = String.Format("{0}{1}.{2}", MessageID, _username, _fileExt);
                }
                else
                {
                    // GetFileName drops any directory part, so "out/report.txt" is stored as
                    // "report.txt" in the current folder.
                    _createdFileName = System.IO.Path.GetFileName(_fileName);
                }

                if (_deleteFileFirst)
                {
                    try
                    {
                        _ftp.DeleteFile(_createdFileName);
                    }
                    catch
                    {
                        //We don't care if this fails. Not every transfer will want the file to be deleted first...
                    }
                }

                // Uploading to a .tmp name and renaming afterwards means the final name appears
                // only once the whole file has arrived. A leftover .tmp from an earlier run is
                // removed first.
                if (_moveAfterSuccess)
                {
                    //it looks like we need to upload this as a temp file and then
                    //rename the file at the other end after success.
                    try
                    {
                        _ftp.DeleteFile(_createdFileName + ".tmp");
                    }
                    catch
                    {
                        //We don't care if this fails. Not every transfer will want the file to be deleted first...
                        //also, most people don't control the downstream systems which cause this file to show in the first place...
                    }
                    _ftp.SendFile(_s, _createdFileName + ".tmp");
                    _ftp.RenameFile(_createdFileName + ".tmp", _createdFileName);
                }
                else
                {
                    _ftp.SendFile(_s, _createdFileName);
                }

                

                _s.Close();
            }
            finally
            {
                // QUIT is sent whether the upload succeeded or not, ending the session after login
                // or transfer errors too.
                _ftp.SendCustomCommand("QUIT");
            }


        }



    }
}
