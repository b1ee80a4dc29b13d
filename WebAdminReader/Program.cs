using System;
using System.Windows.Forms;

namespace WebAdminReader
{
    /// <summary>
    /// Starts the tray program: no main window, the message loop runs until WtaManager.Exit.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            using (WtaManager manager = new WtaManager())
            {
                manager.Startup();
                Application.Run();
            }
        }
    }
}
