using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebAdminReader
{
    /// <summary>
    /// Lets the user pick the reader's serial port; each change of selection is handed to the
    /// presenter at once, so a known key can be tried before OK.
    /// </summary>
    internal class frmSerialPort : Form
    {
        WtaContextPresenter m_Presenter;
        ComboBox m_ComboPorts = new ComboBox();
        Label m_LabelTestNow = new Label();

        internal frmSerialPort(WtaContextPresenter presenter)
        {
            m_Presenter = presenter;
            Tag = "STR_DIALOG_TITLE";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 150);

            Controls.Add(new Label { Tag = "STR_FORM_SELECT_SERIALPORT_PROMPT", Location = new Point(12, 12), Size = new Size(356, 32) });
            m_ComboPorts.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboPorts.SetBounds(12, 48, 200, 24);
            Controls.Add(m_ComboPorts);
            m_LabelTestNow.Tag = "STR_TEST_PROMPT";
            m_LabelTestNow.SetBounds(12, 80, 356, 20);
            Controls.Add(m_LabelTestNow);
            AcceptButton = new Button { Tag = "STR_BUTTON_OK", DialogResult = DialogResult.OK, Location = new Point(212, 112), Parent = this };
            CancelButton = new Button { Tag = "STR_BUTTON_CANCEL", DialogResult = DialogResult.Cancel, Location = new Point(293, 112), Parent = this };

            WtaTranslator.AnnotateControls(this);
        }

        internal string SelectedSerialPort
        {
            get { return (string)m_ComboPorts.SelectedItem; }
        }

        internal bool TestNowLabelEnabled
        {
            set { m_LabelTestNow.Enabled = value; }
        }

        /// <summary>
        /// The change handler is hooked only after the current port is selected, so opening the
        /// dialog does not move the reader.
        /// </summary>
        internal void Initialise(string currentPortName, string[] portNames)
        {
            m_ComboPorts.Items.AddRange(portNames);
            m_ComboPorts.SelectedItem = currentPortName;
            m_ComboPorts.SelectedIndexChanged += new EventHandler(ComboPorts_SelectedIndexChanged);
        }

        private void ComboPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_Presenter.SetSerialPort(this);
        }
    }
}
