/*
 * Opens the settings dialogs chosen from the tray menu and passes the user's choices to the
 * manager. Each dialog is placed with its lower-right corner at the mouse pointer and recorded in
 * m_dialogOnDisplay while ShowDialog runs; it is then disposed and the field cleared, so a second
 * dialog is not opened while one is up. The serial port dialog calls back into SetSerialPort while
 * it is open, so the port is switched live and must be put back if the dialog is cancelled.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WebAdminReader
{
    public class WtaContextPresenter
    {
        WtaManager m_Manager;
        WtaContextMenu m_WtaContextMenu;
        /// <summary>
        /// Non-null only between a dialog's ShowDialog and its disposal; the menu checks it before
        /// opening.
        /// </summary>
        Form m_dialogOnDisplay;

        internal ContextMenuStrip ContextMenu
        {
            get
            {
                return m_WtaContextMenu.ContextMenu;
            }
        }

        internal WtaContextPresenter(WtaManager manager)
        {
            m_Manager = manager;
            m_WtaContextMenu = new WtaContextMenu(this);
        }

        /// <summary>
        /// Because the form switches the port live on each selection change, the port may need
        /// restoring. For example, if COM3 was saved and the user picks COM4 and then cancels,
        /// SetSerialPort is called with COM3 to undo the switch. OK applies the final selection
        /// through the manager.
        /// </summary>
        internal void SelectSerialPort()
        {
            if (ModalDialogOnDisplay()) return;

            string originalPortName = WtaSettings.Settings.SerialPortName;
            frmSerialPort frmSer = new frmSerialPort(this);
            frmSer.StartPosition = FormStartPosition.Manual;
            // Set form position here
            frmSer.Location = new Point(Cursor.Position.X - frmSer.Width, Cursor.Position.Y - frmSer.Height);
            frmSer.Initialise(WtaSettings.Settings.SerialPortName, m_Manager.GetSerialPortNames());
            m_dialogOnDisplay = frmSer;
            if (DialogResult.OK == frmSer.ShowDialog())
            {
                m_Manager.SetSerialPort(frmSer.SelectedSerialPort);
            }
            else if (frmSer.SelectedSerialPort != originalPortName)
            {
                m_Manager.SetSerialPort(originalPortName);
            }

            frmSer.Dispose();
            m_dialogOnDisplay = null;
        }

        internal void SelectCardFormat()
        {
            if (ModalDialogOnDisplay()) return;

            frmCardFormat frmCard = new frmCardFormat();
            frmCard.StartPosition = FormStartPosition.Manual;
            frmCard.Location = new Point(Cursor.Position.X - frmCard.Width, Cursor.Position.Y - frmCard.Height);
            frmCard.Initialise(WtaSettings.Settings.CardFormatID, m_Manager.GetCardFormats());
            m_dialogOnDisplay = frmCard;
            if (DialogResult.OK == frmCard.ShowDialog())
            {
                m_Manager.SetCardFormat(frmCard.SelectedCardFormat);
            }

            frmCard.Dispose();
            m_dialogOnDisplay = null;
        }

        internal void SelectKeycodeFile()
        {
            if (ModalDialogOnDisplay()) return;

            frmSetKeycodeFile frmFile = new frmSetKeycodeFile(this);
            frmFile.StartPosition = FormStartPosition.Manual;
            frmFile.Location = new Point(Cursor.Position.X - frmFile.Width, Cursor.Position.Y - frmFile.Height);
            frmFile.Initialise(WtaSettings.Settings.KeycodeFilePath);
            m_dialogOnDisplay = frmFile;
            if (DialogResult.OK == frmFile.ShowDialog())
            {
                // A null path from the form is stored as empty, which turns off file output and
                // leaves the menu's file mark clear.
                m_Manager.SetKeycodeFilePath(frmFile.KeycodeFilePath ?? string.Empty);
            }

            frmFile.Dispose();
            m_dialogOnDisplay = null;
        }

        internal void ShowAboutBox()
        {
            if (ModalDialogOnDisplay()) return;

            frmAboutBox frmAbout = new frmAboutBox();
            frmAbout.StartPosition = FormStartPosition.Manual;
            frmAbout.Location = new Point(Cursor.Position.X - frmAbout.Width, Cursor.Position.Y - frmAbout.Height);
            m_dialogOnDisplay = frmAbout;
            frmAbout.ShowDialog();
            frmAbout.Dispose();
            m_dialogOnDisplay = null;
        }

        internal void Exit()
        {
            m_Manager.Exit();
        }

        /// <summary>
        /// This method is called from the modal frmSerialPort form when the combo-box hence selected serial port changes
        /// </summary>
        internal void SetSerialPort(frmSerialPort form)
        {
            // The test label is usable only when a real port is picked; the translated none entry
            // disables it.
            string serialPortName = form.SelectedSerialPort;
            m_Manager.SetSerialPort(serialPortName);

            // Initialise the buttons "Enabled" state
            form.TestNowLabelEnabled = (serialPortName != WtaTranslator.GetTranslation("STR_NONE_PORTNAME"));
        }

        /// <summary>
        /// Returns true and gives focus to the open dialog when one is shown, so a repeated click
        /// brings that dialog forward instead of opening another.
        /// </summary>
        internal bool ModalDialogOnDisplay()
        {
            if (m_dialogOnDisplay != null)
            {
                m_dialogOnDisplay.Focus();
                return true;
            }

            return false;
        }
    }

}
