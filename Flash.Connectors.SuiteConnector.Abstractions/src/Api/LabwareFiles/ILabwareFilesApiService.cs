/*
 * Contract for fetching labware files asynchronously as a read-only list.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles
{
    public interface ILabwareFilesApiService
    {
        Task<IReadOnlyList<ILabwareFileData>> GetLabwareFilesAsync();
    }
}
