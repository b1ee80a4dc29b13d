/*
 * Splits a hex key code string into facility, token and issue parts held in a KeyCodeParts.
 * Analyse is the entry point. PAC64 codes need a key format: they are cut either as a plain hex
 * value or, for Wiegand formats, as bit fields placed by the format's start, length and parity
 * settings. Every other token type takes a fixed path that tests bit 23 and unscrambles.
 * ExtractField and ConstructMask do the bit work, and DisplayHexOrDec writes each field in the
 * base the format asks for.
 */
namespace SGRAdminReaderLIB
{
    public static class KeyCodeAnalyser
    {
        internal static KeyCodeParts Analyse(string basicTokenCode, eSGRBasicTokenType basicTokenType, ISGRKeyFormat requiredFormat)
        {
            KeyCodeParts keyCodeParts = null;

            // A PAC64 code without a format returns null, while every other token type ignores
            // requiredFormat, so callers may pass null for those.
            if (basicTokenType == eSGRBasicTokenType.PAC64)
            {
                // if no format - nothing to parse by
                if (requiredFormat == null)
                {
                    return null;
                }
                keyCodeParts = ParsePAC64Token(basicTokenCode, requiredFormat);
            }
            else
            {
                // is only ever the one format for PACStandard
                keyCodeParts = CheckForWiegandUniversal(basicTokenCode);
            }

            return keyCodeParts;
        }

        #region checking for bit 23
        static KeyCodeParts CheckForWiegandUniversal(string fullToken)
        {
            // Only the last 8 hex digits are kept so the value fits a uint; ToUInt32 with base 16
            // throws on empty or non-hex text.
            if (fullToken.Length > 8)
            {
                fullToken = fullToken.Substring(fullToken.Length - 8);
            }

            KeyCodeParts keyCodeParts = new KeyCodeParts();
            uint rawValue = System.Convert.ToUInt32(fullToken, 16);
            keyCodeParts.ulWholeCode = rawValue;

            keyCodeParts.TokenCodeString = fullToken;

            // When bit 23 is clear no facility is set and TokenCodeString keeps the raw hex
            // digits. Example: "00800001" has bit 23 set and unscrambles to 1, giving facility "0"
            // and token "1" in decimal.
            keyCodeParts.Bit23Set = ((rawValue & 0x00800000) != 0);

            if (keyCodeParts.Bit23Set)
            {
                keyCodeParts.uiUnscrambled = Unscramble(rawValue);
                keyCodeParts.uiFacilityCode = (keyCodeParts.uiUnscrambled & 0x3FFF0000) >> 16;
                keyCodeParts.ulTokenCode = (keyCodeParts.uiUnscrambled & 0x0000FFFF);
                keyCodeParts.FacilityCodeString = string.Format("{0}", keyCodeParts.uiFacilityCode);
                keyCodeParts.TokenCodeString = string.Format("{0}", keyCodeParts.ulTokenCode);
            }

            return keyCodeParts;
        }

        // unscramble a Wiegand Universal code into facility and token bits
        private static uint Unscramble(uint scrambled)
        {
            // Input bits 0-19 stay, 21-22 move up to 22-23, 24-25 move down to 20-21 and 26-31
            // move down to 24-29; input bits 20 and 23 are dropped, so the result fits the 30-bit
            // facility and token masks the caller applies.
            uint result = ((scrambled & 0x00600000) << 1) |
                            ((scrambled & 0x03000000) >> 4) |
                            ((scrambled & 0x000FFFFF)) |
                            ((scrambled & 0xFC000000) >> 2);
            return result;
        }
        #endregion

        #region PAC64 Keys - more flexible - parsing requires the formats to be passed in
        static KeyCodeParts ParsePAC64Token(string basicTokenCode, ISGRKeyFormat keyFormat )
        {
            KeyCodeParts keyCodeParts = new KeyCodeParts();

            // An empty or "0" code gives an all-empty KeyCodeParts rather than null, as does any
            // reader type or Wiegand subtype not handled below.
            if (basicTokenCode == "" || basicTokenCode == "0")
            {
                return keyCodeParts;
            }

            switch (keyFormat.ReaderTypeID)
            {
                case eReaderTypeID.PACProximityReader:
                    keyCodeParts.TokenCodeString = basicTokenCode;
                    // Keeps only the last TotalLength hex digits when the format gives a positive
                    // length; that value serves as both token and whole code, with no facility.
                    if ((basicTokenCode.Length > keyFormat.TotalLength) && (keyFormat.TotalLength > 0))
                    {
                        keyCodeParts.TokenCodeString = basicTokenCode.Substring(basicTokenCode.Length - keyFormat.TotalLength);
                    }
                    keyCodeParts.ulTokenCode = System.Convert.ToUInt64(keyCodeParts.TokenCodeString, 16);
                    keyCodeParts.ulWholeCode = keyCodeParts.ulTokenCode;
                    break;

                case eReaderTypeID.Wiegand_2601_format:
                    switch (keyFormat.WiegandSubtypeID)
                    {
                        case eWiegandSubTypeID.UniversalWiegand: // HID H10301
                        case eWiegandSubTypeID.CorporateHID:    // HID Corporate 1000
                        case eWiegandSubTypeID.CustomWiegand:   // other customer specific
                            keyCodeParts = ParsePAC64Wiegand(basicTokenCode, keyFormat);
                            break;
                    }
                    break;
            }
            return keyCodeParts;

        }

