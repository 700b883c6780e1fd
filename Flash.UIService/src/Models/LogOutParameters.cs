/*
 * Log-out request model that carries a single OnUserDemand flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.UIService.Models
{
    [ExcludeFromCodeCoverage]
    public class LogOutParameters
    {
        public bool OnUserDemand { get; set; }
    }
}
