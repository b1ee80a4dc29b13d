/*
 * A dialog that shows the card formats in a list box for the user to pick one. The caller fills it
 * with Initialise, shows it, and after OK reads SelectedCardFormat. The list holds the
 * WtaCardFormat objects themselves, so the selected item casts straight back to that type. The
 * texts come from resource keys in the Tags, filled in by AnnotateControls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WebAdminReader
{
    /// <summary>
    /// Lists the card formats by name; the one chosen is read back after OK.
    /// </summary>
    internal class frmCardFormat : Form
    {
        ListBox m_ListFormats = new ListBox();

        internal frmCardFormat()
        {
            Tag = "STR_DIALOG_TITLE";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 220);

            Controls.Add(new Label { Tag = "STR_FORM_SELECT_CARDFORMAT_PROMPT", Location = new Point(12, 12), Size = new Size(356, 20) });
            m_ListFormats.SetBounds(12, 36, 356, 134);
            Controls.Add(m_ListFormats);
            AcceptButton = new Button { Tag = "STR_BUTTON_OK", DialogResult = DialogResult.OK, Location = new Point(212, 182), Parent = this };
            CancelButton = new Button { Tag = "STR_BUTTON_CANCEL", DialogResult = DialogResult.Cancel, Location = new Point(293, 182), Parent = this };

            WtaTranslator.AnnotateControls(this);
        }

        internal WtaCardFormat SelectedCardFormat
        {
            // Null when nothing is selected, as when no format matched the current ID or the list
            // is empty.
            get { return (WtaCardFormat)m_ListFormats.SelectedItem; }
        }

        /// <summary>
        /// cardFormats is null when the library could not load its formats.
        /// </summary>
        internal void Initialise(int cardFormatID, WtaCardFormat[] cardFormats)
        {
            // A null array leaves the list empty, and SelectedCardFormat then stays null.
            if (cardFormats == null)
            {
                return;
            }
            foreach (WtaCardFormat cardFormat in cardFormats)
            {
                m_ListFormats.Items.Add(cardFormat);
                // Any format whose ID equals cardFormatID becomes the selection, so if two formats
                // share an ID the later one is selected.
                if (cardFormat.CardFormatID == cardFormatID)
                {
                    m_ListFormats.SelectedItem = cardFormat;
                }
            }
        }
    }
}
