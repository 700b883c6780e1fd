namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Zebra CoreScanner SDK scanner enumeration container. Designed for easy serialization
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "scanners", Namespace = "", IsNullable = false)]
    public class Scanners
    {
        /// <summary>
        /// Gets or sets the list of information about enumerated scanners
        /// </summary>
        [XmlElement(ElementName = "scanner")]
        public List<ScannerInfo>? ScannerInfos { get; set; }

        /// <summary>
        /// Deserialize a XML to instance of <see cref="Scanners"/>
        /// </summary>
        /// <param name="xml">Source XML</param>
        /// <returns>New instance of <see cref="Scanners"/> with populated fields.</returns>
        public static Scanners FromXml(string xml)
        {
            using (var stringReader = new StringReader(xml))
            {
                var serializer = new XmlSerializer(typeof(Scanners));
                object? content = serializer.Deserialize(stringReader);
                var outsideInstance = (Scanners)content;

                return outsideInstance;
            }
        }
    }
}
