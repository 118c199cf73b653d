/*
 * WCF message contract for transferring one deployment file. The session token and file metadata
 * travel as headers the receiver must understand, and the file content is the single stream body
 * member that WCF streaming requires.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;

namespace BRIVOVEX.Core.Deployment
{
    [MessageContract]
    public class DeploymentFileMessage
    {
        [MessageHeader(MustUnderstand = true)]
        public string Token;

        [MessageHeader(MustUnderstand = true)]
        public long DeploymentFileID;

        [MessageHeader(MustUnderstand = true)]
        public string Version;

        [MessageHeader(MustUnderstand = true)]
        public string MD5Checksum;

        [MessageHeader(MustUnderstand = true)]
        public DateTime CreatedOn;

        [MessageHeader(MustUnderstand = true)]
        public bool IsCompressed;

        [MessageBodyMember(Order = 1)]
        public System.IO.Stream FileData; 
   }
}
