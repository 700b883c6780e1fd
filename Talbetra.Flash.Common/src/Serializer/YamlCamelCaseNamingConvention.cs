/*
 * Maps names between YAML keys and members by changing only the first character's case, for
 * example FirstName to firstName and back; blank input yields an empty string.
 */
namespace Talbetra.Flash.Common.Serializer {
    using YamlDotNet.Serialization;

    public class YamlCamelCaseNamingConvention : INamingConvention {
        public string Apply(string value) {
            if (string.IsNullOrEmpty(value.Trim())) return string.Empty;

            return value[0].ToString().ToLower() + value.Substring(1);
        }

        public string Reverse(string value) {
            if (string.IsNullOrEmpty(value.Trim())) return string.Empty;

            return value[0].ToString().ToUpper() + value.Substring(1);
        }
    }
}
