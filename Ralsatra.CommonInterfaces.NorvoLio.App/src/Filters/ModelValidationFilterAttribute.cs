/*
 * Stops any action whose bound model failed validation by throwing a ValidationException with
 * every error message from every model-state entry. Valid requests pass through untouched.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using System.Linq;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Filters
{
    public class ModelValidationFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.ModelState.IsValid)
            {
                return;
            }

            var messages = context.ModelState.Values.SelectMany(x => x.Errors)
                                                    .Select(x => x.ErrorMessage)
                                                    .ToArray();
            // Because this throws instead of setting context.Result, whatever handles this
            // exception type shapes the HTTP response.
            throw new ValidationException("Data is not valid", messages);
        }
    }
}
