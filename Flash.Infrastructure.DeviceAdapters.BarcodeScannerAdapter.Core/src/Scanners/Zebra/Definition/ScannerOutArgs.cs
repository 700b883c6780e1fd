using System.ComponentModel;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Zebra CoreScanner SDK method return value container. Designed for easy serialization
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "outArgs", Namespace = "", IsNullable = false)]
    public class ScannerOutArgs
    {
        /// <summary>
        /// Gets or sets the identifier of the scanner
        /// </summary>
        [XmlElement(ElementName = "scannerID")]
        public int ScannerID { get; set; }

        /// <summary>
        /// Gets or sets the returned XML
        /// </summary>
        [XmlElement(ElementName = "arg-xml")]
        public ArgXmlOut? ArgXmlOut { get; set; }

        /// <summary>
        /// Deserialize a XML to instance of <see cref="ScannerOutArgs"/>
        /// </summary>
        /// <param name="xml">Source XML</param>
        /// <returns>New instance of <see cref="ScannerOutArgs"/> with populated fields.</returns>
        public static ScannerOutArgs FromXml(string xml)
        {
            using (var stringReader = new StringReader(xml))
            {
                var serializer = new XmlSerializer(typeof(ScannerOutArgs));
                object? content = serializer.Deserialize(stringReader);
                var outsideInstance = (ScannerOutArgs)content;

                return outsideInstance;
            }
        }
    }
}
