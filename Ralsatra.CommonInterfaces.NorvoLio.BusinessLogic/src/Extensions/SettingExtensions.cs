using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions
{
    public static class SettingExtensions
    {
        /// <summary>
        /// The value as a number; 0 when missing or not a number.
        /// </summary>
        public static int ToIntValue(this Setting setting)
        {
            return int.TryParse(setting?.Value, out var value) ? value : 0;
        }

        /// <summary>
        /// The value as a flag; false when missing or not a flag.
        /// </summary>
        public static bool ToBoolValue(this Setting setting)
        {
            return bool.TryParse(setting?.Value, out var value) && value;
        }
    }
}
