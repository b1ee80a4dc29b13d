/*
 * Writes a keycode string to a file, replacing any existing contents, and on any failure shows the
 * exception message in an error box titled with the keycode instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WebAdminReader
{
    public static class KeycodeFileWriter
    {
        public static void CopyToFile(string keycodeFilePath, string keycode)
        {
            try
            {
                File.WriteAllText(keycodeFilePath, keycode);
            }
            catch (Exception e)
            {
                // default behaviour: show error message
                MessageBox.Show(e.Message, keycode, MessageBoxButtons.OK, MessageBoxIcon.Error);                    
            }
        }  
    }
}
