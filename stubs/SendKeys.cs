// Stand-in for System.Windows.Forms.SendKeys, compiled into WebAdminReader when the build is not on
// Windows: Mono's SendKeys reaches only Mono's own windows. SendWait adds one line to
// $WTA_STUBS_DIR/typed.txt (default /tmp/wta-stubs/typed.txt): the title of the window last brought
// to the foreground (from the user32 stand-in), a tab, then the keys exactly as sent.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WebAdminReader
{
    internal static class SendKeys
    {
        [DllImport("user32", EntryPoint = "GetForegroundWindow")]
        static extern int GetForegroundWindow();

        internal static void SendWait(string keys)
        {
            StringBuilder title = new StringBuilder(1024);
            NativeWin32.GetWindowText(GetForegroundWindow(), title, title.Capacity);
            string stubsFolder = Environment.GetEnvironmentVariable("WTA_STUBS_DIR") ?? "/tmp/wta-stubs";
            File.AppendAllText(Path.Combine(stubsFolder, "typed.txt"), title + "\t" + keys + "\n");
        }
    }
}
