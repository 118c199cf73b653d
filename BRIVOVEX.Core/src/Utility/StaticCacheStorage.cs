/*
 * Values and objects live in two static dictionaries, so every instance shares one store for the
 * whole process; each dictionary is locked on itself for every read and write. A missing name
 * reads as null, so a stored null and an absent name look the same.
 */
using System.Collections.Generic;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// The client's cache store: process-wide dictionaries of values and objects.
    /// </summary>
    public class StaticCacheStorage : ICacheStorage
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private static readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public void ClearCache()
        {
            // The two stores are cleared one after the other under separate locks, not as one
            // step.
            lock (_values) _values.Clear();
            lock (_objects) _objects.Clear();
        }

        public bool HasKey(string name)
        {
            // Checks only the string values; names stored through SetObject are not seen here.
            lock (_values) return _values.ContainsKey(name);
        }

        public string GetValue(string name)
        {
            string value;
            lock (_values) return _values.TryGetValue(name, out value) ? value : null;
        }

        public void SetValue(string name, string value)
        {
            lock (_values) _values[name] = value;
        }

        public object GetObject(string name)
        {
            object value;
            lock (_objects) return _objects.TryGetValue(name, out value) ? value : null;
        }

        public void SetObject(string name, object value)
        {
            lock (_objects) _objects[name] = value;
        }

        public void ClearObject(string name)
        {
            // Removing a name that is not stored does nothing.
            lock (_objects) _objects.Remove(name);
        }
    }
}
