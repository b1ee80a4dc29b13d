/*
 * Types a keycode into the first visible top-level window whose title contains one of the
 * configured name portions. FindWindow walks the desktop's child windows in order. SendKeyCode
 * brings the matching window to the foreground, and SendKeyStrokes sends the text, adding marker
 * characters around it for windows whose title holds the web portion. Failures are swallowed and
 * reported only in diagnostics mode.
 */
using SGRAdminReaderLIB;
using System;
using System.Text;
using System.Windows.Forms;

namespace WebAdminReader
{
    internal class WtaDeliverer : IDisposable
    {
        ISystemCalls m_System;

        internal WtaDeliverer(ISystemCalls system)
        {
            m_System = system;
        }

        /// <summary>
        /// If no window matches, nothing is typed. Any exception, including one from the native
        /// calls, ends delivery without reaching the caller.
        /// </summary>
        internal void SendKeyCode(string strKeycode, ISGRKeyFormat keyFormat)
        {
            try
            {
                string matchingWindowName;
                int hwnd = FindWindow(out matchingWindowName);
                if (hwnd != 0)
                {
                    m_System.WtaSetForegroundWindow(hwnd);
                    SendKeyStrokes(strKeycode, matchingWindowName, keyFormat);
                }
                else
                {
                    if (WtaSettings.Settings.InDiagnosticsMode)
                        MessageBox.Show(@"Failed to find window for delivery", "Web Admin Reader");
                }
            }
            catch (Exception exc)
            {
                if (WtaSettings.Settings.InDiagnosticsMode)
                    MessageBox.Show("Failed to deliver. Exception: " + exc.Message, "Web Admin Reader");
            }
        }

        /// <summary>
        /// Only visible windows are compared, and a title longer than the 1024-character buffer is
        /// compared truncated. Returns the handle of the first match, or 0 when the window list
        /// ends or about 100,000 windows have been checked.
        /// </summary>
        private int FindWindow(out string matchingWindowName)
        {
            matchingWindowName = null;
            string[] windowNamePortions = WtaSettings.Settings.GetWindowNamePortions();
            int desktopHwnd = m_System.WtaGetDesktopWindow();
            int hwnd = m_System.WtaGetWindow(desktopHwnd, NativeWin32.GW_CHILD);    // 5 for the first child
            int loopCount = 0;
            while (hwnd != 0)
            {
                if (m_System.WtaWindowIsVisible(hwnd))
                {
                    StringBuilder sb = new StringBuilder(1024);
                    m_System.WtaGetWindowText(hwnd, sb, sb.Capacity);
                    string actualWindowName = sb.ToString();
                    if (WindowNameMatch(actualWindowName, windowNamePortions))
                    {
                        matchingWindowName = actualWindowName;
                        break;
                    }
                }

                if (loopCount++ > 100000)   // I bet this is a very conservative maximum
                {
                    return 0;
                }

                hwnd = m_System.WtaGetWindow(hwnd, NativeWin32.GW_HWNDNEXT);     // 2 for the next window
            }

            return hwnd;
        }

        /// <summary>
        /// An empty portion list matches nothing, while an empty string among the portions matches
        /// every title.
        /// </summary>
        private bool WindowNameMatch(string actualWindowName, string[] windowNamePortions)
        {
            foreach (string portion in windowNamePortions)
            {
                if (actualWindowName.Contains(portion)) return true;
            }

            return false;
        }

        private void SendKeyStrokes(string strKeycode, string matchingWindowName, ISGRKeyFormat keyFormat)
        {
            // The format ID sits between the first two marker characters and the keycode between
            // the second and third, with no separators. For example, format ID 3 and keycode
            // 12-345 give \x81 3 \x82 12-345 \x83 run together.
            if (!WtaSettings.Settings.InhibitKeycodePrefixing && matchingWindowName.Contains(WtaSettings.WEB_WINDOW_NAME_PORTION))
            {
                int keyFormatID = (keyFormat == null ? 0 : (int)keyFormat.StaticKeyFormatID);   // 0 is the default format ID. Looks odd, but it means no conversion...
                strKeycode = string.Format("{0}{1}{2}{3}{4}", '\x81', keyFormatID, '\x82', strKeycode, '\x83');
            }

            m_System.WtaSendKeyStrokes(strKeycode);
        }

        public void Dispose()
        {
        }
    }
}
