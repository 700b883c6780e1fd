/*
 * Names shared across the software: service identifiers whose Description holds a lowercase
 * service name, the config, log and storage directory names, and display names for four plate
 * types keyed by short codes.
 */
using System.ComponentModel;

namespace Flash.Common
{
    public static class GlobalConstants
    {
        public enum FlashServices
        {
            [Description("flashmain")] FlashMain,

            [Description("norvolio")] NorvoLio,

            [Description("boot-nand")] Boot_Nand,

            [Description("boot-reset")] Boot_Reset
        }

        public static class Directories
        {
            public const string CONFIG = "Config";

            public const string LOGS = "Logs";

            public const string STORAGE = "Storage";
        }

        public static class PlateTypes
        {
            public const string N01_26K24W = "Nanoplate 26K 24-well";

            public const string N02_85K96W = "Nanoplate 8.5K 96-well";

            public const string N03_85K24W = "Nanoplate 8.5K 24-well";

            public const string N04_26K8W = "Nanoplate 26K 8-well";
        }
    }
}
