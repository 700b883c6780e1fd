/*
 * Adds a ReverseEndianness flag to the indexed memory settings; it is false when absent.
 */
using Newtonsoft.Json;
using System;

namespace Talbetra.Flash.Driver.Memory
{
    public class EEPROMSetting : IndexedMemorySetting
    {
        public bool ReverseEndianness
        {
            get; set;
        }
    }
}
