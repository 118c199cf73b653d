using System.Runtime.Serialization;

namespace BRIVOVEX.Core.UserSession
{
    /// <summary>
    /// What IUserSession.LoadUserSession returns; no caller reads its content.
    /// </summary>
    [DataContract]
    public class UserSessionPayload
    {
    }
}
