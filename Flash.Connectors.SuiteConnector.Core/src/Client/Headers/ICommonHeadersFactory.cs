namespace Flash.Connectors.SuiteConnector.Core.Client.Headers;

internal interface ICommonHeadersFactory
{
    ICommonHeaders GetHeaderImplementation(string name);
}
