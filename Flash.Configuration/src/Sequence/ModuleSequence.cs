/*
 * Models an XML sequence file as an array of step objects and turns it back into indented,
 * BOM-free UTF-8 XML text. Sequence is the common base that carries a step name. Each concrete
 * step type must be listed on the array for XmlSerializer to read or write it. SequenceFileName is
 * excluded from the XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace Flash.Configuration.Sequence
{
    [Serializable]
    [XmlType("SequenceFile")]
    public class ModuleSequence
    {
        /// <summary>
        /// Each listed type is written as its own element named after its XML type, so
        /// SequenceMotorMove appears as SequenceMove. A step of an unlisted derived type cannot be
        /// serialized in this array.
        /// </summary>
        [XmlArrayItem(typeof(Sequence))]
        [XmlArrayItem(typeof(SequenceArmMove))]
        [XmlArrayItem(typeof(SequenceMultiAxisArmMove))]
        [XmlArrayItem(typeof(SequenceMotorMove))]
        [XmlArrayItem(typeof(SequenceMotorStop))]
        [XmlArrayItem(typeof(SequenceTwoStateMove))]
        [XmlArrayItem(typeof(SequenceWait))]
        [XmlArrayItem(typeof(SequenceIterativeWait))]
        [XmlArrayItem(typeof(SequenceScannerStartStopScanning))]
        [XmlArrayItem(typeof(SequenceMotorUnconditionalMove))]
        [XmlArrayItem(typeof(SequenceStartPress))]
        [XmlArrayItem(typeof(SequenceStopPress))]
        [XmlArrayItem(typeof(SequenceMotorHome))]
        [XmlArrayItem(typeof(SequenceMovePlateConditional))]
        [XmlArrayItem(typeof(SequenceMovePlateUnConditional))]
        [XmlArrayItem(typeof(SequenceMotorHomePlateConditional))]
        public Sequence[]? Sequences { get; set; }

        [XmlIgnore]
        public string? SequenceFileName { get; set; }

        public override string ToString()
        {
            // A null array reports a count of zero, e.g. "a.xml (0)".
            var count = Sequences?.Length ?? 0;
            return $"{SequenceFileName} ({count})";
        }

        public string ToUtf8NoBomString()
        {
            var serializer = new XmlSerializer(typeof(ModuleSequence));
            using var stream = new MemoryStream();
            // Passing UTF8Encoding(false) keeps the byte-order mark out of the stream, so the
            // decoded string does not start with U+FEFF. Output is indented with one tab per
            // level.
            using var writer = new XmlTextWriter(stream, new UTF8Encoding(false)) 
                               { Formatting = Formatting.Indented, Indentation = 1, IndentChar = '\t' };
            serializer.Serialize(writer, this);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    [Serializable]
    public class Sequence
    {
        public string? Name { get; set; }
    }
}
