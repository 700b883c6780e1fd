using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Ralsatra.CommonInterfaces.Common.Models
{
    /// <summary>
    /// 401 with an <see cref="ApiErrorResponse"/> body telling why.
    /// </summary>
    public class UnauthorizedResult : ObjectResult
    {
        public UnauthorizedResult(string message)
            : base(new ApiErrorResponse(StatusCodes.Status401Unauthorized, message, null))
        {
            StatusCode = StatusCodes.Status401Unauthorized;
        }
    }
}
