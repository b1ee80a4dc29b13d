/*
 * A dialog where the user turns on writing keycodes to a file and chooses that file. The caller
 * passes the current path to Initialise, shows the dialog and reads KeycodeFilePath after OK. The
 * check box and the text box hold the state together: an unticked box makes the result empty but
 * leaves the typed path in place, so ticking the box again brings it back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebAdminReader
{
    /// <summary>
    /// Sets or clears the file each keycode is written to; the path counts only while the box is
    /// ticked.
    /// </summary>
    internal class frmSetKeycodeFile : Form
    {
        CheckBox m_CheckUseFile = new CheckBox();
        TextBox m_TextFilePath = new TextBox();

        internal frmSetKeycodeFile(WtaContextPresenter presenter)
        {
            Tag = "STR_DIALOG_TITLE";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 120);

            m_CheckUseFile.Tag = "STR_KEYCODEFILE_CHECKBOX";
            m_CheckUseFile.SetBounds(12, 12, 356, 24);
            Controls.Add(m_CheckUseFile);
            m_TextFilePath.SetBounds(12, 44, 270, 24);
            Controls.Add(m_TextFilePath);
            Button buttonBrowse = new Button { Tag = "STR_KEYCODEFILE_BROWSE", Location = new Point(293, 43), Parent = this };
            buttonBrowse.Click += new EventHandler(ButtonBrowse_Click);
            AcceptButton = new Button { Tag = "STR_BUTTON_OK", DialogResult = DialogResult.OK, Location = new Point(212, 84), Parent = this };
            CancelButton = new Button { Tag = "STR_BUTTON_CANCEL", DialogResult = DialogResult.Cancel, Location = new Point(293, 84), Parent = this };

            WtaTranslator.AnnotateControls(this);
        }

        internal string KeycodeFilePath
        {
            // An unticked box gives string.Empty whatever the text says, so an empty result tells
            // the caller that no file is wanted.
            get { return m_CheckUseFile.Checked ? m_TextFilePath.Text : string.Empty; }
        }

        internal void Initialise(string keycodeFilePath)
        {
            m_TextFilePath.Text = keycodeFilePath;
            // A null or empty path opens the dialog unticked; any other path opens it ticked.
            m_CheckUseFile.Checked = !string.IsNullOrEmpty(keycodeFilePath);
        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            // A save dialog lets the user name a file that does not exist yet; it is disposed once
            // browsing ends.
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.Title = WtaTranslator.GetTranslation("STR_KEYCODEFILE_FILECAPTION");
                fileDialog.FileName = m_TextFilePath.Text;
                // Cancel leaves the path and the tick as they were. Choosing a file also ticks the
                // box, so the choice takes effect without a second step.
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_TextFilePath.Text = fileDialog.FileName;
                    m_CheckUseFile.Checked = true;
                }
            }
        }
    }
}
