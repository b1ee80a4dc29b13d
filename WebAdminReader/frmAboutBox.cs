/*
 * An about dialog with a single OK button. Each control has a resource key in its Tag, and
 * AnnotateControls, called at the end of the constructor, turns those keys into text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WebAdminReader
{
    /// <summary>
    /// Title, version and copyright, all from the string resources.
    /// </summary>
    internal class frmAboutBox : Form
    {
        internal frmAboutBox()
        {
            Tag = "STR_ABOUT_TITLE";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 110);

            Controls.Add(new Label { Tag = "STR_ABOUT_VERSION", Location = new Point(12, 12), Size = new Size(356, 20) });
            Controls.Add(new Label { Tag = "STR_ABOUT_COPYRIGHT", Location = new Point(12, 40), Size = new Size(356, 20) });
            // The one button is both accept and cancel button, so Enter and Escape both close the
            // dialog with DialogResult.OK.
            AcceptButton = CancelButton = new Button { Tag = "STR_BUTTON_OK", DialogResult = DialogResult.OK, Location = new Point(293, 74), Parent = this };

            WtaTranslator.AnnotateControls(this);
        }
    }
}
