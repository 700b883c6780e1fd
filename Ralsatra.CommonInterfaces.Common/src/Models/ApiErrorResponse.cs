namespace Ralsatra.CommonInterfaces.Common.Models
{
    public class ApiErrorResponse
    {
        public ApiErrorResponse()
        {
        }

        public ApiErrorResponse(int statusCode, string message, object[] errors)
        {
            StatusCode = statusCode;
            Message = message;
            Errors = errors;
        }

        public int StatusCode { get; set; }

        public string Message { get; set; }

        public object[] Errors { get; set; }
    }
}
