/*
 * Data shapes for a three-axis coordinate that works with any value type, plus a float version for
 * callers needing a non-generic type.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Models
{
    [ExcludeFromCodeCoverage]
    public class Position<T> where T : struct
    {
        public T X { get; set; }
        public T Y { get; set; }
        public T Z { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class FloatPosition : Position<float>
    {
    }
}
