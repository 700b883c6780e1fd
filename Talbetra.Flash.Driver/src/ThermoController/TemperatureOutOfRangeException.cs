/*
 * Exception thrown when a requested temperature or ramp rate falls outside the configured limits.
 */
using System;

namespace Talbetra.Flash.Driver.ThermoController
{
    public class TemperatureOutOfRangeException : Exception
    {
        public TemperatureOutOfRangeException(string message) : base(message) { }
    }

}
