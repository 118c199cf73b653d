// Stand-in for Xceed FTP for .NET, written from this program's calls: the FTP work behind
// Xceed.Ftp.FtpClient, handed on to the FluentFTP package (NuGet FluentFTP 55.1.0).
// FluentFTP connects and logs in in one step, so Connect only takes the server's address and Login
// opens the connection and logs in; a server that cannot be reached is reported by Login.
using System;
using System.IO;
using FluentFTP;
using FluentFTP.Exceptions;

namespace Xceed.Ftp
{
    internal sealed class FtpSession
    {
        private string _host;
        private int _port;
        private FluentFTP.FtpClient _client;

        public bool Binary { get; set; }

        public void Connect(string hostName, int port)
        {
            if (string.IsNullOrEmpty(hostName))
                throw new ArgumentException("A host name is needed.", "hostName");
            if (port < 0 || port > 65535)
                throw new ArgumentOutOfRangeException("port", port, "Not a TCP port.");
            if (_client != null && _client.IsConnected)
                throw new InvalidOperationException("The FTP client is already connected.");
            _host = hostName;
            // Port 0 (e.g. a missing setting) means the FTP default, 21.
            _port = port == 0 ? 21 : port;
        }

        public void Login(string userName, string password)
        {
            if (_host == null)
                throw new InvalidOperationException("Connect must be called before Login.");
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
            FluentFTP.FtpClient client = new FluentFTP.FtpClient(_host, userName ?? "", password ?? "", _port, null, null);
            client.Config.EncryptionMode = FtpEncryptionMode.None;
            try
            {
                client.Connect();
            }
            catch
            {
                client.Dispose();
                throw;
            }
            _client = client;
        }

        public void ChangeFolder(string folder)
        {
            LoggedIn().SetWorkingDirectory(folder);
        }

        public void DeleteFile(string remoteFileName)
        {
            LoggedIn().DeleteFile(remoteFileName);
        }

        public void SendFile(Stream source, string remoteFileName)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            FluentFTP.FtpClient client = LoggedIn();
            client.Config.UploadDataType = Binary ? FtpDataType.Binary : FtpDataType.ASCII;
            FtpStatus status = client.UploadStream(source, remoteFileName, FtpRemoteExists.Overwrite, false, null);
            if (status != FtpStatus.Success)
                throw new IOException("The FTP server did not take the file " + remoteFileName + " (" + status + ").");
        }

        public void Rename(string remoteFileName, string newRemoteFileName)
        {
            LoggedIn().Rename(remoteFileName, newRemoteFileName);
        }

        /// <summary>
        /// "QUIT" ends the session (FluentFTP's Disconnect sends QUIT and closes); with no open
        /// connection, e.g. after a failed Login, there is nothing to end. Other commands are sent
        /// as they are and a failure reply throws FtpCommandException.
        /// </summary>
        public void Command(string command)
        {
            if (string.IsNullOrEmpty(command))
                throw new ArgumentException("A command is needed.", "command");
            if (string.Equals(command.Trim(), "QUIT", StringComparison.OrdinalIgnoreCase))
            {
                if (_client != null)
                {
                    if (_client.IsConnected)
                        _client.Disconnect();
                    _client.Dispose();
                    _client = null;
                }
                return;
            }
            FtpReply reply = LoggedIn().Execute(command);
            if (!reply.Success)
                throw new FtpCommandException(reply);
        }

        private FluentFTP.FtpClient LoggedIn()
        {
            if (_client == null || !_client.IsConnected)
                throw new InvalidOperationException("The FTP client is not connected and logged in.");
            return _client;
        }
    }
}
