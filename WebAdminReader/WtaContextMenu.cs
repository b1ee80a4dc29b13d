/*
 * Builds the tray icon's right-click menu once: an options submenu, an about item, a separator and
 * an exit item. Each click is routed to the presenter passed in. Dialog actions are forwarded to
 * the presenter, while the three on/off options are flipped here and written straight into the
 * shared settings. Check marks are seeded from the settings when the menu is built and refreshed
 * each time it opens. The menu will not open while the presenter has a modal dialog up.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace WebAdminReader
{
    internal class WtaContextMenu
    {
        /// <summary>
        /// Receives every dialog action, and is asked before each opening whether a dialog is
        /// already shown.
        /// </summary>
        WtaContextPresenter m_presenter;
        /// <summary>
        /// These items are kept as fields because their check marks are rewritten after
        /// construction; the other items are built and not kept.
        /// </summary>
        ToolStripMenuItem m_MenuItem_Display,
                        m_MenuItem_Copy,
                        m_MenuItem_RunAppAtReboot,
                        m_MenuItem_WriteKeycodeToFile;

        private ContextMenuStrip m_ContextMenu = new ContextMenuStrip();
        public ContextMenuStrip ContextMenu
        {
            get
            {
                return m_ContextMenu;
            }
        }

        /// <summary>
        /// Items are added in display order, so the order of these blocks sets the order the user
        /// sees in the submenu and the main menu.
        /// </summary>
        internal WtaContextMenu(WtaContextPresenter presenter)
        {
            m_presenter = presenter;
            m_ContextMenu.Opening += new CancelEventHandler(ContextMenu_Opening);

            ContextMenuStrip subMenu = new ContextMenuStrip();
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = WtaTranslator.GetTranslation("STR_CTX_SELECT_SERIAL_PORT");
            menuItem.Click += new EventHandler(CtxMnu_SelectSerialPort);
            subMenu.Items.Add(menuItem);

            menuItem = new ToolStripMenuItem();
            menuItem.Text = WtaTranslator.GetTranslation("STR_CTX_SELECT_CARD_FORMAT");
            menuItem.Click += new EventHandler(CtxMnu_SelectCardFormat);
            subMenu.Items.Add(menuItem);

            m_MenuItem_WriteKeycodeToFile = new ToolStripMenuItem();
            m_MenuItem_WriteKeycodeToFile.Text = WtaTranslator.GetTranslation("STR_CTX_SET_KEYCODE_FILE");
            m_MenuItem_WriteKeycodeToFile.Click += new EventHandler(CtxMnu_SelectKeycodeFile);
            // Checked means a keycode file path is set; an empty or null path leaves the mark
            // clear.
            m_MenuItem_WriteKeycodeToFile.Checked = !string.IsNullOrEmpty(WtaSettings.Settings.KeycodeFilePath);
            subMenu.Items.Add(m_MenuItem_WriteKeycodeToFile);

            m_MenuItem_Display = new ToolStripMenuItem();
            m_MenuItem_Display.Text = WtaTranslator.GetTranslation("STR_CTX_DISPLAY_KEYCODE");
            m_MenuItem_Display.Click += new EventHandler(CtxMnu_DisplayKeycodeLocally);
            m_MenuItem_Display.Checked = WtaSettings.Settings.DisplayKeycodeLocally;
            subMenu.Items.Add(m_MenuItem_Display);

            m_MenuItem_Copy = new ToolStripMenuItem();
            m_MenuItem_Copy.Text = WtaTranslator.GetTranslation("STR_CTX_COPY_KEYCODE");
            m_MenuItem_Copy.Click += new EventHandler(CtxMnu_KeycodeToClipboard);
            m_MenuItem_Copy.Checked = WtaSettings.Settings.KeycodeToClipboard;
            subMenu.Items.Add(m_MenuItem_Copy);

            m_MenuItem_RunAppAtReboot = new ToolStripMenuItem();
            m_MenuItem_RunAppAtReboot.Text = WtaTranslator.GetTranslation("STR_CTX_AUTOSTART_ON_REBOOT");
            m_MenuItem_RunAppAtReboot.Click += new EventHandler(CtxMnu_RunAppAtReboot);
            // The reboot option counts as on whenever the stored value is not null, whatever path
            // it holds.
            m_MenuItem_RunAppAtReboot.Checked = (WtaSettings.Settings.RunAppAtBootup != null);
            subMenu.Items.Add(m_MenuItem_RunAppAtReboot);

            menuItem = new ToolStripMenuItem();
            menuItem.Text = WtaTranslator.GetTranslation("STR_CTX_OPTIONS_PROMPT");
            menuItem.DropDown = subMenu;
            m_ContextMenu.Items.Add(menuItem);

            menuItem = new ToolStripMenuItem();
            menuItem.Text = WtaTranslator.GetTranslation("STR_CTX_ABOUT_PROMPT");
            menuItem.Click += new EventHandler(CtxMnu_About);
            menuItem.Image = null;
            m_ContextMenu.Items.Add(menuItem);

            m_ContextMenu.Items.Add(new ToolStripSeparator());

            menuItem = new ToolStripMenuItem();
            menuItem.Text = WtaTranslator.GetTranslation("STR_CTX_EXIT");
            menuItem.Click += new EventHandler(CtxMnu_Exit);
            menuItem.Image = null;
            m_ContextMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// Cancelling the opening stops a second dialog from being started under one already shown,
        /// and ModalDialogOnDisplay also brings that dialog to the front. Otherwise the three
        /// option marks are reread, because the settings may have changed since the menu was last
        /// shown. The keycode file mark is not reread here; it only changes after its own dialog.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (m_presenter.ModalDialogOnDisplay())
            {
                e.Cancel = true;
                return;
            }

            m_MenuItem_Display.Checked = WtaSettings.Settings.DisplayKeycodeLocally;
            m_MenuItem_Copy.Checked = WtaSettings.Settings.KeycodeToClipboard;
            m_MenuItem_RunAppAtReboot.Checked = (WtaSettings.Settings.RunAppAtBootup != null);
        }

        private void CtxMnu_SelectSerialPort(object sender, EventArgs e)
        {
            m_presenter.SelectSerialPort();
        }

        private void CtxMnu_SelectCardFormat(object sender, EventArgs e)
        {
            m_presenter.SelectCardFormat();
        }

        /// <summary>
        /// The mark is recomputed from the stored path after the dialog closes. A cancelled dialog
        /// leaves it as it was, and an emptied path clears it.
        /// </summary>
        private void CtxMnu_SelectKeycodeFile(object sender, EventArgs e)
        {
            m_presenter.SelectKeycodeFile();
            m_MenuItem_WriteKeycodeToFile.Checked = !string.IsNullOrEmpty(WtaSettings.Settings.KeycodeFilePath);
        }

        /// <summary>
        /// Flips the mark first and then stores the new mark, so the item and the setting end in
        /// the same state.
        /// </summary>
        private void CtxMnu_DisplayKeycodeLocally(object sender, EventArgs e)
        {
            m_MenuItem_Display.Checked = !m_MenuItem_Display.Checked;
            WtaSettings.Settings.DisplayKeycodeLocally = m_MenuItem_Display.Checked;
        }

        private void CtxMnu_KeycodeToClipboard(object sender, EventArgs e)
        {
            m_MenuItem_Copy.Checked = !m_MenuItem_Copy.Checked;
            WtaSettings.Settings.KeycodeToClipboard = m_MenuItem_Copy.Checked;
        }

        /// <summary>
        /// Turning the option on stores the path of the running assembly, and turning it off stores
        /// null. The mark is then rebuilt from the setting rather than flipped, so it shows
        /// whatever the setting reports after the write.
        /// </summary>
        private void CtxMnu_RunAppAtReboot(object sender, EventArgs e)
        {
            if (!m_MenuItem_RunAppAtReboot.Checked)
            {
                WtaSettings.Settings.RunAppAtBootup = Assembly.GetExecutingAssembly().Location;
            }
            else
            {
                WtaSettings.Settings.RunAppAtBootup = null;
            }
            m_MenuItem_RunAppAtReboot.Checked = (WtaSettings.Settings.RunAppAtBootup != null);
        }

        private void CtxMnu_About(object sender, EventArgs e)
        {
            m_presenter.ShowAboutBox();
        }

        private void CtxMnu_Exit(object sender, EventArgs e)
        {
            m_presenter.Exit();
        }
    }
}
