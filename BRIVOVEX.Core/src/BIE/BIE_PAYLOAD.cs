/*
 * Serializable bundle of flowchart data, validation results and the record's lock token exchanged
 * with the service.
 */
using System.Runtime.Serialization;
using BRIVOVEX.Core.DataManager;

namespace BRIVOVEX.Core.BIE
{
	[DataContract()]
	public class BIE_PAYLOAD
	{
		[DataMember] public dsdValidation ValidationDataSet = new dsdValidation();
		[DataMember] public dsdSteps Data = null;
		[DataMember] public string LockToken = "";
	}
}
