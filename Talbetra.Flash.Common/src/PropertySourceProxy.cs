/*
 * Wraps another PropertySource so callers can use short names. Every member passes the name
 * through GetPropertyName, which swaps it via an optional key map and prepends the prefix and a
 * dot. The call then goes unchanged to the wrapped source. Reads, writes, removals, renames and
 * prefix normalization all take this path, so the wrapped source only sees full names. The proxy
 * holds no values; all state lives in the wrapped source.
 */
using System.Collections.Generic;
using Talbetra.Common.Utility;

namespace Talbetra.Flash.Common
{
    /// <summary>
    /// Proxy without validation
    /// </summary>
    [System.Obsolete("Unused and unmaintained", true)]
    public class PropertySourceProxy : PropertySource
    {
        /// <summary>
        /// Receives every forwarded call. It is not null-checked here, so a null source makes the
        /// first call throw NullReferenceException.
        /// </summary>
        private readonly PropertySource _originalPropertySource;
        /// <summary>
        /// A null prefix is formatted as empty text, so names come out as ".name".
        /// </summary>
        private readonly string _prefix;
        /// <summary>
        /// Maps short names to alternate names before prefixing; names not in the map pass through
        /// unchanged. The dictionary is kept by reference, so later changes to it change the
        /// mapping.
        /// </summary>
        private readonly Dictionary<string, string> _propertiesKeyMap;

        public PropertySourceProxy(PropertySource originalPropertySource, string prefix,
            Dictionary<string, string> propertiesKeyMap = null)
        {
            _originalPropertySource = originalPropertySource;
            _prefix = prefix;
            // A null map is replaced with an empty dictionary, so lookups need no null check.
            _propertiesKeyMap = propertiesKeyMap == null ? new Dictionary<string, string>() : propertiesKeyMap;
        }

        public bool Exists(string propertyName)
        {
            return _originalPropertySource.Exists(GetPropertyName(propertyName));
        }

        public string GetStringValue(string propertyName)
        {
            return _originalPropertySource.GetValue<string>(GetPropertyName(propertyName));
        }

        public string GetStringValue(string propertyName, string defaultValue)
        {
            // The default goes through unchanged, and the wrapped source decides when to use it.
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public int GetIntValue(string propertyName)
        {
            return _originalPropertySource.GetValue<int>(GetPropertyName(propertyName));
        }

        public int GetIntValue(string propertyName, int defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public long GetLongValue(string propertyName)
        {
            return _originalPropertySource.GetValue<long>(GetPropertyName(propertyName));
        }

        public long GetLongValue(string propertyName, long defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public float GetFloatValue(string propertyName)
        {
            return _originalPropertySource.GetValue<float>(GetPropertyName(propertyName));
        }

        public float GetFloatValue(string propertyName, float defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public double GetDoubleValue(string propertyName)
        {
            return _originalPropertySource.GetValue<double>(GetPropertyName(propertyName));
        }

        public double GetDoubleValue(string propertyName, double defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public bool GetBoolValue(string propertyName)
        {
            return _originalPropertySource.GetValue<bool>(GetPropertyName(propertyName));
        }

        public bool GetBoolValue(string propertyName, bool defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        /// <summary>
        /// The generic getters forward the type argument too, so type conversion is done entirely
        /// by the wrapped source.
        /// </summary>
        public T GetValue<T>(string propertyName)
        {
            return _originalPropertySource.GetValue<T>(GetPropertyName(propertyName));
        }

        public T GetValue<T>(string propertyName, T defaultValue)
        {
            return _originalPropertySource.GetValue(GetPropertyName(propertyName), defaultValue);
        }

        public List<T> GetValues<T>(string propertyName)
        {
            return _originalPropertySource.GetValues<T>(GetPropertyName(propertyName));
        }

        public List<T> GetValues<T>(string propertyName, List<T> defaultValues)
        {
            return _originalPropertySource.GetValues(GetPropertyName(propertyName), defaultValues);
        }

        public void SetValue<T>(string propertyName, T val)
        {
            // Writes go to the prefixed name as well, so a value set through the proxy can be read
            // back through it.
            _originalPropertySource.SetValue(GetPropertyName(propertyName), val);
        }

        public void SetValues<T>(string propertyName, IEnumerable<T> vals)
        {
            _originalPropertySource.SetValues(GetPropertyName(propertyName), vals);
        }

        public void Remove(string propertyName)
        {
            _originalPropertySource.Remove(GetPropertyName(propertyName));
        }

        public void Rename(string oldPropertyName, string newPropertyName)
        {
            // Both names are mapped and prefixed: with prefix "p", Rename("a","b") renames "p.a"
            // to "p.b".
            _originalPropertySource.Rename(GetPropertyName(oldPropertyName), GetPropertyName(newPropertyName));
        }

        public string NormalizePrefix(string propertyQualifier)
        {
            // The qualifier is prefixed before the wrapped source normalizes it.
            return _originalPropertySource.NormalizePrefix(GetPropertyName(propertyQualifier));
        }

        public static string GetPrefixedPropertyName(string prefix, string propertyName)
        {
            // The parts are joined with one dot and no trimming: ("p","x") gives "p.x", and
            // ("p.","x") gives "p..x".
            return string.Format("{0}.{1}", prefix, propertyName);
        }

        /// <summary>
        /// With map {"host":"server.host"} and prefix "db", "host" becomes "db.server.host", while
        /// "port" becomes "db.port". Lookup uses the dictionary's default case-sensitive comparer,
        /// and a null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        protected string GetPropertyName(string mappedPropertyName)
        {
            string propertyName = mappedPropertyName;
            if (_propertiesKeyMap.ContainsKey(mappedPropertyName))
                propertyName = _propertiesKeyMap[mappedPropertyName];

            return GetPrefixedPropertyName(_prefix, propertyName);
        }
    }
}