        static KeyCodeParts ParsePAC64Wiegand(string workingKeyCode, ISGRKeyFormat keyFormat)
        {
            KeyCodeParts keyCodeParts = new KeyCodeParts();
            ulong rawValue = System.Convert.ToUInt64(workingKeyCode, 16);
            keyCodeParts.ulWholeCode = rawValue;

            int parityEven = keyFormat.ParityEvenPresent?1:0;
            // if even parity is on - need 1 for that.
            // if Corporate1000 a second for parity because the Corporate1000 even parity marker bit -
            // is not in the Corporate Data Format
            if (keyFormat.WiegandSubtypeID == eWiegandSubTypeID.CorporateHID)
            {
                // For the built-in Corporate 1000 layout (35 bits) this gives 32 data bits, so
                // facility start 3 length 12 lands on bits 20-31 and token start 15 length 20 on
                // bits 0-19.
                parityEven++;
            }

            int parityOdd = keyFormat.ParityOddPresent?1:0;
            
            // Fields sit in the low lengthWithoutParity bits of rawValue, while Start counts from
            // 1 across the whole frame, so parityEven and 1 are taken off to get the offset from
            // the top data bit. Example for the built-in 26-bit format: 24 data bits; facility
            // start 2 length 8 gives shift 24 - 0 - 8 = 16, bits 16-23; token start 10 length 16
            // gives shift 24 - 8 - 16 = 0, bits 0-15.
            int lengthWithoutParity = keyFormat.TotalLength - (parityEven + parityOdd);

            // A format whose parity bits use up its whole length yields empty parts.
            if (lengthWithoutParity <= 0)
            {
                return keyCodeParts;
            }

            // A zero length marks the field as unused, the convention the version 3 upgrade
            // enforces; a negative shift reaches ExtractField, which returns 0 for it.
            if (keyFormat.FacilityLength > 0 )
            {
                int shiftRight = (lengthWithoutParity - (keyFormat.FacilityStart - parityEven-1) - keyFormat.FacilityLength);
                keyCodeParts.uiFacilityCode = (uint)ExtractField(keyFormat.FacilityLength, rawValue, shiftRight);
                keyCodeParts.FacilityCodeString = DisplayHexOrDec(keyCodeParts.uiFacilityCode, keyFormat.DisplayInDecimal);
            }

            if(keyFormat.TokenLength > 0)
            {
                int shiftRight = (lengthWithoutParity - (keyFormat.TokenStart - parityEven-1) - keyFormat.TokenLength);
                keyCodeParts.ulTokenCode = ExtractField(keyFormat.TokenLength, rawValue, shiftRight);
                keyCodeParts.TokenCodeString = DisplayHexOrDec(keyCodeParts.ulTokenCode, keyFormat.DisplayInDecimal);
            }
            
            if(keyFormat.IssueLength > 0)
            {
                int shiftRight = (lengthWithoutParity - (keyFormat.IssueStart - parityEven-1) - keyFormat.IssueLength);
                keyCodeParts.uiIssuePart = (uint)ExtractField(keyFormat.IssueLength, rawValue, shiftRight);
                keyCodeParts.IssuePartString = DisplayHexOrDec(keyCodeParts.uiIssuePart, keyFormat.DisplayInDecimal);
            }

            return keyCodeParts;
        }

        // extract field from bin64 - starting from bit [startIndex], for length bits.  Starting at bit 0 for the LSB, max of 64
        public static ulong ExtractField(int fieldLength, ulong bin64, int startIndex)
        {
            // if messed up - return with 0
            if (startIndex < 0 || startIndex > 64)
            {
                return 0;
            }

            // Example: length 8 at index 16 gives mask 0xFF0000, and the shift returns bits 16-23
            // as a value from 0 to 255.
            ulong mask = ConstructMask(fieldLength, startIndex);

            ulong result = (bin64 & mask) >> startIndex;

            return result;
        }

        public static ulong ConstructMask(int numBits, int offset)
        {
            // Builds numBits ones from a floating-point power of two and shifts them up by offset;
            // (4, 4) gives 0xF0.
            return ((ulong)System.Math.Pow(2, numBits) - 1) << offset;
        }

        private static string DisplayHexOrDec(ulong value, bool displayAsDecimal)
        {
            string output = "";
            // Hex output is upper case with no padding or prefix: 255 gives "FF", or "255" in
            // decimal.
            if (displayAsDecimal)
            {
                output = string.Format("{0}", value);
            }
            else
            {
                output = string.Format("{0:X}", value);
            }

            return output;
        }
        #endregion
    }
}
