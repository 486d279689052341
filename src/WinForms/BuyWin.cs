using System.Windows.Forms;

namespace PDFConverter
{
    /// <summary>
    /// Purchase dialog: says what a trial run keeps and where the register code goes. No purchase is made here.
    /// </summary>
    public class BuyWin : Form
    {
        public BuyWin()
        {
            Label label = new Label { Text = "试用版每个文件只转换前 " + PDFConverter.FreeVersionLimit + " 页，部分功能只有正式版才支持。购买正式版后在“注册”中输入注册码。", Location = new System.Drawing.Point(12, 15), Size = new System.Drawing.Size(360, 40) };
            Button ok_btn = new Button { Text = "确定", Location = new System.Drawing.Point(297, 65), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { label, ok_btn });
            AcceptButton = ok_btn;
            Text = "购买";
            ClientSize = new System.Drawing.Size(385, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
