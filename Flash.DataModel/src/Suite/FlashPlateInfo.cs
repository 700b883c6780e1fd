/*
 * Defines the JSON form of a plate record, with camelCase wire names fixed by JsonProperty
 * attributes. Run steps pass through PlateTaskJsonConverter, which picks each step's concrete type
 * from its fields and orders the steps by index. PlateStatus and the source type are written as
 * enum names.
 */
using System;
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.DataModel.Suite
{
    public class FlashPlateInfo
    {
        [JsonProperty("expirationDate")] public DateTime ExpirationDate { get; set; }

        [JsonProperty("modificationDate")] public DateTime ModificationDate { get; set; }

        [JsonProperty("status")] public FlashPlateStatus Status { get; set; }

        [JsonProperty("source")] public FlashUuidSource Source { get; set; }

        [JsonProperty("progress")] public float Progress { get; set; }

        [JsonProperty("numberOfColumns")] public int NumberOfColumns { get; set; }

        [JsonProperty("numberOfRows")] public int NumberOfRows { get; set; }

        [JsonProperty("remainingTime")] public int RemainingTime { get; set; }

        [JsonProperty("runPriority")] public int RunPriority { get; set; }

        /// <summary>
        /// On read, the steps come back sorted by Index; a repeated index or an unclassifiable step
        /// throws ArgumentException, which fails the whole plate.
        /// </summary>
        [JsonProperty("dpcrRunSteps")]
        [JsonConverter(typeof(PlateTaskJsonConverter))]
        public List<RunStepBase> DpcrRunSteps { get; set; }

        [JsonProperty("plateStatus")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PlateState PlateStatus { get; set; }

        [JsonProperty("errorStatus")]
        public ServiceResponseCode ErrorStatus { get; set; }

        [JsonProperty("barcode")] public string Barcode { get; set; }

        [JsonProperty("description")] public string Description { get; set; }

        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("plateType")] public string PlateType { get; set; }

        [JsonProperty("runBy")] public string RunBy { get; set; }

        [JsonProperty("uuid")] public string Uuid { get; set; }

        /// <summary>
        /// Starts as an empty list, so a record whose JSON omits plateOwners still has a non-null
        /// collection.
        /// </summary>
        [JsonProperty("plateOwners")] public IList<PlateOwner> PlateOwners { get; set; } = new List<PlateOwner>();
    }

    /// <summary>
    /// Neither property has a JsonProperty attribute, so their JSON names are the C# names as they
    /// stand.
    /// </summary>
    public class FlashUuidSource
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public FlashUuidSourceType SourceType { get; set; }

        public string SourceId { get; set; }
    }
}
