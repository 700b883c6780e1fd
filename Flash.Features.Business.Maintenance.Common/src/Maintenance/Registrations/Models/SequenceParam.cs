/*
 * Pairs a module name with a sequence name as plain strings that are not validated and may be
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Models
{
    [ExcludeFromCodeCoverage]
    public class SequenceParam
    {
        public string ModuleName { get; set; }
        public string SequenceName { get; set; }
    }
}
