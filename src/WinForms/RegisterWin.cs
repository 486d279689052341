/*
 * Lays out a fixed-size dialog in code with two labelled text boxes and one button. The click
 * handler is the only path that writes to the registry, and it closes the dialog after saving.
 */
using System;
using System.Windows.Forms;

namespace PDFConverter
{
    /// <summary>
    /// Registration dialog: shows this machine's code (filled in by the main window) and stores the
    /// register code the user enters beside it under SOFTWARE\AllaVia. PDFConverter.LoadConfigFile
    /// checks the pair at the next start; nothing here checks or accepts a code.
    /// </summary>
    public class RegisterWin : Form
    {
        /// <summary>
        /// This box is public and read-only so the caller can fill it before showing the dialog.
        /// Its text is saved as MachineCode exactly as it stands, without trimming.
        /// </summary>
        public TextBox machine_code_text_box;
        private TextBox register_code_text_box;
        private Button register_btn;

        public RegisterWin()
        {
            Label machine_code_label = new Label { Text = "机器码：", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            machine_code_text_box = new TextBox { Location = new System.Drawing.Point(80, 12), Width = 300, ReadOnly = true };
            Label register_code_label = new Label { Text = "注册码：", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            register_code_text_box = new TextBox { Location = new System.Drawing.Point(80, 42), Width = 300 };
            register_btn = new Button { Text = "注册", Location = new System.Drawing.Point(305, 75) };
            register_btn.Click += register_btn_Click;
            Controls.AddRange(new Control[] { machine_code_label, machine_code_text_box, register_code_label, register_code_text_box, register_btn });
            Text = "注册";
            ClientSize = new System.Drawing.Size(395, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        private void register_btn_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only code stops here with a prompt. Nothing is written and the
            // dialog stays open.
            if (register_code_text_box.Text.Trim() == "")
            {
                MessageBox.Show("请输入注册码！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Writing under HKEY_LOCAL_MACHINE usually needs administrator rights on Windows.
            // Nothing in this handler catches a failed write, so its exception leaves the handler
            // before the confirmation and Close.
            Register register = new Register(@"SOFTWARE\AllaVia", RegDomain.LocalMachine);
            register.WriteRegeditKey("MachineCode", machine_code_text_box.Text, RegValueKind.String);
            // The code is trimmed before saving, so spaces typed or pasted around it are not
            // stored.
            register.WriteRegeditKey("RegisterCode", register_code_text_box.Text.Trim(), RegValueKind.String);
            MessageBox.Show("注册码已保存，重新启动软件后生效。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Close();
        }
    }
}
