/*
 * Immutable time span whose From is never later than To. Equal values are allowed and give a
 * zero-length range.
 */
using System;

namespace Flash.DataModel.SupportPackages
{
    public sealed class DateTimeRange
    {
        public DateTimeRange(DateTime from, DateTime to)
        {
            if (from > to)
            {
                throw new ArgumentException(
                    $"The '{from}' parameter cannot be greater than the '{to}' parameter.", nameof(from));

            }
            // Both ends must share DateTime.Kind, since comparison ignores Kind. So a UTC and a
            // local value are rejected even if they name the same instant.
            if (from.Kind != to.Kind)
            {
                throw new ArgumentException(
                    $"The '{from}' and the '{to}' parameters must be of the same kind ({nameof(DateTime)}.{nameof(DateTime.Kind)}).");
            }

            From = from;
            To = to;
        }
        public DateTime From { get; }
        public DateTime To { get; }
        public override string ToString()
        {
            return $"{From} -- {To}";
        }
    }
}
