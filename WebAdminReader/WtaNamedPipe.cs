/*
 * Runs a named-pipe server that lets another process drop or retake the serial port. One pipe
 * instance serves one client at a time. Each message is read asynchronously into a fixed buffer,
 * acted on and acknowledged with ACK. The server then either reads again from the same client or
 * waits for a new one. A failure disposes the stream and builds a fresh pipe, and once Dispose has
 * run no new pipe is started.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace WebAdminReader
{
    class WtaNamedPipe : IDisposable
    {
        NamedPipeServerStream m_pipeServer;
        WtaManager m_manager;
        /// <summary>
        /// Each read fills at most 200 bytes, and only the byte count reported by EndRead is
        /// decoded.
        /// </summary>
        byte[] m_pipeBuffer = new byte[200]; 
        /// <summary>
        /// StartPipe checks this flag, so a callback that fails after Dispose builds no new pipe.
        /// </summary>
        bool m_disposed;

        internal WtaNamedPipe(WtaManager manager)
        {
            m_manager = manager;
            StartPipe(false);
        }

        public void Dispose()
        {
            // A wait or read still pending ends in an error once the pipe is gone; no new pipe then.
            m_disposed = true;
            if (m_pipeServer != null)
            {
                m_pipeServer.Dispose();
            }
        }

        /// <summary>
        /// isRecursing is passed on, so that a failed wait is retried with a new pipe only once in
        /// a chain.
        /// </summary>
        private void StartPipe(bool isRecursing)
        {
            if (!m_disposed && CreatePipe())
            {
                AllowForClientConnections(isRecursing);
            }
        }

        /// <summary>
        /// Grants read and write access to the world SID and allows a single server instance in
        /// message mode with asynchronous I/O. On failure it returns false and nothing is
        /// listening.
        /// </summary>
        private bool CreatePipe()
        {
            bool result = true;
            try
            {
                PipeSecurity pipeSecurity = new PipeSecurity();
                var pipeAccessRule = new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null)
                                                                 , PipeAccessRights.ReadWrite
                                                                 , AccessControlType.Allow);
                pipeSecurity.AddAccessRule(pipeAccessRule);
                m_pipeServer = new NamedPipeServerStream("WtaControlPipe", PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 0, 0, pipeSecurity);
            }
            catch (Exception exc)
            {
                result = false;
                if (WtaSettings.Settings.InDiagnosticsMode)
                    MessageBox.Show(string.Format("ERROR creating named pipe.  Ex: {0}", exc.Message), "Web Admin Reader");
            }

            return result;
        }

        /// <summary>
        /// Only an IOException or ObjectDisposedException leads to a rebuild, and only when not
        /// already inside one. Other errors, or a second failure, leave the server with no pending
        /// wait.
        /// </summary>
        private void AllowForClientConnections(bool isRecursing)
        {
            try
            {
                m_pipeServer.BeginWaitForConnection(ClientConnectReceived, null);
            }
            catch (Exception exc)
            {
                if (exc is IOException || exc is ObjectDisposedException)
                {
                    if (!isRecursing)
                    {
                        m_pipeServer.Dispose();
                        StartPipe(true);
                    }
                }
            }
        }

        /// <summary>
        /// Ending the wait and starting the first read share one try block, so a failure in either
        /// replaces the pipe.
        /// </summary>
        private void ClientConnectReceived(IAsyncResult asyncResult)
        {
            try
            {
                m_pipeServer.EndWaitForConnection(asyncResult);
                m_pipeServer.BeginRead(m_pipeBuffer, 0, m_pipeBuffer.Length, ReadComplete, null);
            }
            catch (Exception exc)
            {
                if (WtaSettings.Settings.InDiagnosticsMode)
                    MessageBox.Show(string.Format("ERROR establishing read on named pipe.  Ex: {0}", exc.Message), "Web Admin Reader");

                m_pipeServer.Dispose();
                StartPipe(true);
            }
        }

        /// <summary>
        /// Receives a control message from the pipe client
        /// </summary>
        /// <param name="readResult"></param>
        private void ReadComplete(IAsyncResult readResult)
        {
            try
            {
                // A zero length, as when the client has closed its end, skips both the action and
                // the ACK. SetupForNextRequest then finds no connection and waits for a new
                // client.
                Int32 messageLength = m_pipeServer.EndRead(readResult);
                if (messageLength > 0)
                {
                    string messageString = System.Text.Encoding.UTF8.GetString(m_pipeBuffer, 0, messageLength);
                    ActOnMessage(messageString);
                    GiveAck();
                }

                SetupForNextRequest();
            }
            catch (Exception exc)
            {
                if (WtaSettings.Settings.InDiagnosticsMode)
                    MessageBox.Show(string.Format("ERROR reading from named pipe.  Ex: {0}", exc.Message), "Web Admin Reader");

                m_pipeServer.Dispose();
                StartPipe(true);
            }
        }

        /// <summary>
        /// Sends the three ASCII bytes ACK after every non-empty message, whether or not the
        /// command was recognised.
        /// </summary>
        private void GiveAck()
        {
            try
            {
                string ack = "ACK";
                byte[] answer = System.Text.Encoding.ASCII.GetBytes(ack);
                m_pipeServer.Write(answer, 0, answer.Length);
            }
            catch (Exception exc)
            {
                if (WtaSettings.Settings.InDiagnosticsMode)
                    MessageBox.Show(string.Format("ERROR sending 'ack' on named pipe.  Ex: {0}", exc.Message), "Web Admin Reader");
                
                m_pipeServer.Dispose();
                StartPipe(true);
            }
        }

        /// <summary>
        /// A client that is still connected may send further messages on the same stream; otherwise
        /// a new connection wait is begun.
        /// </summary>
        private void SetupForNextRequest()
        {
            if (m_pipeServer.IsConnected)
            {
                m_pipeServer.BeginRead(m_pipeBuffer, 0, m_pipeBuffer.Length, ReadComplete, null);
            }
            else
            {
                AllowForClientConnections(false);
            }
        }

        /// <summary>
        /// Only the first space-separated word is matched, and unknown commands are ignored but
        /// still acknowledged. DROP_PORT COM3 drops COM3 if it is the saved port, and DROP_PORT
        /// alone drops the current one. USE_PORT ignores any argument and re-enables the saved
        /// port.
        /// </summary>
        private void ActOnMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            var allParts = message.Split(' ');
            switch (allParts[0])
            {
                case "DROP_PORT":
                    string portName = allParts.Length > 1 ? allParts[1] : null;
                    m_manager.DropPort(portName);
                    break;

                case "USE_PORT":
                    m_manager.UsePort(null);
                    break;
            }
        }
    }
}
