using System;
using System.ComponentModel;
using Talbetra.Flash.Common.Logger;

namespace Flash.Module.Drawer
{
    public class PlateDistanceMeasurements
    {
        [Description("Actually scanned ToF value")]
        private double? _currentReadingValue;
        [Description("Base value ToF which will be compared to actually scanned ToF value. \n    If no lastReadingValue, currentReadingValue is assigned to lastReadingValue")]
        private double? _lastReadingValue;

        private readonly ICSWLogger _logger;
        private readonly string _slotShort;

        public PlateDistanceMeasurements(int drawerId, int slotIndex, ICSWLogger logger)
        {
            _logger = logger;
            _slotShort = $"D{drawerId}S{slotIndex}";
        }

        /// <summary>
        /// <para> Returns <strong> null </strong> if there are no values to compare. Returns <strong> false </strong> if plate presence didn't change, otherwise <strong> true </strong> and <strong> plateState </strong> </para>
        /// <para>  <strong> plateState </strong> tells if plate in slot or not </para>
        /// </summary>
        public bool? CalculatePlateChange(double tofThreshold, out bool plateState)
        {
            plateState = false;

            _logger.LogDebug($"{_slotShort}, values: afterAction {_currentReadingValue:N}; base {_lastReadingValue:N}; tofThreshold: {tofThreshold};");

            // If there is no values return;
            if (!_lastReadingValue.HasValue || !_currentReadingValue.HasValue) return null;
            // See if plate is present;
            if (_currentReadingValue <= _lastReadingValue - tofThreshold)
            {
                plateState = true;
                
                _logger.LogDebug($"{_slotShort}, status changed. Plate present: {plateState}");
                return true;
            }
            // See if plate was moved away; 
            if (_currentReadingValue >= _lastReadingValue + tofThreshold)
            {
                plateState = false;
                
                _logger.LogDebug($"{_slotShort}, status changed. Plate present: {plateState}");
                return true;
            }
            // Plate presence didnt changed;
            if (Math.Abs(_lastReadingValue.Value - _currentReadingValue.Value) <= tofThreshold)
            {
                _logger.LogDebug($"{_slotShort}, status didn't changed");
                return false;
            }

            return null;
        }

        /// <summary>
        /// Clear values;
        /// </summary>
        public void ClearValues()
        {
            _logger.LogDebug($"{_slotShort}, values before clear: afterAction {_currentReadingValue:N}; base {_lastReadingValue:N};");
            _currentReadingValue = _lastReadingValue = null;
        }

        /// <summary>
        /// <para> If <strong> lastReadingValue </strong> is null - set to <strong> lastReadingValue </strong> </para> 
        /// <para> Else - set <strong> currentReadingValue </strong> </para>
        /// </summary>
        public void SetValue(double value)
        {
            _logger.LogDebug($"{_slotShort}, values before set: afterAction {_currentReadingValue:N}; base {_lastReadingValue:N}; newValue {value:N}");
            if (!_lastReadingValue.HasValue)
            {
                _lastReadingValue = value;
            }
            else _currentReadingValue = value;
        }
    }
}
