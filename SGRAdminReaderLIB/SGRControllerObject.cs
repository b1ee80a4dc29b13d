/*
 * Implements the library interface on top of one KeyFormatDatabase loaded in the constructor,
 * which throws if the formats file is bad or of an unknown version. It lists serial ports, creates
 * readers, resolves a format ID before passing a code to KeyCodeAnalyser, and hands format list
 * reads, copies and saves straight to the database.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace SGRAdminReaderLIB
{
    internal class SGRControllerObject : ISGRAdminReaderLIB
    {
        private KeyFormatDatabase m_FormatsDatabase;
        internal SGRControllerObject()
        {
            m_FormatsDatabase = KeyFormatDatabase.LoadKeyFormats(true);
        }
        public string[] ListSerialPorts()
        {
            return SerialPort.GetPortNames();      // no arguments
        }

        public ISGRAdminReader CreateAdminReader(string portName, KeyCodeCallback callback)
        {
            return new SGRAdminReader(portName,callback);
        }

        public KeyCodeParts AnalyseTokenCode(string basicTokenCode, eSGRBasicTokenType basicTokenType, int keyFormatID)
        {
            // format only needed for PAC64
            ISGRKeyFormat requiredFormat = null;
            // PAC64 needs a positive ID that matches a loaded format, otherwise the result is
            // null; other token types go on with no format.
            if (basicTokenType == eSGRBasicTokenType.PAC64)
            {
                List<ISGRKeyFormat> formatsList = m_FormatsDatabase.FormatsList;
                if (formatsList != null && keyFormatID > 0)
                {
                    requiredFormat = formatsList.Find(f => (keyFormatID == f.FormatID)); 
                }
                if (requiredFormat == null)
                {
                    return null;
                }
            }

            return KeyCodeAnalyser.Analyse(basicTokenCode, basicTokenType, requiredFormat);
        }

        public List<ISGRKeyFormat> GetFormatsList()
        {
            return m_FormatsDatabase.FormatsList;
        }

        public List<ISGRKeyFormat> CloneFormatsList()
        {
            return m_FormatsDatabase.CloneFormatsList();
        }

        public ISGRKeyFormat CreateKeyFormat()
        {
            // An ID of 0 makes SaveKeyFormats assign a fresh ID.
            ISGRKeyFormat newFormat = new KeyFormat() {FormatID = 0};
            return newFormat;
        }

        public void SaveKeyFormats(List<ISGRKeyFormat> keyFormats)
        {
            m_FormatsDatabase.SaveKeyFormats(keyFormats); 
        }

        public string ConvertSmartCardSerialNumber(string serialNumber)
        {
            return SerialNumberConverter.ConvertSerialNumber(serialNumber);
        }
    }
}
