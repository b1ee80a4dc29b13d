/*
 * Numbers the error kinds for a formats file: bad content or wrong version.
 */
namespace SGRAdminReaderLIB
{
    public enum eSGRErrorID : int
    {
        BadFormatsFile = 0,
        WrongVersionFormatsFile = 1,
    }
}
