using System.Linq;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// The reference picklists of the session, each fetched once per context from IRefPicklist and
    /// kept in the Cache.
    /// </summary>
    public static class RefPicklistCache
    {
        /// <summary>The entries of the context's picklist.</summary>
        public static dsdRefPicklist GetRefPicklistData(RefPickListContexts Context)
        {
            string cacheName = string.Format("RefPicklist_{0}", Context);
            dsdRefPicklist data = (dsdRefPicklist)Cache.GetObject(cacheName);

            if (data == null)
            {
                IRefPicklist proxy = WCF.Create<IRefPicklist>();
                data = proxy.GetRefPicklistByContexts(Cache.SessionToken, Context.ToString());
                Cache.SetObject(cacheName, data);
            }

            return data;
        }

        /// <summary>True when the code is an entry of the context's picklist.</summary>
        public static bool ValidateRefPicklistData(string Code, RefPickListContexts Context)
        {
            return GetRefPicklistData(Context).RefPicklistData.Any(x => x.Code == Code);
        }
    }
}
