/*
 * Supplies the current time through an interface, so different implementations can provide it.
 */
using System;

namespace Talbetra.Flash.Common
{
    public interface IDateTime
    {
        DateTime Now { get; }
    }
}
