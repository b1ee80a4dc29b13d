// Stand-in for System.IO.Pipes.NamedPipeServerStream, compiled into WebAdminReader when the build is
// not on Windows: Mono refuses the message mode and the constructor taking PipeSecurity that
// WtaNamedPipe asks for. Mono's own byte-mode pipe does the work, a Unix socket at
// /tmp/CoreFxPipe_<pipe name>. As on Windows, a pipe whose client has gone is broken and takes no
// new connection, so WtaNamedPipe makes a new one. The new one goes on with the broken one's
// socket, so a client that comes meanwhile waits for it, as it waits on Windows for a busy pipe,
// instead of being cut off.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace WebAdminReader
{
    internal class NamedPipeServerStream : IDisposable
    {
        static System.IO.Pipes.NamedPipeServerStream m_DisconnectedPipe;
        System.IO.Pipes.NamedPipeServerStream m_Pipe;
        bool m_Broken;

        public NamedPipeServerStream(string pipeName, PipeDirection direction, int maxNumberOfServerInstances, PipeTransmissionMode transmissionMode,
            PipeOptions options, int inBufferSize, int outBufferSize, PipeSecurity pipeSecurity)
        {
            m_Pipe = Interlocked.Exchange(ref m_DisconnectedPipe, null)
                ?? new System.IO.Pipes.NamedPipeServerStream(pipeName, direction, maxNumberOfServerInstances, PipeTransmissionMode.Byte, options);
        }

        public bool IsConnected
        {
            get { return !m_Broken && m_Pipe.IsConnected; }
        }

        public IAsyncResult BeginWaitForConnection(AsyncCallback callback, object state)
        {
            if (m_Broken)
            {
                throw new IOException("Pipe is broken.");
            }
            return m_Pipe.BeginWaitForConnection(callback, state);
        }

        public void EndWaitForConnection(IAsyncResult asyncResult)
        {
            m_Pipe.EndWaitForConnection(asyncResult);
        }

        public IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return m_Pipe.BeginRead(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// No bytes, or a reset, means the client has closed its end.
        /// </summary>
        public int EndRead(IAsyncResult asyncResult)
        {
            m_Broken = true;
            int count = m_Pipe.EndRead(asyncResult);
            m_Broken = (count == 0);
            return count;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            m_Pipe.Write(buffer, offset, count);
        }

        public void Dispose()
        {
            if (m_Broken)
            {
                m_Pipe.Disconnect();
                m_DisconnectedPipe = m_Pipe;
            }
            else
            {
                m_Pipe.Dispose();
            }
        }
    }
}
