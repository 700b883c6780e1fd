/*
 * Describes one scanner attribute as id, datatype and value elements; SetAttribute fills it with a
 * numeric id, a one-character type code such as F or B, and a value turned into a string.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName="attribute")]
    public class Attribute {
        [XmlElement(ElementName="id")]
        public int Id { get; set; }
        [XmlElement(ElementName="datatype")]
        public string DataType { get; set; }
        [XmlElement(ElementName="value")]
        public string Value { get; set; }
    }
}
