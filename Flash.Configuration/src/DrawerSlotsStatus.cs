/*
 * Per-slot boolean status keyed by integer slot. The constructor sets the override flag to true
 * for every instance, including those Json.NET creates.
 */
using Flash.Common.Configuration;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class DrawerSlotsStatus : ConfigJson<DrawerSlotsStatus>
    {
        public DrawerSlotsStatus()
        {
            SetCanOverrideFile(true);
        }

        [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
        public Dictionary<int, bool> SlotsStatus { get; set; }
    }
}
