/*
 * Read-only view of a plate's JSON text and its user name.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Plate
{
    public interface IFlashPlateInfoParamHelper
    {
        string UserName { get; }

        string GetJsonString();
    }
}
