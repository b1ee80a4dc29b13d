using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using SGRAdminReaderLIB;
using Xunit;
using static WebAdminReader.Tests.StandInPort;

namespace WebAdminReader.Tests
{
    /// <summary>
    /// A reader on a stand-in port, with frames laid out by hand: "20" (XOR of bytes 3-10 in byte
    /// 11), "26" PAC64 (XOR of bytes 0-20 in byte 21) and the sum kind (sum in byte 11, sum of
    /// sums in byte 1).
    /// </summary>
    public class SGRAdminReaderTests : IDisposable
    {
        const string Frame20 = STX + "20" + "12345678" + "\u0008" + STX;
        const string Frame26 = STX + "2600" + "0000000012ABCDE0" + "t" + STX;
        const string FrameSum = STX + "\\0" + "87654321" + "a" + STX;

        /// <summary>
        /// BlockingCollection lets the test thread wait for codes added from whichever thread the
        /// reader calls back on.
        /// </summary>
        BlockingCollection<string> m_Codes = new BlockingCollection<string>();
        ISGRAdminReader m_Reader;
        bool m_CreatedPort;

        public SGRAdminReaderTests()
        {
            m_CreatedPort = Create("COM91");
            m_Reader = SGRController.CreateController().CreateAdminReader("COM91", (code, tokenType) => m_Codes.Add(code + " " + tokenType));
        }

        public void Dispose()
        {
            m_Reader.Dispose();
            Remove("COM91", m_CreatedPort);
        }

        string NextCode(int waitMilliseconds = 2000)
        {
            string code;
            // TryTake leaves null when nothing arrives in time, which is how the tests assert that
            // no code came.
            m_Codes.TryTake(out code, waitMilliseconds);
            return code;
        }

        [Theory]
        [InlineData(Frame20, "12345678 PACStandard")]
        [InlineData(Frame26, "0000000012ABCDE0 PAC64")]
        [InlineData(FrameSum, "87654321 PACStandard")]
        public void EachFrameKindReachesTheCallback(string frame, string expected)
        {
            Write("COM91", frame);
            Assert.Equal(expected, NextCode());
        }

        [Fact]
        public void FramesWithABadChecksumOrTooShortAreDropped()
        {
            // Each bad frame differs from a good one in one way: the checksum byte is changed, a
            // digit is missing, or the sum byte is changed.
            Write("COM91", STX + "20" + "12345678" + "\u0009" + STX);
            Write("COM91", STX + "20" + "1234567" + "\u000F" + STX);
            Write("COM91", STX + "\\0" + "87654321" + "b" + STX);
            Write("COM91", Frame20);
            Assert.Equal("12345678 PACStandard", NextCode());
            // Only the good frame may give a code, so nothing more arrives within 300 ms.
            Assert.Null(NextCode(300));
        }

        [Fact]
        public void ARepeatIsDroppedUntil200msOfQuiet()
        {
            // Three back-to-back copies of the same frame still give a single code.
            Write("COM91", Frame20 + Frame20);
            Write("COM91", Frame20);
            Assert.Equal("12345678 PACStandard", NextCode());
            Assert.Null(NextCode(300));
            // The 300 ms wait above is longer than the 200 ms of quiet, so the same frame counts
            // as a new read.
            Write("COM91", Frame20);
            Assert.Equal("12345678 PACStandard", NextCode());
        }

        [Fact]
        public void TheLastCodeIsShownAgainWithItsFrame()
        {
            // Before any read the buffer is empty, and showing the last code again has nothing to
            // show.
            Assert.Equal("", m_Reader.GetReadBuffer());
            m_Reader.RedisplayLastKeyCode();
            Assert.Null(NextCode(300));

            Write("COM91", Frame26);
            NextCode();
            m_Reader.RedisplayLastKeyCode();
            Assert.Equal("0000000012ABCDE0 PAC64", NextCode());
            // The read buffer holds the whole last frame, both STX bytes included.
            Assert.Equal(Frame26, m_Reader.GetReadBuffer());
        }

        [Fact]
        public void TheGreenLampLightsForASecondAfterARead()
        {
            string lampFile = Path.Combine(StubsFolder, "COM91.lamp");
            Write("COM91", FrameSum);
            NextCode();
            // Checked 300 ms after the read and again about 1.3 s after it, on either side of a
            // lamp that stays on for one second.
            Thread.Sleep(300);
            Assert.EndsWith("RTS on\n", File.ReadAllText(lampFile));
            Thread.Sleep(1000);
            Assert.EndsWith("RTS off\n", File.ReadAllText(lampFile));
        }
    }
}
