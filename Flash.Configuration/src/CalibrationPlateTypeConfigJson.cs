/*
 * A configuration document whose content is a flat map of string to string. Every IDictionary
 * member forwards to one private Dictionary, and Json.NET treats IDictionary implementations as
 * dictionaries, so it reads each JSON property into an entry.
 */
using Flash.Common.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Flash.Configuration
{
    public class CalibrationPlateTypeConfigJson : ConfigJson<CalibrationPlateTypeConfigJson>, IDictionary<string, string>
    {
        /// <summary>
        /// Uses the default case-sensitive string comparer, so keys that differ only in case are
        /// separate entries.
        /// </summary>
        private readonly Dictionary<string, string> _dict = new Dictionary<string, string>();

        #region IDictionary Implementation

        public string this[string key]
        {
            // Reading a missing key throws KeyNotFoundException; TryGetValue is the lookup that
            // does not throw.
            get => ((IDictionary<string, string>)_dict)[key];
            // Assigning to an existing key overwrites its value instead of throwing.
            set => ((IDictionary < string, string>)_dict)[key] = value;
        }

        /// <summary>
        /// Always false for a Dictionary, so the map stays editable after loading.
        /// </summary>
        public bool IsReadOnly => ((ICollection<KeyValuePair<string, string>>)_dict).IsReadOnly;

        public ICollection<string> Keys => ((IDictionary<string, string>)_dict).Keys;

        public ICollection<string> Values => ((IDictionary<string, string>)_dict).Values;

        public int Count => ((ICollection<KeyValuePair<string, string>>)_dict).Count;

        public void Add(KeyValuePair<string, string> item)
        {
            ((ICollection<KeyValuePair<string, string>>)_dict).Add(item);
        }

        /// <summary>
        /// Unlike the indexer, Add throws ArgumentException when the key already exists.
        /// </summary>
        public void Add(string key, string value)
        {
            ((IDictionary<string, string>)_dict).Add(key, value);
        }

        public void Clear()
        {
            ((ICollection<KeyValuePair<string, string>>)_dict).Clear();
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            return ((ICollection<KeyValuePair<string, string>>)_dict).Contains(item);
        }

        public bool ContainsKey(string key)
        {
            return ((IDictionary<string, string>)_dict).ContainsKey(key);
        }

        public bool ContainsValue(string value)
        {
            // Scans all values, so the cost grows with the number of entries.
            return _dict.ContainsValue(value);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, string>>)_dict).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, string>>)_dict).GetEnumerator();
        }

        /// <summary>
        /// Removes the entry only when both its key and its value match.
        /// </summary>
        public bool Remove(KeyValuePair<string, string> item)
        {
            return ((ICollection<KeyValuePair<string, string>>)_dict).Remove(item);
        }

        public bool Remove(string key)
        {
            return ((IDictionary<string, string>)_dict).Remove(key);
        }

        public bool TryGetValue(string key, out string value)
        {
            return ((IDictionary<string, string>)_dict).TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, string>>)_dict).GetEnumerator();
        }

        #endregion
    }
}
