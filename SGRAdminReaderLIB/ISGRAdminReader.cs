/*
 * Lets callers release a reader, replay its last code, or read buffered input.
 */
namespace SGRAdminReaderLIB
{
    public interface ISGRAdminReader {
        void Dispose();

        void RedisplayLastKeyCode();

        string GetReadBuffer();
    }
}
