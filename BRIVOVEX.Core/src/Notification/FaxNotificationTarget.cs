/*
 * Fax target that reports its send method as "FAX" but refuses to validate or send, throwing
 * NotSupportedException from both, so callers get an exception rather than a silent success.
 */
using System;

namespace BRIVOVEX.Core.Notification
{
    public class FaxNotificationTarget : NotificationTargetBase
    {
        public FaxNotificationTarget(dsdNotification NotificationData, long MessageID)
            : base(NotificationData, MessageID)
        {
            _sendMethod = "FAX";
        }

        public override bool SendNotification()
        {
            throw new NotSupportedException("Fax notifications are not supported.");
        }

        public override void ValidateNotificationData()
        {
            throw new NotSupportedException("Fax notifications are not supported.");
        }

    }
}
