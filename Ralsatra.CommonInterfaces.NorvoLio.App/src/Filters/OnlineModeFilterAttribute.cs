/*
 * Blocks actions with an UnauthorizedResult while a master host is configured but reported
 * unhealthy. With no master host, or a healthy one, the action runs.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Filters
{
    public class OnlineModeFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var masterUrlManager = MasterUrlManager.Get();
            // A null manager or a null or empty Host counts as no master, so the request proceeds.
            if (string.IsNullOrEmpty(masterUrlManager?.Host))
            {
                return;
            }
            if (!masterUrlManager.IsHealthy)
            {
                context.Result = new UnauthorizedResult("Access is not permitted in offline mode");
            }
        }
    }
}
