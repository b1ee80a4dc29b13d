using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;

namespace SGRAdminReaderLIB
{
    internal class FullToken
    {
        internal string BasicTokenString { get; private set; }
        internal eSGRBasicTokenType BasicTokenType { get; private set; }

        internal FullToken(string basicTokenString, eSGRBasicTokenType basicTokenType)
        {
            this.BasicTokenString = basicTokenString;
            this.BasicTokenType = basicTokenType;
        }
    }

    /// <summary>
    /// Rebuilds frames from single bytes and drops a repeated key code until 200 ms of silence
    /// pass.
    /// </summary>
    internal class RawKeyCodeParser
    {
        #region state constructs
        // an enumeration for stages in the Pelratec Frame Format
        private enum eParsingState { OutOfFrame, STX_Received };
        #endregion

        #region member data
        private eParsingState m_ParsingState;
        private string m_LastRawKeyCode;

        // Byte Frame format constants
        const int STX = 0x02;
        /// <summary>
        /// Holds one frame; a frame can be up to 23 bytes before it is dropped.
        /// </summary>
        byte[] m_Buffer;                    // receive buffer of 30 bytes
        int m_NextPos;
        System.Timers.Timer m_Timer;

        int m_EndOfFrameIndex;              // where the last complete message is in the buffer
        #endregion

        #region construct / destruct
        internal RawKeyCodeParser()
        {
            // first set up can start with a blank slate, first STX we see is the start of frame
            m_ParsingState = eParsingState.OutOfFrame;

            m_Buffer = new byte[30];        // frames are at most 24 bytes - so allow max of 30
            m_EndOfFrameIndex = 0;

            // Any 200 ms gap resets the parser and forgets the last code, so the same key can be
            // read again.
            m_Timer = new Timer(200);
            m_Timer.Enabled = false;
            m_Timer.Elapsed += new ElapsedEventHandler(m_Timer_Elapsed);
        }
        #endregion

        internal string ReadBuffer
        {
            get { return GetRawBytes(); }
        }


        // the big workhorse - reassemble frames from the bytes that are output to this routine.
        // Synchronized with the timeout, which runs on a thread-pool thread.
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal FullToken ByteReceived(int byteRx)
        {
            FullToken fullToken = null;

            switch (m_ParsingState)
            {
                case eParsingState.OutOfFrame:
                    if (byteRx == STX) // start of frame
                    {
                        m_Buffer[0] = (byte)byteRx;
                        m_NextPos = 1;
                        m_ParsingState = eParsingState.STX_Received;
                    }
                    break;

                case eParsingState.STX_Received:
                    // store the byte
                    m_Buffer[m_NextPos] = (byte)byteRx;
                    m_NextPos++;
                    
                    // A frame ends at the next STX, which is also stored; that STX is not used to
                    // start the next frame.
                    if (byteRx == STX)
                    {
                        // frame too short - treat this STX as the start of a new frame
                        if(m_NextPos < 13)
                        {
                            m_Buffer[0] = (byte)byteRx;
                            m_NextPos = 1;
                        }
                        else
                        {
                            fullToken = HandleCompleteFrame(m_Buffer, m_NextPos);
                            m_EndOfFrameIndex = m_NextPos;
                            m_NextPos = 0;
                            m_ParsingState = eParsingState.OutOfFrame;
                        }
                    }
                    else
                    {
                        // Without an end STX after 23 bytes the frame is dropped and the next STX
                        // starts again.
                        if (m_NextPos > 23)
                        {
                            m_NextPos = 0;
                            m_ParsingState = eParsingState.OutOfFrame;
                        }
                    }

                    break;
            }
            // Restarted after every byte, so the timeout counts from the last byte received.
            m_Timer.Stop();
            m_Timer.Start();
            return fullToken;
        }

        /// <summary>timeout - drop any partial frame and forget the last key code</summary>
        /// <param name="sender">timer</param>
        /// <param name="e">elapsed</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_Timer.Stop();

            // read invalid data drop it
            m_NextPos = 0;
            m_ParsingState = eParsingState.OutOfFrame;
            
            m_LastRawKeyCode = null;
        }

        private FullToken HandleCompleteFrame(byte[] buffer, int length)
        {
            if (buffer[0] != STX)
            {
                return null;
            }

            FullToken fullToken = null;

            // three cases
            // 1. transparent PACStandard - just echo what is supplied, with checksum test
            //    2 0 char * checksum
            if (buffer[1] == Convert.ToByte('2') && buffer[2] == Convert.ToByte('0'))
            {
                // XOR of bytes 3 to 10 must equal byte 11.
                if (!IsChecksumValid(buffer, 3, 10))
                {
                    return null;
                }
                fullToken = new FullToken(Encoding.ASCII.GetString(buffer, 3, 8), eSGRBasicTokenType.PACStandard);
            }
            // 2 PAC64 token - just echo what is supplied, with checksum test
            // STX 2 6 .. <16 char token Hex ASCII> checksum
            else if (buffer[1] == Convert.ToByte('2') && buffer[2] == Convert.ToByte('6'))
            {
                // PAC64 frames XOR bytes 0 to 20, STX included, against byte 21; 16 hex digits
                // start at byte 5.
                if (!IsChecksumValid(buffer, 0, 20))
                {
                    return null;
                }
                fullToken = new FullToken(Encoding.ASCII.GetString(buffer, 5, 16), eSGRBasicTokenType.PAC64);
            }
            // 3 PACStandard with the complex checksum
            else
            {
                // This case carries its second checksum in byte 1, so only byte 2 is checked.
                if(buffer[2] != Convert.ToByte('0'))
                {
                    return null;
                }
                if(!IsComplexChecksumValid(buffer))
                {
                    return null;
                }

                
                fullToken = new FullToken(Encoding.ASCII.GetString(buffer, 3, 8), eSGRBasicTokenType.PACStandard);
            }


            return CheckKeycodeIsNew(fullToken);
        }

        private bool IsChecksumValid(byte[] buffer, int first, int last)
        {
            bool isValid = false;

            byte checksum = 0x00;
            for (int i = first; i <= last; i++)
            {
                checksum = (byte)(checksum ^ buffer[i]);
            }
            if (checksum == buffer[last + 1])
            {
                isValid = true;
            }

            return isValid;
        }

        private bool IsComplexChecksumValid(byte[] buffer)
        {
            bool isValid = false;
            // add up bytes 3-10
            int sum = 61;
            int sumOfSums = 104;
            for (int i = 3; i <= 10; i++)
            {
                sum += buffer[i];
                sumOfSums += sum;
            }

            // keep 7 bits only
            sum &= 0x7F;
            sumOfSums &= 0x7F;

            // a checksum may not be STX - replace it with 125
            if (sum == STX)
            {
                sum = 125;
            }
            if (sumOfSums == STX)
            {
                sumOfSums = 125;
            }

            // The sum is in byte 11 and the sum of sums in byte 1.
            if (sum == buffer[11] && sumOfSums == buffer[1])
            {
                isValid = true;
            }

            return isValid;
        }

        private FullToken CheckKeycodeIsNew(FullToken fullToken)
        {
            // A repeated code while the key stays on the reader is reported only once.
            if ((m_LastRawKeyCode != null) && (m_LastRawKeyCode == fullToken.BasicTokenString))
            {
                return null;
            }

            m_LastRawKeyCode = fullToken.BasicTokenString;

            return fullToken;
        }

        private string GetRawBytes()
        {
            // Shows the last complete frame, including its end STX.
            return Encoding.ASCII.GetString(m_Buffer, 0, m_EndOfFrameIndex);
        }
    }
}
