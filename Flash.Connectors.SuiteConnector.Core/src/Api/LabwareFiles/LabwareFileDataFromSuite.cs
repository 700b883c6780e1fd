/*
 * Describes one labware file as it is read from JSON: "name" maps to FileName, and "content"
 * arrives as base64 and is stored here as decoded UTF-8 text.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Api.LabwareFiles
{
	internal sealed class LabwareFileDataFromSuite : ILabwareFileData
	{
		[JsonProperty("name")]
		public string? FileName { get; init; }

		[JsonProperty("content")]
		[JsonConverter(typeof(Base64JsonConverter))]
		public string? FileContent { get; init; }

		/// <inheritdoc/>
		public override string? ToString() => FileName;
	}
}
