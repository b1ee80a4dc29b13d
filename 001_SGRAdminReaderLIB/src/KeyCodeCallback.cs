namespace SGRAdminReaderLIB
{
    // callbacks to the outside world with the key code
    public delegate void KeyCodeCallback(string rawCode);
    /// <summary>
    /// A token as received, with its type so the analyser knows which parsing to use.
    /// </summary>
    public delegate void FullTokenCallback(string basicTokenCode, eSGRBasicTokenType basicTokenType);
}
