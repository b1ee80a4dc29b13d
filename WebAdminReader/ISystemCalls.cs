/*
 * Declares window and keystroke operations that work on integer window handles: finding,
 * activating and reading windows, checking visibility, and sending a keycode string.
 */
using System.Text;

namespace WebAdminReader
{
    internal interface ISystemCalls
    {
        int WtaFindWindow(string className, string windowName);
        void WtaSetForegroundWindow(int handle);
        void WtaGetWindowText(int handle, StringBuilder stringBuilder, int maxCount);
        int WtaGetWindow(int handle, int command);
        bool WtaWindowIsVisible(int handle);
        int WtaGetDesktopWindow();
        void WtaSendKeyStrokes(string keycodeString);
    }
}
