/*
 * Builds a fixed-size about box in code: a label joining the program name with
 * PDFConverter._software_version, and an OK button that ends the dialog.
 */
using System.Windows.Forms;

namespace PDFConverter
{
    /// <summary>
    /// About dialog: the program's name and the version read from config.ini.
    /// </summary>
    public class AboutUsWin : Form
    {
        public AboutUsWin()
        {
            Label label = new Label { Text = "智安PDF转换大师V" + PDFConverter._software_version, Location = new System.Drawing.Point(12, 15), Size = new System.Drawing.Size(360, 40) };
            Button ok_btn = new Button { Text = "确定", Location = new System.Drawing.Point(297, 65), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { label, ok_btn });
            // Enter presses OK, and its DialogResult of OK closes the form when it is shown with
            // ShowDialog.
            AcceptButton = ok_btn;
            Text = "关于我们";
            ClientSize = new System.Drawing.Size(385, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
