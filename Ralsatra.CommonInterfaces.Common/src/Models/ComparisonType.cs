namespace Ralsatra.CommonInterfaces.Common.Models
{
    public enum ComparisonType
    {
        Contains,
        Equal
    }
}
