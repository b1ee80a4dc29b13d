namespace SGRAdminReaderLIB
{
    // callbacks to the outside world with the key code
    /// <summary>
    /// Called on the thread that received the data, and called again by RedisplayLastKeyCode.
    /// </summary>
    public delegate void KeyCodeCallback(string basicTokenCode, eSGRBasicTokenType basicTokenType);
    /// <summary>
    /// A token as received, with its type so the analyser knows which parsing to use.
    /// </summary>
    public delegate void FullTokenCallback(string basicTokenCode, eSGRBasicTokenType basicTokenType);
}
