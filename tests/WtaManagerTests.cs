using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SGRAdminReaderLIB;
using Xunit;

namespace WebAdminReader.Tests
{
    /// <summary>
    /// The tray program's manager, with its own settings store (the current user's registry):
    /// each test starts as a first start, and the settings that were there are put back after.
    /// Needs a display (Xvfb) for the tray icon.
    /// </summary>
    public class WtaManagerTests : IDisposable
    {
        const string SettingsKey = @"Software\WELRENIX International\EKA\WebAdminReader";
        Dictionary<string, object> m_SavedSettings = new Dictionary<string, object>();
        /// <summary>
        /// GetTempFileName creates an empty file. Tests point KeycodeFilePath at it and delete it
        /// to see whether a delivery writes it again.
        /// </summary>
        string m_KeycodeFile = Path.GetTempFileName();
        WtaManager m_Manager;
        /// <summary>
        /// True only when this test made COM91, so Dispose leaves a port that was already there.
        /// </summary>
        bool m_CreatedPort;

        public WtaManagerTests()
        {
            // The values are cleared, not the key deleted: the pipe's callbacks can still read the
            // key on a pool thread after Dispose, and Mono's registry fails a key deleted meanwhile.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    m_SavedSettings[name] = key.GetValue(name);
                    key.DeleteValue(name);
                }
            }
            m_CreatedPort = StandInPort.Create("COM91");
            // The field is static, so without this reset a keycode shown by an earlier test's
            // manager would carry over into the next test.
            typeof(WtaManager).GetField("m_LastDisplayedKeyCode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            WtaSettings.Settings = null;
            m_Manager = new WtaManager();
        }

        public void Dispose()
        {
            m_Manager.Dispose();
            StandInPort.Remove("COM91", m_CreatedPort);
            File.Delete(m_KeycodeFile);
            // Values written during the test are cleared first, so only the saved ones remain
            // afterwards.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }
                foreach (KeyValuePair<string, object> setting in m_SavedSettings)
                {
                    key.SetValue(setting.Key, setting.Value);
                }
            }
        }

        [Fact]
        public void AFirstStartPicksFormat1DisplayKeycodeAndAPort()
        {
            m_Manager.Startup();

            string portName = WtaSettings.Settings.SerialPortName;
            Assert.True(File.Exists(Path.Combine(StandInPort.StubsFolder, "ports", portName)));
            Assert.Equal(1, WtaSettings.Settings.CardFormatID);
            Assert.True(WtaSettings.Settings.DisplayKeycodeLocally);
            // The status shows the last key on one line, then the port and the chosen format's
            // description.
            Assert.Equal("Last key: No key yet! \n" + portName + "    8 hex digit Secure Sector (Deprecated format)", m_Manager.GetStatusText());
        }

        [Fact]
        public void AReadCardIsWrittenToTheKeycodeFileOnceWithin300ms()
        {
            WtaSettings.Settings.CardFormatID = 6;
            WtaSettings.Settings.KeycodeFilePath = m_KeycodeFile;
            m_Manager.Startup();
            // Startup turns local display on at a first start, as the test above shows, so it is
            // turned off afterwards.
            WtaSettings.Settings.DisplayKeycodeLocally = false;

            // With format 6, the hex 023A5C7B gives 58 from its 0x3A byte and 23675 from the
            // 0x5C7B below it.
            m_Manager.DeliverKeycode("00000000023A5C7B", eSGRBasicTokenType.PAC64);
            Assert.Equal("58-23675", File.ReadAllText(m_KeycodeFile));
            File.Delete(m_KeycodeFile);
            m_Manager.DeliverKeycode("00000000023A5C7B", eSGRBasicTokenType.PAC64);
            // The same code delivered again at once is not written a second time.
            Assert.False(File.Exists(m_KeycodeFile));
            Thread.Sleep(400);
            // After 400 ms, past the 300 ms window, the same code is written again.
            m_Manager.DeliverKeycode("00000000023A5C7B", eSGRBasicTokenType.PAC64);
            Assert.True(File.Exists(m_KeycodeFile));
        }

        [Fact]
        public void WithHashKeycodeTheHashIsDelivered()
        {
            // Written to the registry before Startup, so the manager reads it from there.
            new WtaSettingsStore().SaveBoolSetting("HashKeycode", true);
            WtaSettings.Settings.KeycodeFilePath = m_KeycodeFile;
            m_Manager.Startup();
            WtaSettings.Settings.DisplayKeycodeLocally = false;

            // 0x12ABCDEF with every bit flipped; the 8-digit format keeps the last 8 digits.
            m_Manager.DeliverKeycode("0000000012ABCDEF", eSGRBasicTokenType.PAC64);
            Assert.Equal("ED543210", File.ReadAllText(m_KeycodeFile));
        }

        [Fact]
        public void DropPortAndUsePortThroughThePipeAreAnsweredAck()
        {
            // Uses the port the constructor ensured exists.
            WtaSettings.Settings.SerialPortName = "COM91";
            m_Manager.Startup();

            Assert.Equal("ACK", SendThroughPipe("DROP_PORT"));
            Assert.StartsWith("Not active.\n(COM91)", m_Manager.GetStatusText());
            Assert.Equal("ACK", SendThroughPipe("USE_PORT"));
            Assert.StartsWith("Last key: ", m_Manager.GetStatusText());
        }

        [Fact]
        public void APipeClientThatLeavesWithoutReadingTheAckLeavesThePipeAnswering()
        {
            WtaSettings.Settings.SerialPortName = "COM91";
            m_Manager.Startup();

            // The request is written without a terminator, and the client is closed without ever
            // reading the answer. The pause gives the server time to handle the command and reply
            // into a closed pipe.
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", "WtaControlPipe", PipeDirection.InOut))
            {
                client.Connect(5000);
                client.Write(Encoding.UTF8.GetBytes("DROP_PORT"), 0, 9);
                Thread.Sleep(500);
            }
            Assert.Equal("ACK", SendThroughPipe("USE_PORT"));
        }

        /// <summary>
        /// Connects with a five-second timeout and sends the message with no terminator. It then
        /// makes one read of up to 3 bytes and returns whatever arrived, so a short read gives a
        /// shorter answer.
        /// </summary>
        string SendThroughPipe(string message)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", "WtaControlPipe", PipeDirection.InOut))
            {
                client.Connect(5000);
                byte[] request = Encoding.UTF8.GetBytes(message);
                client.Write(request, 0, request.Length);
                byte[] answer = new byte[3];
                int count = client.Read(answer, 0, answer.Length);
                return Encoding.ASCII.GetString(answer, 0, count);
            }
        }
    }
}
