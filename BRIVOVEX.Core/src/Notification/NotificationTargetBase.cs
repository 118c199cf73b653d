/*
 * Common base for notification targets. It keeps the notification dataset and message ID, and
 * exposes a send method name that each subclass overwrites in its own constructor after this one
 * sets "Base".
 */
namespace BRIVOVEX.Core.Notification
{
    public abstract class NotificationTargetBase
    {

        protected string _sendMethod;
        protected long _messageID = 0;
        protected dsdNotification _dsNotification;

        /// <summary>
        /// The email and FTP subclasses call ValidateNotificationData at the start of
        /// SendNotification and signal failure by throwing rather than by returning false.
        /// </summary>
        public abstract bool SendNotification();
        public abstract void ValidateNotificationData();

        public string SendMethod
        {
            get { return _sendMethod; }
        }

        public long MessageID
        {
            get { return _messageID; }
        }

        protected NotificationTargetBase(dsdNotification NotificationData, long messageID)
        {
            _sendMethod = "Base";
            _dsNotification = NotificationData;
            _messageID = messageID;
        }
    }
}
