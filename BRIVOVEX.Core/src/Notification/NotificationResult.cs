/*
 * Holds the outcome of a notification request as a data-contract pair of return code and
 * description, plus a plain holder for an attachment's bytes, name and MIME type.
 */
namespace BRIVOVEX.Core.Notification
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class NotificationResult
    {

        /// <summary>
        /// A new result reports Success and "OK" until a caller sets something else, so only
        /// failures need to be written.
        /// </summary>
        protected NotificationTypes.NotificationReturnCode _resultCode= NotificationTypes.NotificationReturnCode.Success;
        protected string _resultDesc = "OK";

        [System.Runtime.Serialization.DataMemberAttribute()]
        public NotificationTypes.NotificationReturnCode ResultCode
        {
            get { return _resultCode; }
            set { _resultCode = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultDesc
        {
            get { return _resultDesc; }
            set { _resultDesc = value; }
        }




    }

    /// <summary>
    /// Not marked as a data contract, unlike NotificationResult.
    /// </summary>
    public class NotificationAttachment
    {

        /// <summary>
        /// Leaves all three properties null; the other constructor stores the given values
        /// directly, including the byte array reference.
        /// </summary>
        public NotificationAttachment()
        {

        }

        public NotificationAttachment(byte[] attachment, string attachmentName, string mimeType)
        {
            _attachment = attachment;
            _attachmentName = attachmentName;
            _mimeType = mimeType;
        }

        private byte[] _attachment;
        private string _attachmentName;
        private string _mimeType;

        public byte[] Attachment
        {
            get { return _attachment; }
            set { _attachment = value; }
        }

        public string AttachmentName
        {
            get { return _attachmentName; }
            set { _attachmentName = value; }
        }

        public string MimeType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }


    }
}
