/*
 * Joins the facility, token and issue parts into a dash-separated keycode, optionally converting
 * each hex part to decimal first.
 */
using System;

namespace WebAdminReader
{
    internal static class WtaKeycodeFormatter
    {
        /// <summary>
        /// An empty facility or issue part is left out together with its dash. For example,
        /// facility 0A, token FF and an empty issue give 10-255 in decimal.
        /// </summary>
        internal static string FormatKeyCodeForDisplay(string facility, string token, string issue, bool displayInDecimal)
        {
            if (displayInDecimal)
            {
                facility = SetDigitsInDecimal(facility);
                token = SetDigitsInDecimal(token);
                issue = SetDigitsInDecimal(issue);
            }

            string delimiter = "-";
            string keycode = "";
            if (!string.IsNullOrEmpty(facility))
                keycode = facility + delimiter;
            keycode += token;
            if (!string.IsNullOrEmpty(issue))
                keycode = keycode + delimiter + issue;
            return keycode;
        }

        /// <summary>
        /// Returns an empty string for empty input and also for text that is not valid hex, so a
        /// bad part silently drops out of the keycode.
        /// </summary>
        private static string SetDigitsInDecimal(string strDigitsHex)
        {
            if (string.IsNullOrEmpty(strDigitsHex))
                return "";

            string result = "";
            try
            {
                result = Convert.ToUInt64(strDigitsHex, 16).ToString();
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
