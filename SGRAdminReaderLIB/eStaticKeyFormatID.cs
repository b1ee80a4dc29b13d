namespace SGRAdminReaderLIB
{    
    /// <summary>
    /// The identification of static key format types
    /// </summary>
    public enum eStaticKeyFormatID : int
    {
        /// <summary>
        /// None marks a custom format and is what Identify returns when a format is not recognised.
        /// </summary>
        None = 0,
        PACProximity= 1,
        WiegandUniversal = 2,
        OneProxSmart = 3,
    }
}
