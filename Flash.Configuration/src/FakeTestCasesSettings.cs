/*
 * Holds a required list of FlashPlateInfo entries; the JSON must contain the list, though the list
 * may be empty.
 */
using Flash.Common.Configuration;
using Flash.DataModel.Suite;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class FakeTestCasesSettings : ConfigJson<FakeTestCasesSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public List<FlashPlateInfo> PlateInfos { get; set; }
    }
}
