/*
 * Shared base for the API controllers. It adds the api/v1/[controller] and api/[controller] route
 * templates and runs model validation before each action.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [ApiController]
    [ModelValidationFilter]
    [Route("api/v1/[controller]")]
    [Route("api/[controller]")]
    [ApiVersion("1.0")]
    public class BaseController : ControllerBase
    {
    }
}
