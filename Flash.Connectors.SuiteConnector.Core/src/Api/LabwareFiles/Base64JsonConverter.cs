/*
 * Converts a string between base64 text in JSON and plain UTF-8 text in .NET.
 */
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Api.LabwareFiles
{
	/// <summary>
	/// This class serves for base64 decoding of json property to UTF-8 string.
	/// </summary>
	public sealed class Base64JsonConverter : JsonConverter
	{
		/// <summary>
		/// Accepts every type, so it relies on being attached with an attribute to string
		/// properties.
		/// </summary>
		public override bool CanConvert(Type objectType) => true;

		public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			string? data = (string?)reader.Value;
			if (data == null) return null;
			// Throws FormatException for text that is not valid base64; for example, "aGk="
			// becomes the bytes 0x68 0x69 and reads back as "hi".
			var bytes = Convert.FromBase64String(data);
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			var bytes = System.Text.Encoding.UTF8.GetBytes((string)value!);
			writer.WriteValue(Convert.ToBase64String(bytes));
		}
	}
}
