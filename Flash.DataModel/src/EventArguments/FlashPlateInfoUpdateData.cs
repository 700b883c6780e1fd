/*
 * Payload that places a plate's info at a drawer and slot. The JsonProperty names fix camel-case
 * keys whatever the serializer's naming settings are.
 */
using Flash.DataModel.Suite;
using Newtonsoft.Json;

namespace Flash.DataModel.EventArguments
{
    public class FlashPlateInfoUpdateData
    {
        #region Properties

        [JsonProperty("drawerId")]
        public int DrawerId { get; set; }

        [JsonProperty("slotIndex")]
        public int SlotIndex { get; set; }

        [JsonProperty("flashPlateInfo")]
        public FlashPlateInfo FlashPlateInfo { get; set; }

        #endregion Properties
    }
}
