/*
 * Shows a fixed-size note built in code: one label with the feedback text and an OK button that
 * ends the dialog; it takes no input.
 */
using System.Windows.Forms;

namespace PDFConverter
{
    /// <summary>
    /// Feedback dialog: a plain note (no feedback service is reached from here).
    /// </summary>
    public class FeedbackWin : Form
    {
        public FeedbackWin()
        {
            Label label = new Label { Text = "如有问题或建议，请联系软件发行商。", Location = new System.Drawing.Point(12, 15), Size = new System.Drawing.Size(360, 40) };
            Button ok_btn = new Button { Text = "确定", Location = new System.Drawing.Point(297, 65), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { label, ok_btn });
            AcceptButton = ok_btn;
            Text = "反馈信息";
            ClientSize = new System.Drawing.Size(385, 100);
            // A fixed border with no maximize or minimize box keeps the 385 by 100 client area
            // that the control positions assume.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
