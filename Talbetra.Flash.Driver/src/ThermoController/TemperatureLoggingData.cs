/*
 * A mutable record holding one thermal sample; record semantics make two samples with equal
 * property values compare equal.
 */
namespace Talbetra.Flash.Driver.ThermoController;

public record TemperatureLoggingData
{
    /// <summary>
    /// Being a byte, this counter holds only values from 0 to 255.
    /// </summary>
    public byte DutyCounter { get; set; }
    public string Device { get; set; }
    public uint DutyMinutes { get; set; }
    public float TemperatureL0 { get; set; }
    public float TemperatureL1 { get; set; }
    public float TemperatureL2 { get; set; }
    public float TemperatureR0 { get; set; }
    public float TemperatureR1 { get; set; }
    public float TemperatureR2 { get; set; }
    public float TemperatureAmbient { get; set; }
    public float TemperatureHeatsink { get; set; }
}
