/*
 * Describes one key code layout: reader type, Wiegand subtype, total bit length, where the
 * facility, token and issue fields start and how long they are, which parity bits exist and
 * whether fields show in decimal.
 */
using System.Xml.Serialization;

namespace SGRAdminReaderLIB
{
    public class KeyFormat : ISGRKeyFormat, System.ICloneable
    {
        [XmlElement]
        public int FormatID { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string NameLangID { get; set; }

        [XmlElement]
        public string Description { get; set; }

        [XmlElement]
        public bool DisplayInDecimal { get; set; }

        [XmlElement]
        public eReaderTypeID ReaderTypeID { get; set; }

        [XmlElement]
        public eWiegandSubTypeID WiegandSubtypeID { get; set; }

        [XmlElement]
        public eStaticKeyFormatID StaticKeyFormatID { get; set; }

        [XmlElement]
        public int TotalLength { get; set; }

        /// <summary>
        /// Starts count from 1 across the whole frame, leading parity bits included; a length of
        /// zero marks a field unused.
        /// </summary>
        [XmlElement]
        public int FacilityStart { get; set; }

        [XmlElement]
        public int FacilityLength { get; set; }

        [XmlElement]
        public int TokenStart { get; set; }

        [XmlElement]
        public int TokenLength { get; set; }

        [XmlElement]
        public int IssueStart { get; set; }

        [XmlElement]
        public int IssueLength { get; set; }

        [XmlElement]
        public bool ParityEvenPresent { get; set; }

        [XmlElement]
        public bool ParityOddPresent { get; set; }



        public override string ToString()
        {
            return "-- unset --";
        }

        public object Clone()
        {
            // A shallow copy suffices because every property is a value type or an immutable
            // string.
            return this.MemberwiseClone();
        }
    }
}
