/*
 * Owns the notification-area icon and sets the balloon title at construction. InitialiseTrayIcon
 * then attaches the click handler, icon, tooltip and context menu, and makes the icon visible.
 * Balloons show a keycode, free text, or, on a left click, the status text from WtaManager.
 * ResetIcon swaps between the enabled and disabled icons, and Dispose releases the NotifyIcon.
 */
using System;
using System.Windows.Forms;

namespace WebAdminReader
{
    class WtaTrayIcon : IDisposable
    {
        NotifyIcon m_TrayIcon;
        WtaManager m_Manager;

        internal WtaTrayIcon(WtaManager manager)
        {
            m_Manager = manager;
            m_TrayIcon = new NotifyIcon();
            m_TrayIcon.BalloonTipTitle = WtaTranslator.GetTranslation("STR_DIALOG_TITLE");
            m_TrayIcon.BalloonTipIcon = ToolTipIcon.Info;
        }

        internal void InitialiseTrayIcon(ContextMenuStrip contextMenu)
        {
            m_TrayIcon.MouseClick += new MouseEventHandler(trayIcon_MouseClick);
            m_TrayIcon.Icon = Properties.Resources.SmallKey;
            String appTitle = WtaTranslator.GetTranslation("STR_APPLICATION_TITLE");
            // Long translated titles are cut to 63 characters before they reach NotifyIcon.Text,
            // which throws on text beyond its length limit. For example, a 70-character title
            // keeps its first 63 characters.
            if (appTitle.Length > 63)
            {
                appTitle = appTitle.Substring(0, 63);
            }
            m_TrayIcon.Text = appTitle;
            m_TrayIcon.Visible = true;
            m_TrayIcon.ContextMenuStrip = contextMenu;
        }

        internal void ShowKeycodeInBalloon(String keyCodeString)
        {
            m_TrayIcon.BalloonTipText = WtaTranslator.GetTranslation("STR_KEYCODE_PROMPT") + " " + keyCodeString;
            // The argument is the balloon timeout in milliseconds.
            m_TrayIcon.ShowBalloonTip(2000);
        }

        internal void ShowTextInBalloon(String text)
        {
            m_TrayIcon.BalloonTipText = text;
            m_TrayIcon.ShowBalloonTip(3000);
        }

        internal void ResetIcon(bool enabled)
        {
            if (enabled)
            {
                m_TrayIcon.Icon = Properties.Resources.SmallKey;
            }
            else
            {
                m_TrayIcon.Icon = Properties.Resources.SmallDisabledKey;
            }
        }

        public void Dispose()
        {
            m_TrayIcon.Dispose();
        }

        private void trayIcon_MouseClick(Object sender, MouseEventArgs e)
        {
            // Only left clicks show the status balloon; right clicks are left to the context menu.
            if (e.Button == MouseButtons.Left)
            {
                m_TrayIcon.BalloonTipText = m_Manager.GetStatusText();
                m_TrayIcon.ShowBalloonTip(2000);
            }
        }
    }
}
