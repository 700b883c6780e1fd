using Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles;

namespace Flash.Connectors.SuiteConnector.Core.Api.LabwareFiles
{
	/// <summary>
	/// Always returns an empty list wrapped in an already completed task, so callers see no labware
	/// files and no request is made.
	/// </summary>
	internal sealed class LabwareFilesSimulationApiService : ILabwareFilesApiService
	{
		public Task<IReadOnlyList<ILabwareFileData>> GetLabwareFilesAsync()
		{
			return Task.FromResult<IReadOnlyList<ILabwareFileData>>(Array.Empty<ILabwareFileData>());
		}
	}
}
