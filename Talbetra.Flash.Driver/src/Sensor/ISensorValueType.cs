using System;
using Talbetra.Flash.Driver.Diagnostics;

namespace Talbetra.Flash.Driver.Sensor;

/// <summary>
/// A sensor giving readings of type <typeparamref name="T"/>.
/// </summary>
public interface ISensorValueType<T>
{
    event EventHandler<T> ReadingChanged;

    T GetCurrentReading();

    /// <summary>
    /// The current reading as a number (for a presence sensor 1 = detected).
    /// </summary>
    double GetCurrentReadingValue() => Convert.ToDouble(GetCurrentReading());

    SensorDiagnosticInfo GetDiagnosticInfo();
}
