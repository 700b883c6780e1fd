/*
 * Authorization filter that blocks requests in two cases: an identity that reports
 * unauthenticated, or a master host that is set in settings while the master URL store holds no
 * URL, which counts as offline mode. If no master host is configured, the request passes.
 * ISettingsService must be registered; the store is looked up with GetService and is skipped if it
 * is absent.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Filters
{
    public class OnlineModeAuthorizationFilterAttribute : Attribute, IAsyncAuthorizationFilter
    {
        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            // A null Identity gives null here, not false, so such a request passes this check.
            if (context.HttpContext.User.Identity?.IsAuthenticated == false)
            {
                context.Result = new UnauthorizedResult("User token is not provided");
                return;
            }

            MasterUrlSetting masterUrlSetting = null;
            if (context.HttpContext.RequestServices.GetRequiredService(typeof(ISettingsService)) is ISettingsService settingsService)
            {
                masterUrlSetting = await settingsService.GetMasterUrl();
            }

            // With no master host configured, online mode is not enforced and Result stays unset.
            if (string.IsNullOrEmpty(masterUrlSetting?.Host))
            {
                return;
            }

            if (context.HttpContext.RequestServices.GetService(typeof(IMasterUrlStore)) is IMasterUrlStore masterUrlStore)
            {
                // A configured master host with an empty stored URL means offline mode; otherwise
                // Result stays unset and the request continues.
                if (string.IsNullOrEmpty(masterUrlStore.GetMasterUrl()))
                {
                    context.Result = new UnauthorizedResult("Access is not permitted in offline mode");
                }
            }
        }
    }
}
