using System.Linq;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Viewer.PopupViewerLight;

namespace BRIVOVEX.Core.SystemMessages
{
    /// <summary>
    /// Shows one received system message in its own viewer, and records or clears the user's
    /// "do not show again" choice for it through ISystemMessage.
    /// </summary>
    public class SystemMessageManager : ManagerBase
    {
        private dsdSystemMessageSimple.SystemMessageRow _message;

        public SystemMessageManager()
        {
        }

        /// <summary>
        /// Picks the message with the given ID out of the data set and shows it.
        /// </summary>
        public void DisplayMessage(dsdSystemMessageSimple SystemMessages, long SystemMessageID)
        {
            _message = SystemMessages.SystemMessage.First(x => x.SystemMessageID == SystemMessageID);
            LaunchViewer();
        }

        public override void LaunchViewer()
        {
            Viewer = new PopupViewerLight(this);
            ppSystemMessageViewer part = new ppSystemMessageViewer();
            part.Manager = this;
            part.DataContext = _message;
            Viewer.Show(part);
        }

        /// <summary>
        /// Nothing is edited or locked here.
        /// </summary>
        public override bool Close()
        {
            return true;
        }

        public void AddViewLogRecord(dsdSystemMessageViewLog ViewLog)
        {
            WCF.Create<ISystemMessage>().AddSystemMessageViewLogRecord(Cache.SessionToken, ViewLog);
        }

        /// <summary>
        /// Removes the current user's view log records of the message.
        /// </summary>
        public void DeleteViewLogRecords(long SystemMessageID)
        {
            WCF.Create<ISystemMessage>().DeleteSystemMessageLogRecords(Cache.SessionToken, SystemMessageID, Cache.GetSessionInfo().User[0].UserID);
        }
    }
}
