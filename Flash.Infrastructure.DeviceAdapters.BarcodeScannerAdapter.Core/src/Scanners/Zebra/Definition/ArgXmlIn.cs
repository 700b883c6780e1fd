/*
 * Input form of the arg-xml element inside cmdArgs, carrying one attribute list that SetAttribute
 * fills when it writes a scanner attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "arg-xml")]
    public class ArgXmlIn
    {
        [XmlElement(ElementName = "attrib_list")]
        public AttributeList AttributeList { get; set; }
    }
}
