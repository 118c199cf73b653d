// Stand-in for Xceed FTP for .NET (Xceed.Ftp.FtpClient), written from this program's calls:
// FTPNotificationTarget.TransferFile sets RepresentationType, then Connect(host, port),
// Login(user, password), ChangeCurrentFolder, DeleteFile, SendFile(Stream, name), RenameFile and,
// in a finally block, SendCustomCommand("QUIT"). Every call that talks to the server first passes
// the licence check (Licenser), which refuses; past it, the work is handed on to FluentFTP
// (FtpSession).

namespace Xceed.Ftp
{
    /// <summary>How file data is sent: Ascii may change line endings, Binary sends the bytes unchanged.</summary>
    public enum RepresentationType
    {
        Ascii,
        Binary
    }

    public class FtpClient
    {
        private readonly FtpSession _session = new FtpSession();

        public FtpClient()
        {
        }

        /// <summary>Ascii unless set; applies to the transfers that follow.</summary>
        public RepresentationType RepresentationType
        {
            get { return _session.Binary ? RepresentationType.Binary : RepresentationType.Ascii; }
            set { _session.Binary = value == RepresentationType.Binary; }
        }

        /// <summary>Takes the server address; the connection is opened by Login (see FtpSession).</summary>
        public void Connect(string hostName, int port)
        {
            Licenser.Check(this);
            _session.Connect(hostName, port);
        }

        public void Login(string userName, string password)
        {
            Licenser.Check(this);
            _session.Login(userName, password);
        }

        public void ChangeCurrentFolder(string folder)
        {
            Licenser.Check(this);
            _session.ChangeFolder(folder);
        }

        /// <summary>Throws when the server refuses, e.g. when the file does not exist.</summary>
        public void DeleteFile(string remoteFileName)
        {
            Licenser.Check(this);
            _session.DeleteFile(remoteFileName);
        }

        /// <summary>Sends the stream, from its current position to its end, as the remote file (replacing it).</summary>
        public void SendFile(System.IO.Stream source, string remoteFileName)
        {
            Licenser.Check(this);
            _session.SendFile(source, remoteFileName);
        }

        public void RenameFile(string remoteFileName, string newRemoteFileName)
        {
            Licenser.Check(this);
            _session.Rename(remoteFileName, newRemoteFileName);
        }

        /// <summary>Sends a raw command; "QUIT" also closes the connection.</summary>
        public void SendCustomCommand(string command)
        {
            Licenser.Check(this);
            _session.Command(command);
        }
    }
}
