using SGRAdminReaderLIB;
using Xunit;

namespace WebAdminReader.Tests
{
    /// <summary>
    /// Expected parts worked out by hand from the built-in formats (IDs 1 to 6 in the order
    /// KeyFormatDatabase creates them).
    /// </summary>
    public class KeyCodeAnalyserTests
    {
        ISGRAdminReaderLIB m_Controller = SGRController.CreateController();

        [Fact]
        public void PACStandardCodesWithBit23AreUnscrambledToDecimalFacilityAndToken()
        {
            // 0x04A12345: bit 26 moves to 24, bit 21 to 22, low 20 bits stay: 0x01412345, so
            // facility 0x141 = 321 and token 0x2345 = 9029. Only the last 8 digits count.
            KeyCodeParts parts = m_Controller.AnalyseTokenCode("FF04A12345", eSGRBasicTokenType.PACStandard, 0);
            Assert.True(parts.Bit23Set);
            Assert.Equal("321", parts.FacilityCodeString);
            Assert.Equal("9029", parts.TokenCodeString);

            parts = m_Controller.AnalyseTokenCode("00412345", eSGRBasicTokenType.PACStandard, 0);
            Assert.False(parts.Bit23Set);
            Assert.Equal("", parts.FacilityCodeString);
            Assert.Equal("00412345", parts.TokenCodeString);
        }

        [Theory]
        // 8-digit format: the last 8 hex digits are the token.
        [InlineData(1, "0000000012ABCDEF", "", "12ABCDEF")]
        // Wiegand 26 (universal): 24 data bits, facility 0x3A = 58, token 0x5C7B = 23675.
        [InlineData(3, "00000000023A5C7B", "58", "23675")]
        // Corporate 1000: two leading parity bits, so 32 data bits: facility 0xABC, token 0x12345.
        [InlineData(5, "00000000ABC12345", "2748", "74565")]
        public void PAC64CodesAreSplitByTheChosenFormat(int formatID, string code, string facility, string token)
        {
            KeyCodeParts parts = m_Controller.AnalyseTokenCode(code, eSGRBasicTokenType.PAC64, formatID);
            Assert.Equal(facility, parts.FacilityCodeString);
            Assert.Equal(token, parts.TokenCodeString);
            Assert.Equal("", parts.IssuePartString);
        }

        [Fact]
        public void APAC64CodeWithAnUnknownFormatGivesNull()
        {
            Assert.Null(m_Controller.AnalyseTokenCode("00000000023A5C7B", eSGRBasicTokenType.PAC64, 99));
        }

        [Fact]
        public void ASmartCardSerialNumberBecomesACodeWithBit23()
        {
            string code = m_Controller.ConvertSmartCardSerialNumber("305419896");
            Assert.Matches("^[0-9A-F]{8}$", code);
            Assert.True(m_Controller.AnalyseTokenCode(code, eSGRBasicTokenType.PACStandard, 0).Bit23Set);
            Assert.Throws<System.FormatException>(() => m_Controller.ConvertSmartCardSerialNumber("12AB"));
        }
    }
}
