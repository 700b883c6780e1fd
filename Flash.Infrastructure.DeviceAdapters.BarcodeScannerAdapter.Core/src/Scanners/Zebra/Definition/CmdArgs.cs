/*
 * Argument block of a scanner command, serialized as cmdArgs with optional arg-xml, arg-string,
 * arg-int and arg-bool children. XML serialization ignores ArgBool itself and writes it through
 * ArgBooleanUppercase, one arg-bool element per value, so [false, true] becomes FALSE and TRUE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "cmdArgs")]
    public class CmdArgs
    {
        [XmlElement(ElementName = "arg-xml")]
        public ArgXmlIn ArgXmlIn { get; set; }

        [XmlIgnore()]
        public List<bool> ArgBool { get; set; }

        [XmlElement(ElementName = "arg-string")]
        public string ArgString { get; set; }

        [XmlElement(ElementName = "arg-int")]
        public List<string> ArgInt { get; set; }

        [XmlElement(ElementName = "arg-bool")]
        public List<string> ArgBooleanUppercase =>
            ArgBool?.Select(b => b.ToString().ToUpper()).ToList();
    }
}
