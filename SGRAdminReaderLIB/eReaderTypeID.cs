namespace SGRAdminReaderLIB
{
    /// <summary>
    /// Format type identifier
    /// </summary>
    public enum eReaderTypeID : int
    {
        PACProximityReader = 0,
        /// <summary>
        /// Used by the built-in 26-bit Wiegand format.
        /// </summary>
        Wiegand_2601_format = 1,
    }
}
