/*
 * Reports which buttons were pressed, or which drawers were pushed by hand, on a device.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class ButtonPressedData : DeviceData
    {
        /// <summary>
        /// Each input has its own bit, so several can be reported at once; for example 0x05 means
        /// BUTTON_1_PRESSED and BUTTON_2_PRESSED.
        /// </summary>
        [System.Flags]
        public enum eButtonID : byte
        {
            BUTTON_1_PRESSED            = 0x01,
            DRAWER_1_PUSHED_MANUALLY    = 0x02,
            BUTTON_2_PRESSED            = 0x04,
            DRAWER_2_PUSHED_MANUALLY    = 0x08,
        }

        [DataMember]
        public eButtonID buttonID { get; set; }

        public ButtonPressedData(eDevice device) : base(device) { }
    }
}
