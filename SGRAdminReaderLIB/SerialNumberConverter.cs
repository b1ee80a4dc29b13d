/*
 * Turns a decimal serial number string into an 8-digit upper-case hex key code. GetSerialNumber
 * picks 32 bits from the number, and ScrambleInput mixes 30 of them. GenerateHexOutput spells the
 * result as hex digits in a 12-byte buffer headed by STX, '2', '0', like the frames
 * RawKeyCodeParser accepts, and returns only the 8 digits.
 */
namespace SGRAdminReaderLIB
{
    internal class SerialNumberConverter
    {
        private const int ASC_STX = 0x02;
        private const uint LONG_NUDGE = 677587232;

        internal static string ConvertSerialNumber(string serialNumber)
        {
            string convertedNumber = "";

            try
            {
                // ToUInt64 throws for empty, negative or non-numeric text; the catch rethrows, so
                // such errors reach the caller.
                convertedNumber = GenerateHexOutput(ScrambleInput(GetSerialNumber(System.Convert.ToUInt64(serialNumber), false)));
            }
            catch (System.Exception)
            {
                throw;
            }

            return convertedNumber;
        }

        private static uint ScrambleInput(uint inputValue)
        {
            byte polyByte, mask;
            byte[] theBytes = new byte[4];

            byte[] theNode = new byte[4];
            theNode[0] = System.Convert.ToByte('P');
            theNode[1] = System.Convert.ToByte('A');
            theNode[2] = System.Convert.ToByte('C');
            theNode[3] = System.Convert.ToByte(' ');

            uint working32;

            short i;

            working32 = inputValue;
            // Only 30 bits are used; the addition wraps around in 32 bits.
            working32 &= 0x3FFFFFFF;
            working32 += LONG_NUDGE;

            // Sixteen passes take two bits of working32 at a time, so byte j receives bit pairs j,
            // j+4, j+8 and j+12, the last in its top two bits; working32 ends at zero.
            for (i = 0; i < 4; i++)
            {
                for (short j = 0; j < 4; j++)
                {
                    theBytes[j] >>= 2;
                    theBytes[j] |= (byte)((byte)working32 << 6);
                    working32 >>= 2;
                }
            }

            for (i = 0; i < 4; i++)
            {
                theBytes[i] += theNode[i];
            }

            polyByte = theBytes[0];
            byte temp = (byte)(polyByte & 1);
            mask = 1;

            // Each bit from 1 to 7 flips when the already updated bit below it is set, so every
            // bit becomes the XOR of itself and all lower bits.
            for (i = 1; i < 8; i++)
            {
                mask <<= 1;
                if (temp != 0)
                    polyByte ^= mask;
                temp = (byte)(polyByte & mask);
            }

            theBytes[0] = polyByte;

            if ((theBytes[0] & 0x52) == 0)
            {
                polyByte = theBytes[1];
                theBytes[1] = theBytes[2];
                theBytes[2] = polyByte;
            }

            polyByte = theBytes[0];
            // Rotates byte 0 left by five bits; the shift stays within 8 bits because polyByte is
            // a byte.
            polyByte <<= 5;
            theBytes[0] = (byte)(polyByte | (theBytes[0] >> 3));
            polyByte = theBytes[0];

            // Each of bytes 1 to 3 becomes the XOR of itself and every byte before it.
            for (i = 1; i < 4; i++)
            {
                polyByte ^= theBytes[i];
                theBytes[i] = polyByte;
            }

            // Byte 0 ends up as the least significant byte.
            for (i = 3; i >= 0; i--)
            {
                working32 <<= 8;
                working32 |= theBytes[i];
            }

            working32 &= 0x3FFFFFFF;
            return working32;
        }

        private static string GenerateHexOutput(uint inputValue)
        {
            byte checksum;
            byte result;
            ushort workSpace;
            uint workSpace2;
            byte[] asciiResult = new byte[0x0C];

            asciiResult[0] = System.Convert.ToByte(ASC_STX);
            asciiResult[1] = System.Convert.ToByte('2');
            asciiResult[2] = System.Convert.ToByte('0');

            short i;

            checksum = 0x00;

            // Input bits 0-15 become the last four digits, least significant digit last; the upper
            // half feeds digits 3 to 6.
            workSpace = (ushort)inputValue;
            workSpace2 = (ushort)(inputValue >> 16);
            
            for (i = 0; i < 4; i++)
            {
                asciiResult[asciiResult.Length - 2 - i] = (byte)ProcessData(ref checksum, workSpace);
                workSpace >>= 4;
            }
            asciiResult[6] = (byte)ProcessData(ref checksum, workSpace2);
            workSpace2 >>= 3;
            // Digit 5 takes input bits 20-21 with bit 3 always set and bit 0 clear, so the 32-bit
            // value the 8 digits spell always has bit 23 set, the bit CheckForWiegandUniversal
            // tests; shifting by 3 rather than 4 is what lines bits 20-21 up with this digit.
            result = (byte)((8) | (workSpace2 & 6));
            asciiResult[5] = (byte)ProcessData(ref checksum, result);
            workSpace2 >>= 3;
            asciiResult[4] = (byte)ProcessData(ref checksum, workSpace2);
            workSpace2 >>= 4;
            asciiResult[3] = (byte)ProcessData(ref checksum, workSpace2);

            // If the XOR of the digits equals STX, the first call takes digit 5 back out of the
            // checksum and the second puts it in again with bit 0 set, which changes the returned
            // digit; the checksum byte itself is never stored.
            if (checksum == ASC_STX)
            {
                ProcessData(ref checksum, result);
                asciiResult[5] = (byte)ProcessData(ref checksum, (uint)(result | 1));
            }
            string readout = "";
            foreach (byte b in asciiResult)
            {
                readout += System.Convert.ToChar(b).ToString();
            }
            // Characters 3 to 10 are the eight hex digits.
            return (readout.Substring(0x03, 8));
        }

        private static char ProcessData(ref byte checksum, uint data)
        {
            // Only the low nibble is used: 11 gives 'B'.
            byte digit = (byte)(data & 0x0F);
            char asciiHex;
            if (digit <= 9)
                asciiHex = (char)('0' + digit);
            else
                asciiHex = (char)('A' + digit - 10);
            checksum = (byte)(checksum ^ asciiHex);
            return (asciiHex);
        }

        private static uint GetSerialNumber(ulong inputValue, bool reverseByteOrder)
        {
            int bytePos;
            uint result = 0;
            ulong workspace = inputValue;
            byte[] theValue = new byte[8];
            byte[] ctValue = new byte[4];

            for (bytePos = 0; bytePos < 8; bytePos++)
            {
                if (reverseByteOrder)
                {
                    theValue[7 - bytePos] = (byte)(workspace & 0xFF);
                }
                else
                {
                    theValue[bytePos] = (byte)(workspace & 0xFF);
                }

                workspace >>= 8;
            }

            int sourcePos = 0;
            // Skips up to four zero low-order bytes and takes the next four: 0x1234567800 gives
            // 0x12345678, and 0 gives 0.
            while (theValue[sourcePos] == 0 && sourcePos < 4)
                sourcePos++;

            for (bytePos = 0; bytePos < 4; bytePos++)
            {
                ctValue[bytePos] = theValue[sourcePos++];
            }

            result = 0;
            for (bytePos = 0; bytePos < 4; bytePos++)
            {
                result <<= 8;
                // ctValue[0] becomes the least significant byte, so when no zero bytes are skipped
                // the low 32 bits come back unchanged.
                result += ctValue[3 - bytePos];
            }

            return result;
        }
    }
}
