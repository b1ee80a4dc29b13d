namespace SGRAdminReaderLIB
{
    /// <summary>
    /// Called on the thread that received the data, and called again by RedisplayLastKeyCode.
    /// </summary>
    public delegate void KeyCodeCallback(string basicTokenCode, eSGRBasicTokenType basicTokenType);
}
