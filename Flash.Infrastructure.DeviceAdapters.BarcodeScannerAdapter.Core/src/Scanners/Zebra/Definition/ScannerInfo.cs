using System.ComponentModel;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Zebra CoreScanner SDK scanner information container. Designed for easy serialization
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "scanner")]
    public class ScannerInfo
    {
        /// <summary>
        /// Gets or sets the date of manufacture
        /// </summary>
        [XmlElement(ElementName = "DoM")]
        public string DoM { get; set; }

        /// <summary>
        /// Gets or sets a string holding firmware version
        /// </summary>
        [XmlElement(ElementName = "firmware")]
        public string Firmware { get; set; }

        /// <summary>
        /// Gets or sets the scanner identifier
        /// </summary>
        [XmlElement(ElementName = "scannerID")]
        public int ScannerID { get; set; }

        /// <summary>
        /// Gets or sets the globally unique identifier
        /// </summary>
        [XmlElement(ElementName = "GUID")]
        public string? GUID { get; set; }

        /// <summary>
        /// Gets or sets a string holding USB vendor identifier
        /// </summary>
        [XmlElement(ElementName = "VID")]
        public string VID { get; set; }

        /// <summary>
        /// Gets or sets a string holding USB product identifier
        /// </summary>
        [XmlElement(ElementName = "PID")]
        public string PID { get; set; }

        /// <summary>
        /// Gets or sets a string model of hardware identifier
        /// </summary>
        [XmlElement(ElementName = "modelnumber")]
        public string ModelNumber { get; set; }

        /// <summary>
        /// Gets or sets the serial number of hardware
        /// </summary>
        [XmlElement(ElementName = "serialnumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of USB communication to host
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Get the USB variation of this scanner
        /// </summary>
        /// <returns><see cref="CoreScannerUsbHost.HostVariant"/> of this scanner.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the <see cref="Type"/> property value is null.</exception>
        /// <exception cref="InvalidOperationException">Thrown when the <see cref="Type"/> property value cannot be parsed into <see cref="CoreScannerUsbHost.HostVariant"/>.</exception>
        public CoreScannerUsbHost.HostVariant GetUsbHostVariant()
        {
            if (Type == null)
            {
                throw new InvalidOperationException($"Unable to get USB Host Variant, 'Type' property string is null.");
            }

            var variantParsed = Enum.TryParse(Type, ignoreCase: true, out CoreScannerUsbHost.HostVariant variant);

            if (!variantParsed)
            {
                throw new InvalidOperationException($"'{Type}' is not a valid code for USB Host Variant");
            }

            return variant;
        }
    }
}
