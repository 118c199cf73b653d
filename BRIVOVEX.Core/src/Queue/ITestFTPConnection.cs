/*
 * Declares a WCF contract that tests FTP and SFTP connections from a host, credentials and folder.
 * Each test comes in a full and a short form and returns a string.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Queue
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/ITestFTPConnection")]
    [WCF("Queue/TestFTPConnection.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface ITestFTPConnection
    {
        /// <summary>
        /// The FTP forms take a passive-transfer flag, while the SFTP forms take a port instead.
        /// The .svc path sits under Queue rather than Core.
        /// </summary>
        [OperationContract]
        string TestFtpConnection(string Host, string Username, string Password, string Folder, bool UsePassiveTransfer);

        [OperationContract]
        string TestFtpConnectionShort(string Host, string Username, string Password, string Folder, bool UsePassiveTransfer);

        [OperationContract]
        string TestSftpConnection(string Host, int Port, string Username, string Password, string Folder);

        [OperationContract]
        string TestSftpConnectionShort(string Host, int Port, string Username, string Password, string Folder);
    }
}
