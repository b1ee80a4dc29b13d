/*
 * Declares the library's entry points, from opening a reader on a named serial port with a
 * key-code callback to listing, copying, creating and saving key formats.
 */
using System.Collections.Generic;

namespace SGRAdminReaderLIB
{
    public interface ISGRAdminReaderLIB {
        
        string[] ListSerialPorts();

        ISGRAdminReader CreateAdminReader(string portName, KeyCodeCallback callback);        

        KeyCodeParts AnalyseTokenCode(string basicTokenCode, eSGRBasicTokenType basicTokenType, int keyFormatID);

        List<ISGRKeyFormat> GetFormatsList();

        List<ISGRKeyFormat> CloneFormatsList();

        ISGRKeyFormat CreateKeyFormat();

        void SaveKeyFormats(List<ISGRKeyFormat> keyFormats);

        string ConvertSmartCardSerialNumber(string serialNumber);
    }
}
