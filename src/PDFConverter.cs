using System;
using System.Diagnostics;
using System.Drawing;
using System.Management;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using Sunisoft.IrisSkin;
using System.Windows.Forms;
using System.Threading;

using Aspose.Cells;
using Aspose.Pdf;
using Aspose.Slides.Export;
using Aspose.Slides;

using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace PDFConverter
{
	public partial class PDFConverter : Form
	{
		private string _machine_code;
		public string _language_type;
		/// <summary>
		/// One of four license flags, all reset to false and then set by LoadConfigFile; the full
		/// version is assumed only when all four are true, as InitControlData,
		/// wtopdf_add_folder_btn_Click and WtopdfhandleThread each test.
		/// </summary>
		public bool _is_register_code_valid;
		public bool _is_machine_code_valid;
		public bool _is_product_type_valid;
		public bool _is_license_type_valid;
		/// <summary>
		/// Read from the Version key of the App section of config.ini in LoadConfigFile;
		/// InitControlData puts it in the status bar and window title.
		/// </summary>
		public static string _software_version;
		/// <summary>
		/// Its skin file is set in InitControlData from the process's current directory rather than
		/// the executable's directory.
		/// </summary>
		private Sunisoft.IrisSkin.SkinEngine skinEngine1;
		/// <summary>
		/// Tab headers are collapsed in InitControlData, so pages are switched only through
		/// listBox1's selection.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		/// <summary>
		/// Owner-drawn navigation list whose item index is used directly as the tab index.
		/// </summary>
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.TabPage tabPage8;
		private System.Windows.Forms.TabPage tabPage9;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.Button show_context_menu_btn;
		private System.Windows.Forms.Button show_buy_dlg_btn;
		private System.Windows.Forms.Button show_register_dlg_btn;
		private System.Windows.Forms.Button wtopdf_add_file_btn;
		private System.Windows.Forms.Button wtopdf_handle_btn;
		private System.Windows.Forms.Button wtopdf_clean_btn;
		private System.Windows.Forms.Button wtopdf_add_folder_btn;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox wtopdf_retain_struct_checkbox;
		private System.Windows.Forms.Button wtopdf_open_folder_btn;
		private System.Windows.Forms.Button wtopdf_custom_folder_btn;
		private System.Windows.Forms.TextBox wtopdf_other_folder_input;
		private System.Windows.Forms.RadioButton wtopdf_other_folder_checkbox;
		private System.Windows.Forms.RadioButton wtopdf_origin_folder_checkbox;
		private System.Windows.Forms.ListView wtopdf_files_listview;
		private System.Windows.Forms.Button itopdf_handle_btn;
		private System.Windows.Forms.Button itopdf_clean_btn;
		private System.Windows.Forms.Button itopdf_add_folder_btn;
		private System.Windows.Forms.Button itopdf_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button itopdf_open_folder_btn;
		private System.Windows.Forms.Button itopdf_custom_folder_btn;
		private System.Windows.Forms.TextBox itopdf_output_input;
		private System.Windows.Forms.RadioButton itopdf_onebyone_radio;
		private System.Windows.Forms.RadioButton itopdf_merge_one_radio;
		private System.Windows.Forms.ListView itopdf_file_list_view;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton itopdf_merge_folder_radio;
		private System.Windows.Forms.TextBox height_pixsize_textbox;
		private System.Windows.Forms.TextBox width_pixsize_textbox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox unify_pic_size_checkbox;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox otopdf_retain_struct_checkbox;
		private System.Windows.Forms.Button otopdf_open_folder_btn;
		private System.Windows.Forms.Button otopdf_custom_folder_btn;
		private System.Windows.Forms.TextBox otopdf_ouput_input;
		private System.Windows.Forms.RadioButton otopdf_other_folder_radio;
		private System.Windows.Forms.RadioButton otopdff_origin_folder_radio;
		private System.Windows.Forms.ListView otopdf_file_list_view;
		private System.Windows.Forms.Button otopdf_handle_btn;
		private System.Windows.Forms.Button otopdf_clean_btn;
		private System.Windows.Forms.Button otopdf_add_folder_btn;
		private System.Windows.Forms.Button otopdf_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox pdftoword_retain_struct_checkbox;
		private System.Windows.Forms.Button pdftoword_open_folder_btn;
		private System.Windows.Forms.Button pdftoword_custom_folder_btn;
		private System.Windows.Forms.TextBox pdftoword_output_folder_input;
		private System.Windows.Forms.RadioButton pdftoword_other_folder_radio;
		private System.Windows.Forms.RadioButton pdftoword_orgin_folder_radio;
		private System.Windows.Forms.ListView pdftoword_files_list_view;
		private System.Windows.Forms.Button pdftoword_handle_btn;
		private System.Windows.Forms.Button pdftoword_clean_btn;
		private System.Windows.Forms.Button pdftoword_add_folder_btn;
		private System.Windows.Forms.Button pdftoword_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox pdftoimg_retain_struct_checkbox;
		private System.Windows.Forms.Button pdftoimg_open_folder_btn;
		private System.Windows.Forms.Button pdftoimg_custom_folder_btn;
		private System.Windows.Forms.TextBox pdftoimg_output_input;
		private System.Windows.Forms.RadioButton pdftoimg_other_folder_radio;
		private System.Windows.Forms.RadioButton pdftoimg_origin_folder_radio;
		private System.Windows.Forms.ListView pdftoimg_files_list_view;
		private System.Windows.Forms.Button pdftoimg_handle_btn;
		private System.Windows.Forms.Button pdftoimg_clean_btn;
		private System.Windows.Forms.Button pdftoimg_add_folder_btn;
		private System.Windows.Forms.Button pdftoimg_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.CheckBox wordtoimg_retain_struct_checkbox;
		private System.Windows.Forms.Button wordtoimg_open_folder_btn;
		private System.Windows.Forms.Button wordtoimg_custom_folder_btn;
		private System.Windows.Forms.TextBox wordtoimg_output_input;
		private System.Windows.Forms.RadioButton wordtoimg_other_folder_radio;
		private System.Windows.Forms.RadioButton wordtoimg_origin_folder_radio;
		private System.Windows.Forms.ListView wordtoimg_files_list_view;
		private System.Windows.Forms.Button wordtoimg_handle_btn;
		private System.Windows.Forms.Button wordtoimg_clean_btn;
		private System.Windows.Forms.Button wordtoimg_add_folder_btn;
		private System.Windows.Forms.Button wordtoimg_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Button pdfmerge_open_folder_btn;
		private System.Windows.Forms.Button pdfmerge_custom_folder_btn;
		private System.Windows.Forms.TextBox pdfmerge_output_input;
		private System.Windows.Forms.ListView pdfmerge_files_list_view;
		private System.Windows.Forms.Button pdfmerge_handle_btn;
		private System.Windows.Forms.Button pdfmerge_clean_btn;
		private System.Windows.Forms.Button pdfmerge_add_folder_btn;
		private System.Windows.Forms.Button pdfmerge_add_file_btn;
		private System.Windows.Forms.ListView encrypt_files_list_view;
		private System.Windows.Forms.Button encrypt_handle_btn;
		private System.Windows.Forms.Button encrypt_clean_btn;
		private System.Windows.Forms.Button encrypt_add_folder_btn;
		private System.Windows.Forms.Button encrypt_add_file_btn;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.Button partition_open_folder_btn;
		private System.Windows.Forms.Button start_handle_parition_btn;
		private System.Windows.Forms.Button partition_select_folder_btn;
		private System.Windows.Forms.TextBox partition_output_folder_textbox;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox retain_start_page_textbox;
		private System.Windows.Forms.TextBox retain_end_page_textbox;
		private System.Windows.Forms.TextBox delete_end_page_textbox;
		private System.Windows.Forms.TextBox delete_start_page_textbox;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.RadioButton partition_retain_page_radio;
		private System.Windows.Forms.RadioButton partition_delete_page_radio;
		private System.Windows.Forms.RadioButton parition_by_page_radio;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button select_partition_file_btn;
		private System.Windows.Forms.TextBox select_partition_file_textbox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.CheckBox pdftoimg_filename_folder_checkbox;
		private System.Windows.Forms.CheckBox wordtoimg_filename_folder_checkbox;
		private System.Windows.Forms.Button encrypt_open_folder_btn;
		private System.Windows.Forms.Button encrypt_custom_folder_btn;
		private System.Windows.Forms.TextBox encrypt_output_folder_input;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.CheckBox encrypt_mofify_comment_checkbox;
		private System.Windows.Forms.CheckBox encrypt_copy_char_checkbox;
		private System.Windows.Forms.CheckBox encrypt_modify_doc_checkbox;
		private System.Windows.Forms.CheckBox encrypt_print_doc_checkbox;
		private System.Windows.Forms.TextBox encrypt_author_password_textbox;
		private System.Windows.Forms.TextBox encrypt_open_password_textbox;
		private System.Windows.Forms.CheckBox encrypt_open_password_checkbox;
		private System.Windows.Forms.CheckBox encypt_author_password_checkbox;
		private System.Windows.Forms.ContextMenuStrip wtopdf_context_menu;
		private System.Windows.Forms.ToolStripMenuItem WtopdfRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem WtopdfOpenSourceMenu;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label itopdf_down_label;
		private System.Windows.Forms.Label itopdf_bottom_label;
		private System.Windows.Forms.Label itopdf_up_label;
		private System.Windows.Forms.Label itopdf_top_label;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label pdfmerge_bottom_label;
		private System.Windows.Forms.Label pdfmerge_down_label;
		private System.Windows.Forms.Label pdfmerge_up_label;
		private System.Windows.Forms.Label pdfmerge_top_label;
		private System.Windows.Forms.ContextMenuStrip itopdf_context_menu;
		private System.Windows.Forms.ToolStripMenuItem ItopdfRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem ItopdfOpenSourceMenu;
		private System.Windows.Forms.ToolStripMenuItem 移除文件ToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip otopdf_context_menu;
		private System.Windows.Forms.ToolStripMenuItem OtopdfRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem OtopdfOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip pdftoword_context_menu;
		private System.Windows.Forms.ToolStripMenuItem PdftowordRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem PdftowordOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip pdftoimg_context_menu;
		private System.Windows.Forms.ToolStripMenuItem PdftoimgRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem PdftoimgOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip wordtoimg_context_menu;
		private System.Windows.Forms.ToolStripMenuItem WordtopdfRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem WordtoimgOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip pdfmerge_context_menu;
		private System.Windows.Forms.ToolStripMenuItem PdfmergeRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem PdfmergeOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip encrypt_context_menu;
		private System.Windows.Forms.ToolStripMenuItem EncryptRemoveFileMenu;
		private System.Windows.Forms.ToolStripMenuItem EncryptOpenSourceMenu;
		private System.Windows.Forms.ContextMenuStrip main_title_menu;
		private System.Windows.Forms.ToolStripMenuItem FeedbackInfoMenu;
		private System.Windows.Forms.ToolStripMenuItem AboutUsMenu;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Order matters: controls must exist before anything touches them, and LoadConfigFile must
		/// run before InitControlData because the latter reads _software_version and the four
		/// license flags to build the title.
		/// </summary>
		public PDFConverter()
		{
			InitializeComponent();
			LoadConfigFile();
			InitControlData();
			InitListData();
			_machine_code = GetMachineCode();
		}

		/// <summary>
		/// Returns true only when the services subkey exists and its CheckCode value equals the
		/// output of GetProgramCheckCode. On either failure it shows a message, closes the form and
		/// returns false. The message texts are stored AES-encrypted and decrypted through
		/// CryptoHelper at display time.
		/// </summary>
		private bool CheckProgramValid()
		{
			CryptoHelper cryptoHelper = new CryptoHelper();
			Register register = new Register(@"SYSTEM\CurrentControlSet\services\AllaVia", RegDomain.LocalMachine);
			if (!register.IsSubKeyExist())
			{
				MessageBox.Show(cryptoHelper.DecryptAes("uMBdcwtZGKFuMhsT6KsnQA=="), cryptoHelper.DecryptAes("UwmwuL5SRINvJnzg9hSbuw=="), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				this.Close();
				return false;
			}
			// String inequality is used, so any difference in case or trailing characters in the
			// captured output counts as a mismatch.
			string check_code = (string)register.ReadRegeditKey("CheckCode");
			string now_check_code = GetProgramCheckCode();
			if (check_code != now_check_code)
			{
				MessageBox.Show(cryptoHelper.DecryptAes("AKHLxiS0WeTMRnQyS+IT8VFH5YofDJM7hEffGZkmPU0/0x1pXqTYYi6K1NY/wR+k"), cryptoHelper.DecryptAes("UwmwuL5SRINvJnzg9hSbuw=="), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				this.Close();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs detector.exe from the application's base directory with PDFConverter.exe as its
		/// argument, and returns whatever DosCommandOutput.Execute captures as the check code.
		/// </summary>
		private string GetProgramCheckCode()
		{
			string program_path = AppDomain.CurrentDomain.BaseDirectory;
			string command_str = program_path + @"\detector.exe PDFConverter.exe";
			string output_str = DosCommandOutput.Execute(command_str);
			return output_str;
		}

		/// <summary>
		/// Resets all four flags first, so every early return leaves the program treated as
		/// unlicensed. Returns true only when the stored register code decrypts to a plaintext that
		/// passes every check below, and only then are the flags set to true.
		/// </summary>
		public bool LoadConfigFile()
		{
			_is_register_code_valid = false;
			_is_machine_code_valid = false;
			_is_product_type_valid = false;
			_is_license_type_valid = false;

			string old_machine_code ="";
			string register_code = "";

			IniFiles ini_files = new IniFiles("config.ini");
			// 读取版本信息
			_software_version = ini_files.ReadString("App", "Version", "");
			// An empty version stops loading before the registry is touched, and the method
			// returns false.
			if (_software_version == "")
			{
				MessageBox.Show("读取版本信息失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
				return false;
			}

			Register register = new Register(@"SOFTWARE\AllaVia", RegDomain.LocalMachine);
			// A missing subkey is treated as a first run. It is created with empty MachineCode,
			// RegisterCode and version values, and the method returns false.
			if (!register.IsSubKeyExist())
			{
				register.CreateSubKey();
				register.WriteRegeditKey("MachineCode", "", RegValueKind.String);
				register.WriteRegeditKey("RegisterCode", "", RegValueKind.String);
				register.WriteRegeditKey("version", "", RegValueKind.String);
				return false;
			}

			old_machine_code = (string)register.ReadRegeditKey("MachineCode");
			register_code = (string)register.ReadRegeditKey("RegisterCode");
			
			// An empty stored machine code or register code means no registration has been
			// entered.
			if (old_machine_code == "")
			{
				_is_machine_code_valid = false;
				return false;
			}

			if (register_code == "")
			{
				_is_register_code_valid = false;
				return false;
			}

			CryptoHelper crypt = new CryptoHelper();
			// The register code is stored as hex; it is turned back into the ciphertext string and
			// then AES-decrypted. An empty result at either stage rejects the code.
			string register_code_bin = LicenseUtil.ConvertHexToString(register_code);
			if (register_code_bin == "")
			{
				_is_register_code_valid = false;
				return false;
			}

			string origin_register_code = crypt.DecryptAes(register_code_bin);
			if (origin_register_code == "")
			{
				_is_register_code_valid = false;
				return false;
			}

			// Expected plaintext layout: character 0 is the product id, character 1 the license
			// type, and characters 2 to 33 the machine code. A plaintext shorter than 34
			// characters, or one whose first two characters are not digits, makes Substring or
			// Convert.ToInt32 throw here.
			int product_id = Convert.ToInt32(origin_register_code.Substring(0, 1));
			int license_type = Convert.ToInt32(origin_register_code.Substring(1, 1));
			// Only product id 0 is accepted.
			if (product_id != 0)
			{
				_is_product_type_valid = false;
				return false;
			}
			
			// Only license type 2 is accepted.
			if (license_type != 2)
			{
				_is_license_type_valid = false;
				return false;
			}

			// The 32-character slice is compared with the MachineCode stored in the registry, not
			// with the value from GetMachineCode. For example, a plaintext of "02" followed by
			// exactly that stored value passes every check.
			string origin_platform_code = origin_register_code.Substring(2, 32);
			if (origin_platform_code != old_machine_code)
			{
				_is_machine_code_valid = false;
				return false;
			}

			_is_register_code_valid = true;
			_is_machine_code_valid = true;
			_is_product_type_valid = true;
			_is_license_type_valid = true;
			return true;
		}

		/// <summary>
		/// Concatenates the CPU id and board id, AES-encrypts the pair, hex-encodes the ciphertext
		/// and returns the MD5Encrypt result of that hex text, so the same hardware always yields
		/// the same code.
		/// </summary>
		public string GetMachineCode()
		{
			string cpu_id = LicenseUtil.GetCpuID();
			string board_id = LicenseUtil.GetBoardID();
			CryptoHelper crypt = new CryptoHelper();
			string tmp_machine_code = crypt.EncryptAes(cpu_id + board_id);
			string machine_code = LicenseUtil.ConvertStringToHex(tmp_machine_code);
			string machine_code_md5 = crypt.MD5Encrypt(machine_code);
			return machine_code_md5;
		}

		/// <summary>
		/// Applies the skin and hides the tab headers. It syncs the navigation list with tab 0,
		/// sets the status text and the default image-to-PDF output folder, and picks one of two
		/// encrypted title suffixes depending on the license flags.
		/// </summary>
		private void InitControlData()
		{
			CryptoHelper crypt = new CryptoHelper();
			skinEngine1.SkinFile = System.Environment.CurrentDirectory + @"\skins\mp10.ssk";
			// A fixed size mode with an item size of (0, 1) shrinks the tab headers to nothing, so
			// the user can only change pages through listBox1.
			this.tabControl1.SizeMode = TabSizeMode.Fixed;
			this.tabControl1.ItemSize = new System.Drawing.Size(0, 1);
			// Setting listBox1's index raises SelectedIndexChanged, which also moves the tab
			// control; the explicit tab assignment keeps both at 0 either way.
			listBox1.SelectedIndex = 0;
			this.tabControl1.SelectedIndex = 0;
			this.toolStripStatusLabel1.Text = "软件版本号：" + _software_version;
			this.itopdf_output_input.Text = "C:\\DocumentOutput";
			// This lets the worker threads started by wtopdf_handle_btn_Click write row status
			// text directly without raising the cross-thread exception.
			CheckForIllegalCrossThreadCalls = false;

			// All four flags must be true for the first suffix; any single false flag selects the
			// second.
			if (_is_register_code_valid && _is_machine_code_valid && _is_product_type_valid && _is_license_type_valid )
			{
				this.Text = "智安PDF转换大师V" + _software_version + crypt.DecryptAes("F+IhtQX/eaakH5HACZPw3Q==");
			}
			else
			{
				this.Text = "智安PDF转换大师V" + _software_version + crypt.DecryptAes("Euxdf8/ibUCNeE8vIV8Zjg==");
			}
		}

		/// <summary>
		/// Sets up a path column (571) and a status column (100) in every list except the
		/// image-to-PDF one, which has a single 671-wide path column. The status column is subitem
		/// 1, which the conversion threads overwrite.
		/// </summary>
		private void InitListData()
		{
			wtopdf_files_listview.View = View.Details;
			wtopdf_files_listview.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			wtopdf_files_listview.Columns.Add("状态", 100, HorizontalAlignment.Left);

			itopdf_file_list_view.View = View.Details;
			itopdf_file_list_view.Columns.Add("文件路径", 671, HorizontalAlignment.Left);

			otopdf_file_list_view.View = View.Details;
			otopdf_file_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			otopdf_file_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);

			pdftoword_files_list_view.View = View.Details;
			pdftoword_files_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			pdftoword_files_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);

			pdftoimg_files_list_view.View = View.Details;
			pdftoimg_files_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			pdftoimg_files_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);

			wordtoimg_files_list_view.View = View.Details;
			wordtoimg_files_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			wordtoimg_files_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);

			pdfmerge_files_list_view.View = View.Details;
			pdfmerge_files_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			pdfmerge_files_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);

			encrypt_files_list_view.View = View.Details;
			encrypt_files_list_view.Columns.Add("文件路径", 571, HorizontalAlignment.Left);
			encrypt_files_list_view.Columns.Add("状态", 100, HorizontalAlignment.Left);
		}

		/// <summary>
		/// Draws each navigation entry with its text offset 2 pixels right and 10 pixels down
		/// inside the item bounds, using the item's own font and fore colour.
		/// </summary>
		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			System.Drawing.Rectangle myrect = e.Bounds;
			myrect.X += 2;
			myrect.Y += 10;
			e.DrawBackground();
			e.DrawFocusRectangle();
			e.Graphics.DrawString(listBox1.Items[e.Index].ToString(), e.Font, new SolidBrush(e.ForeColor), myrect);
		}

		/// <summary>
		/// Index mapping is one-to-one, so the order of listBox1's items must match the order of
		/// the tab pages.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 改变控制板 
			this.tabControl1.SelectedIndex = this.listBox1.SelectedIndex;
		}

		/// <summary>
		/// Adds every selected file to the Office-to-PDF list with a pending status. No duplicate
		/// check is made, so picking the same file twice adds two rows.
		/// </summary>
		private void wtopdf_add_file_btn_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// This picker lists only .doc, .xls and .ppt, while the folder import also accepts the
			// DOCX, PPTX and XLSX types.
			openFileDialog.Filter = "Office文件(*.doc,*.xls,*.ppt)|*.doc;*.xls;*.ppt";
			// On XP the pattern becomes *.* while keeping the same label, so any file can be
			// picked there.
			if (Util.GetOsVersion() == OsVersionType.OS_XP)
			{
				openFileDialog.Filter = "Office文件(*.doc,*.xls,*.ppt)|*.*";
			}
			openFileDialog.FilterIndex = 1;
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				string[] file_names = openFileDialog.FileNames;
				foreach (string filePathName in file_names)
				{
					AddWtopdfListView(filePathName);
				}
			}
		}

		/// <summary>
		/// Available only when all four license flags are true. It collects files under the chosen
		/// folder with Util.FindFiles and keeps only those whose type, judged from the name, is one
		/// of the six Word, Excel or PowerPoint types.
		/// </summary>
		private void wtopdf_add_folder_btn_Click(object sender, EventArgs e)
		{
			if (!_is_register_code_valid || !_is_machine_code_valid 
				|| !_is_product_type_valid || !_is_license_type_valid)
			{
				MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();	
			string file_path = "";
			List<string> file_list = new List<string>();
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				file_list.Clear();
				file_path = folderBrowserDialog.SelectedPath;
				Util.FindFiles(file_path, file_list);
				foreach (string filePathName in file_list)
				{
					FileType fileType = Util.GetFileTypeByName(filePathName);
					if (fileType == FileType.DOC || fileType == FileType.DOCX ||
						fileType == FileType.PPT || fileType == FileType.PPTX ||
						fileType == FileType.XLS || fileType == FileType.XLSX)
					{
						AddWtopdfListView(filePathName);
					}
				}
			}
		}

		private void wtopdf_clean_btn_Click(object sender, EventArgs e)
		{
			CleanWtopdfListView();
		}

		/// <summary>
		/// Starts one thread per listed row, all at once and without waiting, so rows finish in any
		/// order. The output path is computed here on the UI thread because it reads checkbox and
		/// text box state.
		/// </summary>
		private void wtopdf_handle_btn_Click(object sender, EventArgs e)
		{
			string file_path_name = "";
			string output_path = "";
			string file_pure_name = "";
			string output_file_path_name = "";

			if (wtopdf_files_listview.Items.Count == 0)
			{
				MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}

			for (int i = 0; i < wtopdf_files_listview.Items.Count; ++i)
			{
				ListViewItem lvi = wtopdf_files_listview.Items[i];
				file_path_name = lvi.SubItems[0].Text;
				output_path = WtopdfGetOutputPath(file_path_name);
				file_pure_name = Path.GetFileNameWithoutExtension(file_path_name);
				// For example, C:\docs\a.docx with the original-folder option gives C:\docs\a.pdf.
				// Every row is handed to a thread, including rows that were already converted.
				output_file_path_name = output_path + "\\" + file_pure_name + ".pdf";
				
				ThreadData td = new ThreadData(file_path_name, output_file_path_name, lvi, this);
				Thread t = new Thread(new ParameterizedThreadStart(WtopdfhandleThread));
				t.Start(td);
			}
		}

		/// <summary>
		/// Runs on a worker thread and gets its input only from the ThreadData object. It marks the
		/// row as processing, converts with the Aspose library that matches the file type, and
		/// trims the result when unlicensed. Any exception marks the row as failed and is written
		/// to the console and the error log.
		/// </summary>
		private static void WtopdfhandleThread(object obj)
		{
			ThreadData td = (ThreadData)obj;
			string file_path_name = td._filePathName;
			string output_file_path_name = td._outputFilePathName;
			ListViewItem lvi = td._lvi;
			PDFConverter pdfConvertor = td._pdfConvertor;

			FileType fileType = Util.GetFileTypeByName(file_path_name);
			lvi.SubItems[1].Text = "处理中...";

			try
			{
				if (fileType == FileType.DOC || fileType == FileType.DOCX)
				{
					// Words picks the PDF format from the .pdf extension of the output name; the
					// Cells and Slides branches pass the format explicitly.
					Aspose.Words.Document doc = new Aspose.Words.Document(file_path_name);
					doc.Save(output_file_path_name);
					lvi.SubItems[1].Text = "成功";
				}
				else if (fileType == FileType.XLS || fileType == FileType.XLSX)
				{
					Workbook workbook = new Workbook(file_path_name);
					workbook.Save(output_file_path_name, Aspose.Cells.SaveFormat.Pdf);
					lvi.SubItems[1].Text = "成功";
				}
				else if (fileType == FileType.PPT || fileType == FileType.PPTX)
				{
					Presentation ppt = new Presentation(file_path_name);
					ppt.Save(output_file_path_name, Aspose.Slides.Export.SaveFormat.Pdf);
					lvi.SubItems[1].Text = "成功";
				}

				// Runs whenever any license flag is false. The new PDF is reopened, at most
				// FreeVersionLimit of its pages are copied into an empty document, and that
				// document overwrites the same output file.
				if (!pdfConvertor._is_register_code_valid || !pdfConvertor._is_machine_code_valid 
					|| !pdfConvertor._is_product_type_valid || !pdfConvertor._is_license_type_valid)
				{
					Aspose.Pdf.Document pdf_document = new Aspose.Pdf.Document(output_file_path_name);
					Aspose.Pdf.Document free_pdf_document = new Aspose.Pdf.Document();
					// Page numbers are 1-based. With a limit of 3 and a 10-page output, pages 1 to
					// 3 are copied and the loop breaks at page 4.
					for (int page_no = 1; page_no <= pdf_document.Pages.Count; ++page_no)
					{
						if (page_no > FreeVersionLimit)
						{
							break;
						}
						free_pdf_document.Pages.Add(pdf_document.Pages[page_no]);
					}
					pdf_document = null;
					free_pdf_document.Save(output_file_path_name);
				}
			}
			catch (System.Exception ex)
			{
				lvi.SubItems[1].Text = "失败";
				Console.WriteLine("{0}", ex.Message);
				LogManager.WriteLog(LogFile.Error, ex.Message);
			}
		}

		/// <summary>
		/// Each row's main text is the full path and subitem 1 starts as the pending status, which
		/// WtopdfhandleThread later overwrites. BeginUpdate and EndUpdate stop the list from
		/// repainting mid-change.
		/// </summary>
		private void AddWtopdfListView(string fileName)
		{
			wtopdf_files_listview.BeginUpdate();
			ListViewItem lvi = new ListViewItem();
			lvi.Text = fileName;
			lvi.SubItems.Add("待处理");
			wtopdf_files_listview.Items.Add(lvi);
			wtopdf_files_listview.EndUpdate();
		}

		/// <summary>
		/// Removes the row by reference, so it works no matter where the row currently sits.
		/// </summary>
		private void RemoveWtopdfListView(ListViewItem lvi)
		{
			wtopdf_files_listview.Items.Remove(lvi);
		}

		private void CleanWtopdfListView()
		{
			wtopdf_files_listview.Items.Clear();
		}

		/// <summary>
		/// The chosen folder is written into the text box that WtopdfGetOutputPath and the
		/// open-folder button both read.
		/// </summary>
		private void wtopdf_custom_folder_btn_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();		
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				string output_path = folderBrowserDialog.SelectedPath;
				wtopdf_other_folder_input.Text = output_path;
			}
		}

		/// <summary>
		/// Always opens the custom folder text, whichever output option is selected. The quotes
		/// keep paths with spaces as one argument.
		/// </summary>
		private void wtopdf_open_folder_btn_Click(object sender, EventArgs e)
		{
			string output_path = "";
			output_path = wtopdf_other_folder_input.Text;
			System.Diagnostics.Process.Start("explorer.exe", "\"" + output_path + "\"");
		}

		/// <summary>
		/// Keeping the folder structure only has meaning when output goes to another folder, so the
		/// checkbox is enabled just for that option.
		/// </summary>
		private void wtopdf_other_folder_checkbox_CheckedChanged(object sender, EventArgs e)
		{
			if (wtopdf_other_folder_checkbox.Checked)
			{
				wtopdf_retain_struct_checkbox.Enabled = true;
			}
			else
			{
				wtopdf_retain_struct_checkbox.Enabled = false;
			}
		}

		/// <summary>
		/// Only the first selected row is removed, even when several are selected.
		/// </summary>
		private void WtopdfRemoveFileMenu_Click(object sender, EventArgs e)
		{
			if (wtopdf_files_listview.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem lvi = wtopdf_files_listview.SelectedItems[0];
			RemoveWtopdfListView(lvi);
		}

		/// <summary>
		/// Passes the file's own path, quoted, to explorer.exe.
		/// </summary>
		private void WtopdfOpenSourceMenu_Click(object sender, EventArgs e)
		{
			if (wtopdf_files_listview.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem lvi = wtopdf_files_listview.SelectedItems[0];
			string filePathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", "\"" + filePathName + "\"");
		}

		/// <summary>
		/// Works out where a source file's PDF goes: the source folder, the custom folder, or the
		/// custom folder plus the source's directory path with its root removed.
		/// </summary>
		private string WtopdfGetOutputPath(string filePathName)
		{
			string output_path = "";
			if (wtopdf_other_folder_checkbox.Checked)
			{
				if (wtopdf_retain_struct_checkbox.Checked)
				{
					// For example, D:\work\reports\q1.docx with custom folder E:\out gives root
					// D:\ and relative part work\reports, so output goes to E:\out\work\reports. A
					// file at the drive root gives an empty relative part and E:\out\ as the
					// result.
					string original_path = Path.GetDirectoryName(filePathName);
					string root_path = Path.GetPathRoot(filePathName);
					string extract_path = original_path.Substring(root_path.Length);
					string output_root_path = wtopdf_other_folder_input.Text;
					output_path = output_root_path + "\\" + extract_path;
				}
				else
				{
					output_path = wtopdf_other_folder_input.Text;
				}
			}
			else 
			{
				output_path = Path.GetDirectoryName(filePathName);
			}
			return output_path;
		}


		/// <summary>
		/// Same flow as the Office picker, but with an image filter, and each file goes to the
		/// image-to-PDF list through AddItopdfListView.
		/// </summary>
		private void itopdf_add_file_btn_Click(object sender, EventArgs e)
		{
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "图片文件(*.jpg,*.gif,*.bmp,*.png,*.tif)|*.jpg;*.gif;*.bmp;*.png;*.tif";
            if (Util.GetOsVersion() == OsVersionType.OS_XP)
			{
				openFileDialog.Filter = "图片文件(*.jpg,*.gif,*.bmp,*.png,*.tif)|*.*";
			}
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string[] file_names = openFileDialog.FileNames;
                foreach (string filePathName in file_names)
                {
                    AddItopdfListView(filePathName);
                }
            }
		}
	}
}
