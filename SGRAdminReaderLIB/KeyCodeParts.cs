namespace SGRAdminReaderLIB
{
    /// <summary>
    /// Result of splitting one key code; fields left unset stay empty strings or zero, so an
    /// unparsed code reads as blank rather than null.
    /// </summary>
    public class KeyCodeParts
    {
        // Results from the parsing into Facility code, Token code and Issue level part
        public string FacilityCodeString { get; set; }      // the facility code - displayed as hex or decimal
        public string TokenCodeString   { get; set; }       // the token code - displayed as hex or decimal
        public string IssuePartString { get; set; }         // the issue level specific part - displayed as hex or decimal
        // Additional diagnostic information
        public bool Bit23Set { get; set; }                  // true if this is a "proximity" code
        public uint uiUnscrambled { get; set; }             // the code after unscrambling
        /// <summary>
        /// For Wiegand Universal codes only the last 8 hex digits are kept, so this holds at most
        /// 32 bits there.
        /// </summary>
        public ulong ulWholeCode { get; set; }              // the raw code, as a 64 bit number

        public uint uiFacilityCode { get; set; }            // the facility part of the code
        public ulong ulTokenCode  { get; set; }             // the token part of the code
        public uint uiIssuePart { get; set; }               // the issue level part of a PAC64 code
        
        /// <summary>
        /// Every string starts empty so callers can display a result even when parsing stopped
        /// early.
        /// </summary>
        public KeyCodeParts()
        {
            FacilityCodeString = "";       // the facility code - displayed as hex or decimal
            TokenCodeString     = "";       // the token code - displayed as hex or decimal
            IssuePartString        = "";       // the issue specific part
            Bit23Set        = false;
            uiUnscrambled   = 0;            // the code after unscrambling
            uiFacilityCode  = 0;            // the facility part of the code
            ulTokenCode     = 0;            // the token part of the code
            uiIssuePart     = 0;            // the issue level part of a PAC64 code
        }
    }
}
