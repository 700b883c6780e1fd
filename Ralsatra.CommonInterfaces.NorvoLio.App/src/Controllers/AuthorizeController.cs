/*
 * Marker base class that adds the Authorize requirement to every controller deriving from it.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [ExcludeFromCodeCoverage]
    [Authorize]
    public class AuthorizeController : BaseController
    {
    }
}
