/*
 * Describes one key format: its name and display settings, the reader and Wiegand types it applies
 * to, where the facility, token and issue fields start and how long each is, and which parity
 * flags are set.
 */
namespace SGRAdminReaderLIB
{
    public interface ISGRKeyFormat {
        /// <summary>
        /// Taken from the formatID argument of StaticKeyFormats.Create, which defaults to 0.
        /// </summary>
        int FormatID {
            get;
        }
        string Name {
            get;
            set;
        }
        string NameLangID {
            get;
        }
        string Description {
            get;
            set;
        }
        bool DisplayInDecimal {
            get;
            set;
        }
        eReaderTypeID ReaderTypeID {
            get;
            set;
        }
        eWiegandSubTypeID WiegandSubtypeID {
            get;
            set;
        }
        eStaticKeyFormatID StaticKeyFormatID {
            get;
            set;
        }
        /// <summary>
        /// In the built-in formats every field fits inside this length; for example, the universal
        /// Wiegand format has 26, with the token at 10 for 16 ending exactly at 26.
        /// </summary>
        int TotalLength {
            get;
            set;
        }
        int FacilityStart {
            get;
            set;
        }
        int FacilityLength {
            get;
            set;
        }
        int TokenStart {
            get;
            set;
        }
        int TokenLength {
            get;
            set;
        }
        int IssueStart {
            get;
            set;
        }
        int IssueLength {
            get;
            set;
        }
        bool ParityEvenPresent {
            get;
            set;
        }
        bool ParityOddPresent {
            get;
            set;
        }
    }
}
