// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Property source over string values; lists are comma separated.
    /// </summary>
    public abstract class AbstractPropertySource : PropertySource
    {
        protected readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool Exists(string propertyName) => Values.ContainsKey(propertyName);

        public T GetValue<T>(string propertyName)
        {
            if (!Values.TryGetValue(propertyName, out var text))
            {
                throw new TalbetraException("Property missing: " + propertyName);
            }

            return Convert<T>(text);
        }

        public T GetValue<T>(string propertyName, T defaultValue) =>
            Values.TryGetValue(propertyName, out var text) ? Convert<T>(text) : defaultValue;

        public List<T> GetValues<T>(string propertyName) =>
            GetValue<string>(propertyName).Split(',').Select(v => Convert<T>(v.Trim())).ToList();

        public List<T> GetValues<T>(string propertyName, List<T> defaultValues) =>
            Exists(propertyName) ? GetValues<T>(propertyName) : defaultValues;

        public void SetValue<T>(string propertyName, T value)
        {
            Values[propertyName] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            Save();
        }

        public void SetValues<T>(string propertyName, IEnumerable<T> values)
        {
            Values[propertyName] = string.Join(",", values.Select(v => System.Convert.ToString(v, CultureInfo.InvariantCulture)));
            Save();
        }

        public void Remove(string propertyName)
        {
            Values.Remove(propertyName);
            Save();
        }

        public void Rename(string oldPropertyName, string newPropertyName)
        {
            if (Values.Remove(oldPropertyName, out var value))
            {
                Values[newPropertyName] = value;
                Save();
            }
        }

        public string NormalizePrefix(string propertyQualifier) =>
            string.IsNullOrEmpty(propertyQualifier) || propertyQualifier.EndsWith(".") ? propertyQualifier : propertyQualifier + ".";

        protected abstract void Save();

        private static T Convert<T>(string text)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return type.IsEnum
                ? (T)Enum.Parse(type, text, true)
                : (T)System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
