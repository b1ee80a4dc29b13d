namespace SGRAdminReaderLIB
{       
    /// <summary>
    /// The basic key format types
    /// </summary>
    public enum eSGRBasicTokenType : int
    {
        PACStandard = 0,
        /// <summary>
        /// Passed to KeyCodeCallback together with the code string.
        /// </summary>
        PAC64 = 1
    }
}
