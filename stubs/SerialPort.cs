// Stand-in for System.IO.Ports.SerialPort, compiled into both assemblies when the build is not on
// Windows: Mono's SerialPort cannot serve the reader here (ReceivedBytesThreshold and ParityReplace
// throw, Open fails on the DTR/RTS ioctl, DataReceived is never raised) and the reader device is not
// here. A port is a FIFO of the port's name (COM3) in the folder $WTA_STUBS_DIR/ports (default
// /tmp/wta-stubs/ports); stubs/present_card.py writes a reader's frames into it. Each change of RTS,
// the reader's green lamp, is added as a line to $WTA_STUBS_DIR/<port>.lamp. DataReceived is raised
// through the synchronization context of the thread that opened the port, where it has one: Mono's
// tray balloons show only from the thread that runs the message loop.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.IO.Ports
{
    internal class SerialDataReceivedEventArgs : EventArgs
    {
        internal SerialDataReceivedEventArgs(SerialData eventType)
        {
            EventType = eventType;
        }

        public SerialData EventType { get; private set; }
    }

    internal class SerialPort : IDisposable
    {
        static string m_StubsFolder = Environment.GetEnvironmentVariable("WTA_STUBS_DIR") ?? "/tmp/wta-stubs";
        static string m_PortsFolder = Path.Combine(m_StubsFolder, "ports");

        string m_PortName;
        FileStream m_Fifo;
        Thread m_ReadThread;
        SynchronizationContext m_OpenersContext;
        Queue<byte> m_Received = new Queue<byte>();
        bool m_RtsEnable;

        public SerialPort(string portName, int baudRate, Parity parity, int dataBits)
        {
            m_PortName = portName;
        }

        public event EventHandler<SerialDataReceivedEventArgs> DataReceived;

        public int ReceivedBytesThreshold { get; set; } = 1;
        public int ReadTimeout { get; set; }
        public byte ParityReplace { get; set; }
        public bool DtrEnable { get; set; }

        public bool IsOpen
        {
            get { return m_Fifo != null; }
        }

        public bool RtsEnable
        {
            get { return m_RtsEnable; }
            set
            {
                m_RtsEnable = value;
                string lampLine = string.Format("{0:HH:mm:ss.fff} RTS {1}\n", DateTime.Now, value ? "on" : "off");
                File.AppendAllText(Path.Combine(m_StubsFolder, m_PortName + ".lamp"), lampLine);
            }
        }

        public int BytesToRead
        {
            get { lock (m_Received) return m_Received.Count; }
        }

        public static string[] GetPortNames()
        {
            if (!Directory.Exists(m_PortsFolder))
            {
                return new string[0];
            }
            return Directory.GetFiles(m_PortsFolder).Select(Path.GetFileName).ToArray();
        }

        /// <summary>
        /// Opened for reading and writing, so the open does not wait for a writer and a writer
        /// closing its end gives no end of file.
        /// </summary>
        public void Open()
        {
            m_OpenersContext = SynchronizationContext.Current;
            m_Fifo = new FileStream(Path.Combine(m_PortsFolder, m_PortName), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            m_ReadThread = new Thread(ReadFifo) { IsBackground = true };
            m_ReadThread.Start();
        }

        public int ReadByte()
        {
            lock (m_Received) return m_Received.Dequeue();
        }

        /// <summary>
        /// One byte written into the FIFO wakes the reading thread, which then finds the port
        /// closed and ends.
        /// </summary>
        public void Close()
        {
            FileStream fifo = m_Fifo;
            if (fifo != null)
            {
                m_Fifo = null;
                fifo.WriteByte(0);
                fifo.Flush();
                m_ReadThread.Join();
                fifo.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }

        private void RaiseDataReceived(object state)
        {
            EventHandler<SerialDataReceivedEventArgs> handler = DataReceived;
            if (handler != null)
            {
                handler(this, new SerialDataReceivedEventArgs(SerialData.Chars));
            }
        }

        private void ReadFifo()
        {
            FileStream fifo = m_Fifo;
            byte[] buffer = new byte[64];
            int count;
            while ((count = fifo.Read(buffer, 0, buffer.Length)) > 0 && m_Fifo == fifo)
            {
                bool thresholdReached;
                lock (m_Received)
                {
                    for (int i = 0; i < count; i++)
                    {
                        m_Received.Enqueue(buffer[i]);
                    }
                    thresholdReached = m_Received.Count >= ReceivedBytesThreshold;
                }
                if (thresholdReached && m_OpenersContext != null)
                {
                    m_OpenersContext.Post(RaiseDataReceived, null);
                }
                else if (thresholdReached)
                {
                    RaiseDataReceived(null);
                }
            }
        }
    }
}
