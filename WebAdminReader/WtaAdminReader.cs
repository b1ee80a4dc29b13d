/*
 * Wraps the SGRAdminReaderLIB controller and at most one admin reader. Initialise creates the
 * controller, the list methods turn its serial ports and key formats into arrays, and
 * SetActiveAdminReader opens a reader on a chosen port that reports key codes through the callback
 * given at construction. Initialise must succeed before SetActiveAdminReader or the format-ID
 * lookups, which use the controller without a null check. Failures are shown to the user in
 * translated message boxes and reported as false rather than thrown. Dispose releases only the
 * reader, so readers can be swapped while the controller stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SGRAdminReaderLIB;
using System.Windows.Forms;

namespace WebAdminReader
{
    internal class WtaAdminReader : IDisposable
    {

        private ISGRAdminReaderLIB m_SGRController;
        private ISGRAdminReader m_SGRAdminReader;
        /// <summary>
        /// Passed unchanged to every reader that SetActiveAdminReader creates.
        /// </summary>
        private KeyCodeCallback m_ReceivedKeyCodeCB;


        /// <summary>
        /// Is there an active SGRAdminAPI component?
        /// </summary>
        internal bool IsActive
        {
            get { return m_SGRAdminReader != null;}
        }


        internal WtaAdminReader(KeyCodeCallback receivedKeyCodeCB)
        {
            m_ReceivedKeyCodeCB = receivedKeyCodeCB;
        }

        /// <summary>
        /// Returns false after a warning box; the message is specific to a bad or wrong-version
        /// formats file, and any other SGR error ID or exception shows the generic unknown-error
        /// text.
        /// </summary>
        internal bool Initialise()
        {
            bool initialiseSuccessful = true;
            string errorMessage = WtaTranslator.GetTranslation("STR_ERROR_UNKNOWN");
            try
            {
                m_SGRController = SGRController.CreateController();
            }
            catch (SGRAdminReaderException e)
            {
                initialiseSuccessful = false;
                switch (e.ErrorID)
                {
                    case eSGRErrorID.BadFormatsFile: errorMessage = WtaTranslator.GetTranslation("STR_ERROR_BAD_FORMATS_FILE"); break;
                    case eSGRErrorID.WrongVersionFormatsFile: errorMessage = WtaTranslator.GetTranslation("STR_ERROR_WRONG_VERSION_FORMATS_FILE"); break;
                }                    
            }
            catch (Exception)
            {
                initialiseSuccessful = false;
            }

            if (!initialiseSuccessful)
            {
                string dialogTitle = WtaTranslator.GetTranslation("STR_DIALOG_TITLE");
                MessageBox.Show(errorMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return initialiseSuccessful;
        }

        internal string[] ListSystemSerialPorts()
        {
            // Returns null, not an empty array, when no controller has been created.
            if (m_SGRController != null)
                return m_SGRController.ListSerialPorts();

            return null;
        }

        internal WtaCardFormat[] ListCardFormats()
        {
            if (m_SGRController != null)
            {
                List<ISGRKeyFormat> formats = m_SGRController.GetFormatsList();

                if (formats != null)
                {
                    // The array is sized from Count and filled in list order, so index i holds the
                    // wrapper for the i-th format.
                    WtaCardFormat[] wtaCardFormats = new WtaCardFormat[formats.Count];
                    int i = 0;
                    foreach (ISGRKeyFormat format in formats)
                    {
                        wtaCardFormats[i++] = new WtaCardFormat(format);
                    }
                    
                    return wtaCardFormats;
                }
            }

            return null;
        }


        /// <summary>
        /// Returns null when no format has the ID; needs the controller from Initialise.
        /// </summary>
        internal ISGRKeyFormat GetKeyFormatByID(int keyFormatID)
        {
            return
                m_SGRController.GetFormatsList().Where(format => format.FormatID == keyFormatID).FirstOrDefault();
        }

        /// <summary>
        /// Returns None when the ID is not found, matching the first format whose ID matches.
        /// </summary>
        internal eStaticKeyFormatID GetStaticKeyFormatID(int formatID)
        {
            eStaticKeyFormatID keyFormatID = eStaticKeyFormatID.None;
            foreach (ISGRKeyFormat format in m_SGRController.GetFormatsList())
            {
                if (format.FormatID == formatID)
                {
                    keyFormatID = format.StaticKeyFormatID;
                    break;
                }
            }
            return keyFormatID;
        }

        internal bool SetActiveAdminReader(string portName)
        {
            bool activatedSuccessfuly = true;
            // Disposing first releases the previous reader even if the new one fails to open or
            // the none entry is chosen, leaving IsActive false in those cases.
            Dispose();

            try
            {
                // Choosing the none entry creates no reader but still returns true.
                if (!PortNameIsNone(portName))
                {
                    m_SGRAdminReader = m_SGRController.CreateAdminReader(portName, m_ReceivedKeyCodeCB);
                }
            }
            catch (Exception e)
            {
                string dialogTitle = WtaTranslator.GetTranslation("STR_DIALOG_TITLE");
                string strAccessDenied = WtaTranslator.GetTranslation("STR_ERROR_COMMS_PORT");
                // For example, the box shows the translated port error, then the exception message
                // on a new indented line.
                strAccessDenied = string.Format("{0}\n   {1}", strAccessDenied, e.Message);
                MessageBox.Show(strAccessDenied, dialogTitle);
                activatedSuccessfuly = false;
            }

            return activatedSuccessfuly;
        }

        /// <summary>
        /// Returns null before Initialise; otherwise the token, its type and the format ID go
        /// straight to the controller's AnalyseTokenCode.
        /// </summary>
        internal KeyCodeParts AnalyseRawToken(string basicTokenCode, eSGRBasicTokenType basicTokenType, int keyFormatID)
        {
            if (m_SGRController == null)
                return null;

            return m_SGRController.AnalyseTokenCode(basicTokenCode, basicTokenType, keyFormatID);
        }

        /// <summary>
        /// Can be called repeatedly, since the cleared field makes later calls do nothing; the
        /// controller itself is never disposed here.
        /// </summary>
        public void Dispose()
        {
            if (m_SGRAdminReader != null)
            {
                m_SGRAdminReader.Dispose();
                m_SGRAdminReader = null;
            }
        }


        private bool PortNameIsNone(string portName)
        {
            // An exact, case-sensitive match against the translated none label.
            return portName == WtaTranslator.GetTranslation("STR_NONE_PORTNAME");
        }
    }
}
