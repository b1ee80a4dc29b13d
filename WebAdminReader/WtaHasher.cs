/*
 * Turns a hex token into its bitwise complement as 16 upper-case hex digits; for example, 1
 * becomes FFFFFFFFFFFFFFFE, and text that is not valid 64-bit hex gives sixteen zeros.
 */
using System;

namespace WebAdminReader
{
    public static class WtaHasher
    {
        public static string Hash(string tokenCode)
        {
            try
            {
                UInt64 uLongVal = Convert.ToUInt64(tokenCode, 16);
                unchecked
                {
                    uLongVal ^= UInt64.MaxValue;
                }
                return uLongVal.ToString("X16");
            }
            catch (Exception)
            {
                return (0).ToString("X16");
            }
        }
    }
}
