/*
 * Owns the application's parts and carries each keycode from the reader through to delivery. The
 * constructor loads settings and the UI language, then builds the tray menu and icon, the reader
 * and the deliverer. Startup then starts the control pipe, fills first-run defaults, picks a
 * serial port and shows a balloon. Each keycode goes through DeliverKeycode, which drops repeats
 * of the same raw code until a timer clears it; new codes are formatted, typed into the target
 * window and optionally copied to the clipboard, a file and a balloon. The pipe and the menu
 * change or drop the port through methods here.
 */
using SGRAdminReaderLIB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace WebAdminReader
{
    internal class WtaManager : IDisposable
    {
        private WtaTrayIcon m_TrayIconMgr;
        private WtaContextPresenter m_ContextMenuPresenter;
        private WtaSettings m_Settings;
        private WtaAdminReader m_AdminReader;
        private WtaDeliverer m_Deliverer;
        /// <summary>
        /// Clears the last raw code after a delivery, so reading the same card again later is
        /// delivered again.
        /// </summary>
        private System.Timers.Timer m_ResetLastDisplayedTimer;
        /// <summary>
        /// Raw or hashed code of the last delivery; it is null after the timer fires, so any next
        /// code counts as new.
        /// </summary>
        private string m_LastRawKeyCode = "";
        private WtaNamedPipe m_pipe;

        internal WtaManager()
        {
            // Settings come first because SetLanguage reads the language ID from them. The
            // language is set before the presenter builds the menu, whose texts are fetched during
            // construction.
            m_Settings = new WtaSettings(new WtaSettingsStore());
            SetLanguage();
            m_ContextMenuPresenter = new WtaContextPresenter(this);
            m_TrayIconMgr = new WtaTrayIcon(this);

            // DeliverKeycode is handed to the reader as the callback for codes it reads.
            m_AdminReader = new WtaAdminReader(DeliverKeycode);
            m_Deliverer = new WtaDeliverer(new NativeWin32());
            //12/07/2016 - Changing to 300ms as agreed with customer
            m_ResetLastDisplayedTimer = new System.Timers.Timer(300);
            // The interval is in milliseconds. The handler stops the timer, so it fires once per
            // Start.
            m_ResetLastDisplayedTimer.Elapsed += resetLastDisplayedTimer_Elapsed;
        }

        /// <summary>
        /// Runs after the constructor. The tray icon gets its menu before the reader is initialised
        /// and a port is chosen.
        /// </summary>
        internal void Startup()
        {            
            //Start the named pipe listening
            m_pipe = new WtaNamedPipe(this);

            bool showStartupMessage = true;

            // A card format ID of zero or less is treated as a first run: format 1 is chosen and
            // local display is turned on.
            if (m_Settings.CardFormatID <= 0)
            {
                m_Settings.CardFormatID = 1;
                m_Settings.DisplayKeycodeLocally = true;
            }

            m_TrayIconMgr.InitialiseTrayIcon(m_ContextMenuPresenter.ContextMenu);

            //03 Mar 16 - This initialise will be quick (i.e. find the list of available readers in a short time) 
            //            But the timing of ActivateAdminReader is done asynchronously depending on other factors (inc. reader type and connections)
            m_AdminReader.Initialise();

            // With no saved port, the best-guess search is tried. If it finds one, it shows its
            // own balloon, so the startup balloon is skipped.
            if (m_Settings.SerialPortName == null && SetDefaultSerialPort())
            {
                showStartupMessage = false;
            }

            // If the port is still unknown, the translated none name is stored, a no-port balloon
            // is shown and the icon is set to disconnected.
            if (m_Settings.SerialPortName != null)
            {
                m_AdminReader.SetActiveAdminReader(m_Settings.SerialPortName);
            }
            else
            {
                showStartupMessage = false;
                m_Settings.SerialPortName = WtaTranslator.GetTranslation("STR_NONE_PORTNAME");
                string strStatus = WtaTranslator.GetTranslation("STR_STATUS_NOSERIALPORT");
                m_TrayIconMgr.ShowTextInBalloon(strStatus);
                m_TrayIconMgr.ResetIcon(false);  //set icon to 'disconnected'
            }
            if (showStartupMessage)
            {
                string msgStartup = WtaTranslator.GetTranslation("STR_ABOUT_TITLE");
                m_TrayIconMgr.ShowTextInBalloon(msgStartup);
            }

            if (WtaSettings.Settings.InDiagnosticsMode)
                System.Windows.Forms.MessageBox.Show("Warning: DIAGNOSTICS mode. Delete registry key InDiagnoticsMode when done.", "Web Admin Reader");
        }

        /// <summary>
        /// Releases the pipe, timer, reader, deliverer and tray icon in that order. An exception
        /// stops the remaining steps and is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_pipe != null)
                    m_pipe.Dispose();

                if (m_ResetLastDisplayedTimer != null)
                {
                    m_ResetLastDisplayedTimer.Stop();
                    m_ResetLastDisplayedTimer.Dispose();
                }

                m_AdminReader.Dispose();
                m_Deliverer.Dispose();
                m_TrayIconMgr.Dispose();
            }
            //03 Jul 2017 - swallowing any exceptions, because at this point we would just want to exit the application
            catch
            {

            }
        }

        /// <summary>
        /// Builds two lines of status text. For an inactive reader it shows the not-active text,
        /// then the port in brackets and the format name. For an active reader it shows the last
        /// keycode (or the translated none text if nothing has been shown), then the port and
        /// format name.
        /// </summary>
        internal string GetStatusText()
        {
            string strPortName = GetCurrentPortName();
            string strCardFormat = GetCurrentCardFormatName();
            string lastKey = m_LastDisplayedKeyCode;
            if (string.IsNullOrEmpty(lastKey))
                lastKey = WtaTranslator.GetTranslation("STR_STATUS_NONE_KEY");
            string text;
            if ((m_AdminReader == null) || !m_AdminReader.IsActive)
            {
                text = WtaTranslator.GetTranslation("STR_STATUS_NOT_ACTIVE");
                text += "\n(" + strPortName + ")    " + strCardFormat;
            }
            else
            {
                text = string.Format(WtaTranslator.GetTranslation("STR_STATUS_LASTKEY"), lastKey);
                text += "\n" + strPortName + "    " + strCardFormat;
            }
            return text;
        }

        internal void Exit()
        {
            Application.Exit();
        }

        /// <summary>
        /// Sorts by the number after COM, so COM10, COM2 and COM1 come out as COM1, COM2, COM10
        /// rather than in string order. Names without a number sort as 0, and the unsorted list is
        /// used if sorting throws. The translated none entry is put first.
        /// </summary>
        internal string[] GetSerialPortNames()
        {
            var ports = m_AdminReader.ListSystemSerialPorts();
            try
            {
                ports = ports.OrderBy(port =>
                {
                    int x = 0;
                    int.TryParse(port.Replace("COM", string.Empty), out x);
                    return x;
                }).ToArray();
            }
            catch (Exception)
            { 
                ports = m_AdminReader.ListSystemSerialPorts();
            }

            IEnumerable<string> extendedPorts = new string[] { WtaTranslator.GetTranslation("STR_NONE_PORTNAME") };
            extendedPorts = extendedPorts.Concat(ports);
            return extendedPorts.ToArray();
        }

        /// <summary>
        /// Returns true only when the search stored a port; the found-port balloon is shown only in
        /// that case.
        /// </summary>
        private bool SetDefaultSerialPort()
        {
            bool bestGuessResult = WtaSerialPortSearch.BestGuessDefaultPort();
            if (bestGuessResult)
            {
                string strBestGuessFound= WtaTranslator.GetTranslation("STR_DEFAULT_PORT_SET");
                m_TrayIconMgr.ShowTextInBalloon(strBestGuessFound);
            }
            return bestGuessResult;
        }

        /// <summary>
        /// Empty or null names are ignored. Otherwise the name is saved, the reader is switched and
        /// the icon is reset with true, the opposite of the disconnected state used at startup.
        /// </summary>
        internal void SetSerialPort(string serialPortName)
        {
            if (!string.IsNullOrEmpty(serialPortName))
            {
                m_Settings.SerialPortName = serialPortName;
                m_AdminReader.SetActiveAdminReader(serialPortName);
                m_TrayIconMgr.ResetIcon(true);
            }
        }

        internal WtaCardFormat[] GetCardFormats()
        {
             return m_AdminReader.ListCardFormats();
        }

        /// <summary>
        /// A null format leaves the saved ID unchanged.
        /// </summary>
        internal void SetCardFormat(WtaCardFormat cardFormat)
        {
            if (cardFormat != null)
            {
                m_Settings.CardFormatID = cardFormat.CardFormatID;
            }
        }

        internal void SetKeycodeFilePath(string filePath)
        {
            m_Settings.KeycodeFilePath = filePath;
        }

        /// <summary>
        /// Hashing happens before the repeat check, so the comparison is on the hashed value. For
        /// example, the same card read twice before the timer clears the last code gives one
        /// delivery; read again after that, it is delivered again.
        /// </summary>
        internal void DeliverKeycode(string basicTokenCode, eSGRBasicTokenType basicTokenType)
        {
            if (WtaSettings.Settings.HashKeycode)
            {
                basicTokenCode = WtaHasher.Hash(basicTokenCode);
            }

            if (m_LastRawKeyCode != basicTokenCode)
            {
                m_LastRawKeyCode = basicTokenCode;
                DeliverNewKeycode(basicTokenCode, basicTokenType);
            }
        }

        /// <summary>
        /// Formats once and reuses the result for typing, the file and the balloon. The static
        /// last-displayed field is set first because the clipboard thread reads it. The timer is
        /// started so the repeat guard lifts after its interval.
        /// </summary>
        private void DeliverNewKeycode(string basicTokenCode, eSGRBasicTokenType basicTokenType)
        {
            string iceKeyCode = FormatKeyCodeForDisplay(basicTokenCode, basicTokenType);
            m_LastDisplayedKeyCode = iceKeyCode;
            m_ResetLastDisplayedTimer.Start();

            //Note that keyformat may be null here - but the SGRLib is implemented appropriately
            m_Deliverer.SendKeyCode(iceKeyCode, m_AdminReader.GetKeyFormatByID(m_Settings.CardFormatID));
            if (m_Settings.KeycodeToClipboard)
            {
                CopyToClipboard();
            }
            if (!string.IsNullOrEmpty(m_Settings.KeycodeFilePath))
            {
                KeycodeFileWriter.CopyToFile(m_Settings.KeycodeFilePath, m_LastDisplayedKeyCode);
            }
            if (m_Settings.DisplayKeycodeLocally)
            {
                m_TrayIconMgr.ShowKeycodeInBalloon(iceKeyCode);
            }
        }

        /// <summary>
        /// Proximity-type formats pass the code through unchanged, except that a 64-bit PAC token
        /// under PACProximity loses its first 8 characters; for example, 0000000012345678 becomes
        /// 12345678. All other formats are split into parts by the reader and joined as
        /// facility-token-issue, with an empty facility or issue part left out along with its dash.
        /// </summary>
        private string FormatKeyCodeForDisplay(string basicTokenCode, eSGRBasicTokenType basicTokenType)
        {
            string iceKeyCode = "";
            eStaticKeyFormatID staticKeyFormatID = m_AdminReader.GetStaticKeyFormatID(m_Settings.CardFormatID);
            if (staticKeyFormatID == eStaticKeyFormatID.PACProximity || staticKeyFormatID == eStaticKeyFormatID.OneProxSmart)
            {
                iceKeyCode = basicTokenCode;
                if (basicTokenType == eSGRBasicTokenType.PAC64 && staticKeyFormatID == eStaticKeyFormatID.PACProximity)
                {
                    iceKeyCode = basicTokenCode.Substring(8);
                }
                
                return iceKeyCode;
            }
            //This is the ICE provider's AdminCommander formatted card token
            KeyCodeParts analysedToken = m_AdminReader.AnalyseRawToken(basicTokenCode, basicTokenType, m_Settings.CardFormatID);
            iceKeyCode = analysedToken.FacilityCodeString;
            if (!string.IsNullOrEmpty(iceKeyCode))
                iceKeyCode += "-";
            iceKeyCode += analysedToken.TokenCodeString;
            if (!string.IsNullOrEmpty(analysedToken.IssuePartString))
                iceKeyCode = iceKeyCode + "-" + analysedToken.IssuePartString;
            
            return iceKeyCode;
        }

        /// <summary>
        /// Runs on a timer thread. Clearing the raw code lets the next read of any card through.
        /// </summary>
        private void resetLastDisplayedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_LastRawKeyCode = null;
            m_ResetLastDisplayedTimer.Stop();
        }

        internal ISGRKeyFormat GetKeyFormatByID(int keyFormatID)
        {
            return m_AdminReader.GetKeyFormatByID(keyFormatID);
        }

        /// <summary>
        /// Returns an empty string when no format is set (ID 0 or less) or when the reader knows no
        /// format with that ID.
        /// </summary>
        internal string GetCurrentCardFormatName()
        {
            string cardFormatName = "";
            int cardFormatID = m_Settings.CardFormatID;
            if (cardFormatID > 0)
            {
                ISGRKeyFormat keyFormat = GetKeyFormatByID(cardFormatID);
                if (null != keyFormat)
                {
                    WtaCardFormat cardFormat = new WtaCardFormat(keyFormat);
                    if (cardFormat != null)
                    {
                        cardFormatName = cardFormat.CardFormatName;
                    }
                }
            }
            return cardFormatName;
        }

        internal string GetCurrentPortName()
        {
            return m_Settings.SerialPortName;
        }

        /// <summary>
        /// An empty name reuses the saved port; the pipe's USE_PORT command takes this path.
        /// </summary>
        internal void UsePort(string portName)
        {
            if (string.IsNullOrEmpty(portName))
                portName = m_Settings.SerialPortName;
            SetSerialPort(portName);
        }

        /// <summary>
        /// Acts only for an empty name or the saved port: the reader is disposed and the icon set
        /// to disconnected. For example, with COM3 saved, COM5 is ignored.
        /// </summary>
        internal void DropPort(string portName)
        {
            if (string.IsNullOrEmpty(portName) || portName == m_Settings.SerialPortName)
            {
                if (m_AdminReader != null)
                {
                    m_AdminReader.Dispose();
                    m_TrayIconMgr.ResetIcon(false);
                }
            }
        }

        /// <summary>
        /// If the CopyToClipboard option is selected, copy the keycode to the clipboard
        /// Executed on a separate thread, as the Clipboard class requires an STA (Single Threaded Apartment) thread
        /// The thread is set to STA before it is started
        /// </summary>
        private void CopyToClipboard()
        {
            try
            {
                Thread thread = new Thread(Threaded_CopyToClipboard);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();    //Wait for the thread to end
            }
            catch (System.Exception exc)
            {
                if (m_Settings.InDiagnosticsMode)
                    MessageBox.Show("Failed to copy to Clipboard. Exception: " + exc.Message);
            }

        }
        /// <summary>
        /// Static so that the static thread method below can read it; GetStatusText also reads it.
        /// </summary>
        static string m_LastDisplayedKeyCode = "";
        private static void Threaded_CopyToClipboard()
        {
            // Clipboard.SetText rejects empty text, so a single space is placed instead.
            if (string.IsNullOrEmpty(m_LastDisplayedKeyCode))
            {
                Clipboard.SetText(" ");
                return;
            }
            Clipboard.SetText(m_LastDisplayedKeyCode);
        }

        /// <summary>
        /// Sets the UI culture only for a positive ID that is in the list below; any other value
        /// leaves the thread's culture as it is.
        /// </summary>
        private void SetLanguage()
        {
            int languageID = m_Settings.ProductLanguageID;
            List<int> supportedLanguages = new List<int>();
            supportedLanguages.Add(2057);   //en-uk
            supportedLanguages.Add(1033);   //en-us
            supportedLanguages.Add(2052);   //china
            supportedLanguages.Add(1043);   //netherland
            supportedLanguages.Add(1036);   //france
            supportedLanguages.Add(1031);   //germany
            supportedLanguages.Add(1044);   //norway
            supportedLanguages.Add(1034);   //spain
            supportedLanguages.Add(1053);   //sweden
            supportedLanguages.Add(1054);   //thailand
            if (languageID > 0 && supportedLanguages.Contains(languageID))
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(languageID, false);
            }
        }
    }
}
