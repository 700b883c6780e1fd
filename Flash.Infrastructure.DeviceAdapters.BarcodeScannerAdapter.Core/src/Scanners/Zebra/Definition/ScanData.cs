/*
 * Holds one barcode payload from a scanner event as XML elements. ToString renders it back to XML,
 * and Decode turns the space-separated hex byte list in DataLabel into ASCII text.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    [Serializable()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName="scandata")]
    public class ScanData {
        [XmlElement(ElementName="modelnumber")]
        public string ModelNumber { get; set; }
        [XmlElement(ElementName="serialnumber")]
        public string SerialNumber { get; set; }
        [XmlElement(ElementName="GUID")]
        public string Guid { get; set; }
        [XmlElement(ElementName="datatype")]
        public string DataType { get; set; }
        [XmlElement(ElementName="datalabel")]
        public string DataLabel { get; set; }
        [XmlElement(ElementName="rawdata")]
        public string RawData { get; set; }

        public override string ToString()
        {
            // StringWriter reports UTF-16, so the XML declaration written here names utf-16.
            using var sw = new StringWriter();
            var ser = new XmlSerializer(GetType());
            ser.Serialize(sw, this);
            return sw.ToString();
        }

        public string Decode()
        {
            if (string.IsNullOrEmpty(DataLabel)) return string.Empty;
            var tokens = DataLabel.Trim().Split();
            // Each token is parsed as hex after a lowercase 0x prefix is stripped, so "0x41 0x42"
            // gives bytes 65 and 66 and then "AB"; a token that is not hex throws FormatException,
            // which EventBarcodeHandler catches.
            var bytes = tokens.Select(token => byte.Parse(token.StartsWith("0x") ? token[2..] : token, System.Globalization.NumberStyles.HexNumber)).ToArray();
            var decode = Encoding.ASCII.GetString(bytes);
            return decode;
        }
    }
}
