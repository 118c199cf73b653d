/*
 * Same WCF message contract as DeploymentFileMessage, with an added FileSize header. The token and
 * metadata are headers the receiver must understand, and the content travels as the lone stream
 * body member so it can be streamed.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;

namespace BRIVOVEX.Core.Deployment
{
    [MessageContract]
    public class DeploymentFileMessage2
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

        [MessageHeader(MustUnderstand = true)]
        public long FileSize;

        [MessageBodyMember(Order=1)]
        public System.IO.Stream FileData; 
   }
}
