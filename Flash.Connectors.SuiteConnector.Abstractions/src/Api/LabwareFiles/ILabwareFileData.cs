/*
 * Labware file as a read-only name paired with its content string.
 */
namespace Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles
{
    public interface ILabwareFileData
    {
        string FileName { get; }
        string FileContent { get; }
    }
}
