/*
 * Builds the three built-in key formats and recognises them again by language ID. Create picks a
 * builder from the static ID, and each builder fills every field with fixed values plus the
 * caller's formatID. Identify maps the language-ID strings that those builders set back to static
 * IDs, so Identify(Create(x)) returns x for each of the three.
 */
namespace SGRAdminReaderLIB
{
    public static class StaticKeyFormats
    {
        /// <summary>
        /// Returns null for None or any value the switch does not list, so callers must check the
        /// result before using it.
        /// </summary>
        public static KeyFormat Create(eStaticKeyFormatID staticKeyFormatID, int formatID = 0)
        {
            KeyFormat keyFormat = null;
            switch (staticKeyFormatID)
            {
                case eStaticKeyFormatID.PACProximity:
                    keyFormat = CreatePACProximity(formatID);
                    break;
                case eStaticKeyFormatID.WiegandUniversal:
                    keyFormat = CreateWiegandUniversal(formatID);
                    break;
                case eStaticKeyFormatID.OneProxSmart:
                    keyFormat = CreateOneProxSmart(formatID);
                    break;
            }            
            return keyFormat;
        }

        /// <summary>
        /// Keys on NameLangID rather than Name, because the builders leave Name null and an edited
        /// name must not change the result. An unknown or null language ID gives None.
        /// STR_KEY_FORMAT_PAC_16 maps to OneProxSmart, which matches the ID that its builder sets.
        /// </summary>
        public static eStaticKeyFormatID Identify(ISGRKeyFormat keyFormat)
        {
            eStaticKeyFormatID formatID = eStaticKeyFormatID.None;
            switch (keyFormat.NameLangID)
            {
                case "STR_KEY_FORMAT_PAC_8":
                    formatID = eStaticKeyFormatID.PACProximity;
                    break;
                case "STR_KEY_FORMAT_PAC_16":
                    formatID = eStaticKeyFormatID.OneProxSmart;
                    break;
                case "STR_KEY_FORMAT_WIEGAND_UNIVERSAL":
                    formatID = eStaticKeyFormatID.WiegandUniversal;
                    break;
            }
            return formatID;
        }

        /// <summary>
        /// Eight positions, all of them token, with no facility, issue or parity fields, shown in
        /// hexadecimal.
        /// </summary>
        static KeyFormat CreatePACProximity(int formatID)
        {
            KeyFormat keyFormat = new KeyFormat
            {
                FormatID = formatID,
                Name = null,
                NameLangID = "STR_KEY_FORMAT_PAC_8",
                Description = "Standard PAC proximity reader format",
                DisplayInDecimal = false,
                ReaderTypeID = eReaderTypeID.PACProximityReader,
                WiegandSubtypeID = eWiegandSubTypeID.CustomWiegand,
                StaticKeyFormatID = eStaticKeyFormatID.PACProximity,
                TotalLength = 8,
                FacilityStart = 0,
                FacilityLength = 0,
                TokenStart = 0,
                TokenLength = 8,
                IssueStart = 0,
                IssueLength = 0,
                ParityEvenPresent = false,
                ParityOddPresent = false
            };
            return keyFormat;
        }

        /// <summary>
        /// Same layout and reader type as the PAC proximity format, but 16 long.
        /// </summary>
        static KeyFormat CreateOneProxSmart(int formatID)
        {
            KeyFormat keyFormat = new KeyFormat
            {
                FormatID = formatID,
                Name = null,
                NameLangID = "STR_KEY_FORMAT_PAC_16",
                Description = "Standard OneProx Smart card format",
                DisplayInDecimal = false,
                ReaderTypeID = eReaderTypeID.PACProximityReader,
                WiegandSubtypeID = eWiegandSubTypeID.CustomWiegand,
                StaticKeyFormatID = eStaticKeyFormatID.OneProxSmart,
                TotalLength = 16,
                FacilityStart = 0,
                FacilityLength = 0,
                TokenStart = 0,
                TokenLength = 16, 
                IssueStart = 0,
                IssueLength = 0,
                ParityEvenPresent = false,
                ParityOddPresent = false
            };
            return keyFormat;
        }

        /// <summary>
        /// Twenty-six positions, with positions 0 and 1 left outside any field. The facility field
        /// covers 2 to 9 and the token covers 10 to 25, so 2 + 8 + 16 = 26 fills the length
        /// exactly. Both parity flags are set and the value is shown in decimal.
        /// </summary>
        static KeyFormat CreateWiegandUniversal(int formatID)
        {
            KeyFormat keyFormat = new KeyFormat
            {
                FormatID = formatID,
                Name = null,
                NameLangID = "STR_KEY_FORMAT_WIEGAND_UNIVERSAL",
                Description = "Default Wiegand format",
                DisplayInDecimal = true,
                ReaderTypeID = eReaderTypeID.Wiegand_2601_format,
                WiegandSubtypeID = eWiegandSubTypeID.UniversalWiegand,
                StaticKeyFormatID = eStaticKeyFormatID.WiegandUniversal,
                TotalLength = 26,
                FacilityStart = 2,
                FacilityLength = 8,
                TokenStart = 10,
                TokenLength = 16,
                IssueStart = 0,
                IssueLength = 0,
                ParityEvenPresent = true,
                ParityOddPresent = true
            };
            return keyFormat;
        }
    }
}
