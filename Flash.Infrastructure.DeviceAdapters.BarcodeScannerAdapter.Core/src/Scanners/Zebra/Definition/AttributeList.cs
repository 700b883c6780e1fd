/*
 * Wraps exactly one Attribute in an attrib_list element, so each attribute-set command built from
 * it carries a single attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName="attrib_list")]
    public class AttributeList {
        [XmlElement(ElementName="attribute")]
        public Attribute Attribute { get; set; }
    }
}
