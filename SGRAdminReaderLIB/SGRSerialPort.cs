namespace SGRAdminReaderLIB
{
    using System;
    using System.IO.Ports;

    /// <summary> For serial comms helpers  -  uses managed Framework 4.0 serial port  </summary>
    internal class SGRSerialPort
    {
        SerialPort m_Port;
        /// <summary>
        /// The reader runs 4800 baud, 7 data bits, odd parity.
        /// </summary>
        const int m_BaudRate = 4800;        // the reader runs at 4800 baud
        const int m_DataBits = 7;           // 7 data bits
        
        SGRAdminReader m_Reader;            // just a call back site

        #region construct/destruct
        internal SGRSerialPort(string portName, SGRAdminReader reader)
        {
            m_Reader = reader;

            m_Port = new SerialPort(portName, m_BaudRate, Parity.Odd, m_DataBits);

            Initialise();
        }

        /// <summary>  configure and open the port, then hook up the receive handler</summary>
        void Initialise()
        {
            if (m_Port.IsOpen)
            {
                m_Port.Close();
            }

            try
            {
                // Enforce Pelratec Controller Settings
                m_Port.ReceivedBytesThreshold = 12;     // event fires when we get the last character - not one by one
                m_Port.ReadTimeout = -1;                // no read timeout
                m_Port.ParityReplace = (byte)'\0';      // bytes with parity errors are not replaced

                m_Port.Open();
                // Must be set after Open, since the device is powered from DTR.
                m_Port.DtrEnable = true;                // always a voltage on DTR to power the Pelratec Device
                // The RTS pulse wakes the device; it is then dropped again to save power.
                SetRtsEnable(true);                     // wakes Pelratec Device
                SetRtsEnable(false);                    // letting Pelratec Device sleep - less power used
            }
            catch (System.Exception)
            {
                throw;
            }

            // Hooked only after a successful open, so a failed open leaves no handler.
            m_Port.DataReceived += SerialDataReceived;   // hook up event handler
        }


        /// <summary>Drop RTS to save power, or bring the device out of sleep</summary>
        /// <param name="enable">Set true to keep RTS enabled </param>
        internal void SetRtsEnable(bool enable)
        {
            if (m_Port != null)
            {
                m_Port.RtsEnable = enable;              // SET TRUE WE NEED CHARACTERS    
            }
        }
        internal void Dispose()
        {
            if (m_Port != null)
            {
                try
                {
                    // Unhooked before closing so no callback runs against a closed port.
                    m_Port.DataReceived -= SerialDataReceived;      // unhook the event handler so no callbacks
                }
                catch (Exception)
                { }

                if (m_Port.IsOpen)
                {
                    m_Port.Close();
                }

                m_Port.Dispose();
                m_Port = null;
            }
        }
        #endregion

        /// <summary>Passes every received byte on to the reader</summary>
        /// <param name="sender">serial port</param>
        /// <param name="args">serial port data received event args</param>
        private void SerialDataReceived(object sender, SerialDataReceivedEventArgs args)
        {
            // Runs on a serial port thread; exceptions are kept here so they do not reach that
            // thread.
            try
            {
                if( (m_Port == null) || (m_Reader == null) )
                {
                    return;
                }

                if (args.EventType == SerialData.Chars)
                {
                    // Drains everything waiting, so bytes under the threshold from an earlier
                    // event are read too.
                    while (m_Port.BytesToRead > 0)
                    {
                        m_Reader.ByteReceived(m_Port.ReadByte());
                    }
                }
            }
            catch (Exception)
            {
                // eat it - stay safe!
            }

        }
    }
}
