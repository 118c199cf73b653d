/*
 * Name-keyed cache contract with string accessors (HasKey, GetValue, SetValue), object accessors
 * (GetObject, SetObject, ClearObject) and ClearCache.
 */
using System;

namespace BRIVOVEX.Core.Utility
{
    public interface ICacheStorage
    {
        void ClearCache();
        bool HasKey(string name);
        String GetValue(string name);
        void SetValue(string name, string value);

        object GetObject(string name);
        void SetObject(string name, object value);
        void ClearObject(string name);
    }
}
