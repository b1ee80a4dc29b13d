/*
 * Exception carrying an eSGRErrorID, such as for a bad or wrong-version formats file.
 */
using System;

namespace SGRAdminReaderLIB
{
    public class SGRAdminReaderException : Exception
    {
        public eSGRErrorID ErrorID { get; private set; }

        public SGRAdminReaderException(eSGRErrorID errorID)
        {
            this.ErrorID = errorID;
        }
    }
}
