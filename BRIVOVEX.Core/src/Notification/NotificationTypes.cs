/*
 * Holds the enums for notification channels and result codes, nested in a class so they are
 * referred to as NotificationTypes.NotificationType and NotificationTypes.NotificationReturnCode.
 */
namespace BRIVOVEX.Core.Notification
{
    public class NotificationTypes
    {
        public NotificationTypes()
        {

        }

        public enum NotificationType : long
        {
            email = 1,
            efax = 2,
            vfax = 3,
            ftp=4,
            postal=5,
            literaturereqest=6
        }

        public enum NotificationReturnCode : long
        {
            /// <summary>
            /// Success is zero and every error code is negative.
            /// </summary>
            Success = 0,
            UnexpectedError = -1,
            InvalidParameter = -200,
            NoAccess = -300
        }

    }
}
