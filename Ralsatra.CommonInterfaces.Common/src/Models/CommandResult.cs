namespace Ralsatra.CommonInterfaces.Common.Models
{
    public class CommandResult
    {
        public string Output { get; set; }

        public string Error { get; set; }
    }
}
