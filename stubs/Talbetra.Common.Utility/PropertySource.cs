// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System.Collections.Generic;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Named settings values.
    /// </summary>
    public interface PropertySource
    {
        bool Exists(string propertyName);

        T GetValue<T>(string propertyName);

        T GetValue<T>(string propertyName, T defaultValue);

        List<T> GetValues<T>(string propertyName);

        List<T> GetValues<T>(string propertyName, List<T> defaultValues);

        void SetValue<T>(string propertyName, T value);

        void SetValues<T>(string propertyName, IEnumerable<T> values);

        void Remove(string propertyName);

        void Rename(string oldPropertyName, string newPropertyName);

        string NormalizePrefix(string propertyQualifier);
    }
}
