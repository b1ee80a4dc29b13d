using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// The tests share the formats file, the settings and the control pipe, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebAdminReader.Tests
{
    /// <summary>
    /// A port of the serial-port stand-in (stubs/SerialPort.cs): a FIFO in $WTA_STUBS_DIR/ports.
    /// </summary>
    internal static class StandInPort
    {
        internal const string STX = "\u0002";
        internal static string StubsFolder = Environment.GetEnvironmentVariable("WTA_STUBS_DIR") ?? "/tmp/wta-stubs";

        /// <summary>
        /// Makes the port unless it is there; true when this call made it.
        /// </summary>
        internal static bool Create(string portName)
        {
            string path = Path.Combine(StubsFolder, "ports", portName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (File.Exists(path))
            {
                return false;
            }
            Process.Start("mkfifo", path).WaitForExit();
            return true;
        }

        /// <summary>
        /// Takes away a port that Create made, and its lamp file, so the folder holds what it held before.
        /// </summary>
        internal static void Remove(string portName, bool created)
        {
            if (created)
            {
                File.Delete(Path.Combine(StubsFolder, "ports", portName));
                File.Delete(Path.Combine(StubsFolder, portName + ".lamp"));
            }
        }

        /// <summary>
        /// Writes as the reader does; the port must be open, or the FIFO waits for a reader.
        /// </summary>
        internal static void Write(string portName, string bytes)
        {
            using (FileStream fifo = new FileStream(Path.Combine(StubsFolder, "ports", portName), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                byte[] data = Encoding.ASCII.GetBytes(bytes);
                fifo.Write(data, 0, data.Length);
            }
        }
    }
}
