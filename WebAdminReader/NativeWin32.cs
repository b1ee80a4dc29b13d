/*
 * Wraps user32 window functions and WinForms SendKeys in instance methods on a class that
 * implements ISystemCalls, so callers can find a window, bring it to the foreground, read its
 * title, walk the window list and type keystrokes. Most Wta methods forward their arguments
 * unchanged to one static import, and window handles are carried as int throughout. The GW_
 * constants are the command values passed to GetWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WebAdminReader
{
    internal class NativeWin32
        : ISystemCalls
    {

        // Found the following article about win32 API dll imports
        // http://msdn.microsoft.com/en-us/library/ms882923.aspx   
        // Here is a site that lists .Net translations for the win32 API declarations:
        // http://www.pinvoke.net/default.aspx/Constructors/Point.html


        // -------- User32 declarations --------

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string className, string windowName);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(int windowHandle);

        /// <summary>
        /// GetWindowText copies at most maxCount - 1 characters plus a terminator, so the builder's
        /// capacity should be at least maxCount.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "GetWindowText")]
        public static extern void GetWindowText(int windowHandle, StringBuilder stringBuilder, int maxCount);

        [DllImport("user32", EntryPoint = "GetWindow")]
        public static extern int GetWindow(int windowHandle, int command);

        [DllImport("user32", EntryPoint = "IsWindowVisible")]
        public static extern int IsWindowVisible(int windowHandle);

        [DllImport("user32", EntryPoint = "GetDesktopWindow")]
        public static extern int GetDesktopWindow();

        // -------- Constants for Kernel and User32 API calls -------


        public const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Sent with WM_SYSCOMMAND, SC_CLOSE asks a window to close as if the user chose Close from
        /// its system menu.
        /// </summary>
        public const int SC_CLOSE = 0xF060;
        /// <summary>
        /// GetWindow commands: first or last window at the same z-order level, next or previous
        /// sibling, owner window, or first child.
        /// </summary>
        public const int GW_HWNDFIRST = 0;
        public const int GW_HWNDLAST = 1;
        public const int GW_HWNDNEXT = 2;
        public const int GW_HWNDPREV = 3;
        public const int GW_OWNER = 4;
        public const int GW_CHILD = 5;
        


        public int WtaFindWindow(string className, string windowName)
        {
            return FindWindow(className, windowName);
        }

        /// <summary>
        /// The result of SetForegroundWindow is discarded, so callers cannot tell when the focus
        /// change was refused.
        /// </summary>
        public void WtaSetForegroundWindow(int hWnd)
        {
            SetForegroundWindow(hWnd);
        }

        public void WtaGetWindowText(int handle, StringBuilder stringBuilder, int maxCount)
        {
            GetWindowText(handle, stringBuilder, maxCount);
        }

        public int WtaGetWindow(int handle, int command)
        {
            return GetWindow(handle, command);
        }

        /// <summary>
        /// IsWindowVisible returns nonzero for a window with the visible style, and any nonzero
        /// value maps to true.
        /// </summary>
        public bool WtaWindowIsVisible(int handle)
        {
            return IsWindowVisible(handle) != 0;
        }

        public int WtaGetDesktopWindow()
        {
            return GetDesktopWindow();
        }

        /// <summary>
        /// SendWait blocks until the keystrokes are processed; the string uses SendKeys syntax,
        /// where +, ^, %, ~ and braces have special meanings.
        /// </summary>
        public void WtaSendKeyStrokes(String keycodeString)
        {
            SendKeys.SendWait(keycodeString);
        }
   }

   
}
