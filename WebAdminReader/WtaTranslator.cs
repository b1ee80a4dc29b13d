/*
 * Looks up UI strings by ID in an embedded resource set and falls back to the ID itself when no
 * string is found or the lookup fails. AnnotateControls walks a control tree and sets the Text of
 * each control and menu item whose Tag holds a resource ID.
 */
using System.Resources;
using System.Windows.Forms;
using WebAdminReader.StringResources;

namespace WebAdminReader
{
    internal static class WtaTranslator
    {
        public static string GetTranslation(string resourceID)
        {
            string text = resourceID;
            try
            {
                text = m_ResourceMgr.GetString(resourceID);
                // GetString returns null for an unknown ID, so the ID itself is shown and stays
                // identifiable in the UI.
                if (text == null)
                {
                    text = resourceID;
                }
            }
            catch (System.Exception)
            {
            }
            return text;
        }

        static ResourceManager m_ResourceMgr = new ResourceManager("WebAdminReader.StringResources.UIStringResources", typeof(frmSerialPort).Assembly);

        #region "UI Controls"
        // Should not be any need to change this for new languages.
        public static void AnnotateControls(Control topControl)
        {
            if (topControl.Tag != null)
            {
                topControl.Text = GetText((string)topControl.Tag);
            }
            foreach (Control subcontrol in topControl.Controls)
            {
                // Menu items are not child controls, so a MenuStrip's items are walked separately
                // instead of recursing into the strip.
                if (subcontrol is MenuStrip)
                {
                    foreach (ToolStripMenuItem item in ((MenuStrip)subcontrol).Items)
                    {
                        AnnotateMenuItem(item, m_ResourceMgr);
                    }
                }
                else
                {
                    AnnotateControls(subcontrol);
                }
            }
        }

        static void AnnotateMenuItem(ToolStripMenuItem item, System.Resources.ResourceManager rm)
        {
            // Submenus are annotated depth first, before the item's own text is set.
            foreach (ToolStripItem subitem in item.DropDownItems)
            {
                if (subitem is ToolStripMenuItem)
                {
                    AnnotateMenuItem((ToolStripMenuItem)subitem, rm);
                }
            }
            if (item.Tag != null)
            {
                item.Text = GetText((string)item.Tag);
            }
        }

        static string GetText(string strResourceID)
        {
            string text = GetTranslation(strResourceID);
            // GetTranslation already falls back to the ID, so this placeholder appears only when
            // the resource string or the ID itself is empty.
            if (string.IsNullOrEmpty(text))
            {
                text = "<not defined>";
            }
            return text;
        }

        #endregion
    }
}
