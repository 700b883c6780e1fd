using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Zebra CoreScanner SDK method input parameter container. Designed for easy serialization
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "inArgs", Namespace = "", IsNullable = false)]
    public class ScannerInArgs
    {
        /// <summary>
        /// Gets or sets the identifier of the scanner
        /// </summary>
        [XmlElement(ElementName = "scannerID")]
        [DefaultValue(0)]
        public int ScannerID { get; set; }

        /// <summary>
        /// Gets or sets the command arguments associated with this instance
        /// </summary>
        [XmlElement(ElementName = "cmdArgs")]
        public CmdArgs CmdArgs { get; set; }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="ScannerInArgs"/>.
        /// </summary>
        public override string ToString()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var serializer = new XmlSerializer(GetType());
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (var writer = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(writer, settings))
                {
                    serializer.Serialize(xmlWriter, this, ns);

                    return writer.ToString();
                }
            }
        }
    }
}
