namespace Talbetra.Flash.Driver.Sensor;

public enum SensorError
{
    ReadError,
    ReadOutValueError,
    COMMUNICATION_ERROR,
    INCORRECT_READING,
}
