/*
 * Runs one reader on a serial port. Bytes arrive through ByteReceived and go to a parser; when the
 * parser returns a full token, that token is stored as the last one and passed to the callback.
 * Each full token also raises RTS on the port, and a one-second timer lowers it again. Dispose
 * clears the callback and parser first, so later bytes and replays are ignored, then stops the
 * timer and releases the port.
 */
using System.Timers;

namespace SGRAdminReaderLIB
{
    class SGRAdminReader : ISGRAdminReader
    {
        KeyCodeCallback	m_KeyCodeCallback	= null;
        FullToken m_LastFullToken		= null;
        SGRSerialPort m_SgrPort		= null;
        RawKeyCodeParser m_Parser		= null;
        System.Timers.Timer m_GreenLightTimer = null;

        internal SGRAdminReader(string portName, KeyCodeCallback callback)
        {
            m_KeyCodeCallback = callback;
            SetActive(portName);
        }

        public void Dispose()
        {
            m_KeyCodeCallback = null;
            m_Parser = null;

            SubDispose();
        }

        /// <summary>
        /// Does nothing before the first token arrives or after Dispose, because Dispose clears the
        /// callback.
        /// </summary>
        public void RedisplayLastKeyCode()
        {
            if (m_KeyCodeCallback != null && m_LastFullToken != null )
            {
                GotRawKeyCode(m_LastFullToken);
            }
        }

        /// <summary>
        /// Returns null after Dispose, because the parser is cleared there.
        /// </summary>
        public string GetReadBuffer()
        {
            if (m_Parser != null) {
                return m_Parser.ReadBuffer;
            }
            return null;
        }

        void SetActive(string portName)
        {
            m_Parser = new RawKeyCodeParser();

            m_SgrPort = new SGRSerialPort(portName, this);

            // Runs only once per start, because the elapsed handler disables the timer after
            // lowering RTS.
            m_GreenLightTimer = new System.Timers.Timer(1000);
            m_GreenLightTimer.Enabled = false;
            m_GreenLightTimer.Elapsed += new ElapsedEventHandler(m_GreenLightTimer_Elapsed);            
        }

        internal void ByteReceived(int theByte)
        {
            FullToken fullToken = null;        
            
            // Whether active
            if (m_Parser != null)
            {
                // Try and get byte code
                fullToken = m_Parser.ByteReceived(theByte);
                if (fullToken != null) {
                    // Turn green LED on
                    SwitchOnGreenLED();
                    // Inform user of code captured
                    GotRawKeyCode(fullToken);
                }
            }

        }

        void SwitchOnGreenLED()
        {
            if (m_SgrPort == null)
                return;

            m_SgrPort.SetRtsEnable(true);
            if (m_GreenLightTimer != null)
            {
                // Stopped first: enabling a running timer does not restart its period.
                m_GreenLightTimer.Stop();
                m_GreenLightTimer.Start();
            }
        }

        private void m_GreenLightTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (m_SgrPort != null) {
                m_SgrPort.SetRtsEnable(false);
            }
            // Read into a local because the Elapsed handler runs on a pool thread, and Dispose may
            // clear the field between the check and the call.
            System.Timers.Timer timer = m_GreenLightTimer;
            if (timer != null) {
                timer.Enabled = false;
            }
        }

        /// <summary>
        /// The token is recorded before the callback runs, so RedisplayLastKeyCode can replay it
        /// later through this same path.
        /// </summary>
        void GotRawKeyCode(FullToken fullToken) {
            m_LastFullToken = fullToken;
            if (m_KeyCodeCallback != null) {
                m_KeyCodeCallback(fullToken.BasicTokenString, fullToken.BasicTokenType);
            }
        }

        void SubDispose() {
            if (m_GreenLightTimer != null)
            {
                m_GreenLightTimer.Enabled = false;
                m_GreenLightTimer.Dispose();
                m_GreenLightTimer = null;
            }

            if (m_SgrPort != null)
            {
                m_SgrPort.Dispose();
            }
        }
    }
}
