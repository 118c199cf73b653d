/*
 * Declares the WCF contract for EDI transmission records: searches by name-value lookup pairs,
 * single and multiple loads, saving and an EDI type list. The file also defines a serializable
 * ModuleLoad enum.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.EDI
{
    [ServiceContract(Namespace = "http://www.fenmebex.com/BRIVOVEX/Core/IEDI")]
    [WCF("Core/EDI.svc")]
    [BRIVOVEX.Core.Utility.Surrogates.CompressDataSet]
    public interface IEDI
    {
        /// <summary>
        /// Each Tuple pairs a name with a value. The empty-string default for AdditionalFilter is a
        /// C# call-site default and is not carried in the WSDL, so callers using a generated proxy
        /// pass it explicitly.
        /// </summary>
        [OperationContract]
        dsdEDI ListTransmissionsByLookupFields(string Token, Tuple<string, string>[] NameValues, string AdditionalFilter = "");

        /// <summary>
        /// List Transmission results on EDI with IDs greated than LoadAfterID that match the list of NameValue Tuples
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="NameValues"></param>
        /// <param name="LoadAfterID"></param>
        /// <param name="AdditionalFilter"></param>
        /// <returns></returns>
        [OperationContract]
        dsdEDI ListTransmissionsByLookupFieldsFromDate(string Token, Tuple<string, string>[] NameValues, long LoadAfterID, string AdditionalFilter = "");

        [OperationContract]
        dsdEDI Load(string Token, long EDIID, bool ReadOnly);

        [OperationContract]
        dsdEDI LoadMulti(string Token, long[] EDIIDs, bool ReadOnly);

        [OperationContract]
        dsdEDI Save(string Token, dsdEDI Data);

        [OperationContract]
        dsdEDIType GetEDITypes(String Token);
        
    }

    /// <summary>
    /// Members have explicit values 1 to 4 and are serialized by name through EnumMember. A value
    /// with no member, such as the default 0, cannot cross the service boundary.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum ModuleLoad
    {
        [System.Runtime.Serialization.EnumMember]
        BRIVOVEX = 1,

        [System.Runtime.Serialization.EnumMember]
        ACE = 2,

        [System.Runtime.Serialization.EnumMember]
        ACI = 3,

        [System.Runtime.Serialization.EnumMember]
        FTZ = 4
    }
}
