using System.Collections.Generic;
using System.Linq;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.RefPicklist
{
    /// <summary>
    /// The reference pick-lists, fetched from IRefPicklist once per context and kept for the
    /// process; the service takes the context's name.
    /// </summary>
    public static class RefPicklistCache
    {
        private static readonly Dictionary<RefPickListContexts, dsdRefPicklist> _picklists = new Dictionary<RefPickListContexts, dsdRefPicklist>();

        public static dsdRefPicklist GetRefPicklistData(RefPickListContexts context)
        {
            lock (_picklists)
            {
                dsdRefPicklist data;
                if (!_picklists.TryGetValue(context, out data))
                {
                    data = WCF.Create<IRefPicklist>().GetRefPicklistByContexts(Cache.SessionToken, context.ToString());
                    _picklists.Add(context, data);
                }
                return data;
            }
        }

        /// <summary>True when code is one of the context's codes (exact match).</summary>
        public static bool ValidateRefPicklistData(string code, RefPickListContexts context)
        {
            return GetRefPicklistData(context).RefPicklistData.Any(x => x.Code == code);
        }
    }
}
