namespace Flash.DataModel.Service;

/// <summary>
///     Suite URL options: the port number, the host and the instrument path, i.e. the path part of the URL
///     without its leading slash.
/// </summary>
public class SuiteConfiguration
{
    public int PortNumber { get; init; }

    public string Host { get; init; }

    public string InstrumentPath { get; init; }
}
