namespace Ralsatra.CommonInterfaces.Common.Models
{
    public class Exclusion
    {
        public Exclusion(string value, ComparisonType comparisonType)
        {
            Value = value;
            ComparisonType = comparisonType;
        }

        public string Value { get; }

        public ComparisonType ComparisonType { get; }
    }
}
