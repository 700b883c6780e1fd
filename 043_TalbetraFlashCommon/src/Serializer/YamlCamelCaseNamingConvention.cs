namespace Talbetra.Flash.Common.Serializer {
    using YamlDotNet.Serialization;

    public class YamlCamelCaseNamingConvention : INamingConvention {
        public string Apply(string value) {
            if (string.IsNullOrEmpty(value.Trim())) return string.Empty;

            var val = value;
            val = value[0].ToString().ToLower() + value.Substring(1);

            return val;
        }

        public string Reverse(string value) {
            if (string.IsNullOrEmpty(value.Trim())) return string.Empty;

            return value[0].ToString().ToUpper() + value.Substring(1);
        }
    }
}
