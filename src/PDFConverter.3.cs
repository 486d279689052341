/*
 * Event handlers and worker routines for the form's Word-to-image, PDF merge, PDF split and PDF
 * encryption tabs, plus context-menu and reorder handlers for the other tabs' lists. The
 * Word-to-image, merge and encrypt tabs each keep their queue in a ListView: the first column
 * holds the source path and the second a status text. Add-file and add-folder handlers fill the
 * queue, and the handle button reads it. Work runs on new threads that receive a ThreadData, and
 * the static thread methods reach the form's controls and license flags through the form reference
 * it carries. Folder import and unlimited page output need all four license flags to be true.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Management; 
using System.Security.Cryptography;

using Aspose.Words;
using Aspose.Words.Saving;
using Aspose.Cells;
using Aspose.Pdf;


namespace PDFConverter
{
	public partial class PDFConverter : Form
	{

		/// <summary>
		/// Picks the PDF-to-image output folder: the source file's own folder, the custom folder,
		/// or the custom folder plus the source's path below its drive root. Example with
		/// retain-structure on: source C:\docs\a\x.pdf and custom folder D:\out give root C:\,
		/// folder C:\docs\a, delta docs\a and result D:\out\docs\a.
		/// </summary>
		private string PdftoimgGetOutputPath(string filePathName)
		{
			string output_file_path = "";
			if (pdftoimg_other_folder_radio.Checked)
			{
				if (pdftoimg_retain_struct_checkbox.Checked)
				{
					string in_file_path = Path.GetDirectoryName(filePathName);
					string in_path_root = Path.GetPathRoot(filePathName);
					// Strips the drive root so the rest of the source folder can be appended under
					// the output root; a file directly in the root gives an empty delta and a
					// result ending in a backslash.
					string path_delta = in_file_path.Substring(in_path_root.Length);
					string output_root = pdftoimg_output_input.Text;	
					output_file_path = output_root + @"\" + path_delta;

				}
				else
				{
					output_file_path = pdftoimg_output_input.Text;
				}
			}
			else
			{ 
				output_file_path = Path.GetDirectoryName(filePathName);
			}

			return output_file_path;
		}

		/// <summary>
		/// Queues the chosen .doc/.docx files for Word-to-image conversion; on XP the filter
		/// matches every file, so any selected file is queued.
		/// </summary>
		private void wordtoimg_add_file_btn_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "DOC文件(*.doc)|*.doc|DOCX文件(*.docx)|*.docx";
			if (Util.GetOsVersion() == OsVersionType.OS_XP)
			{
				fileDialog.Filter = "DOC文件(*.doc,*.docx)|*.*";
			}

			fileDialog.FilterIndex = 1;
			fileDialog.Multiselect = true;
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				string[] file_name = fileDialog.FileNames;
				foreach (string filePathName in file_name)
				{
					AddWordtoimgListView(filePathName);
				}
			}

		}



		private void wordtoimg_add_folder_btn_Click(object sender, EventArgs e)
		{
			// All four license flags must be true; if any one is false, folder import is refused
			// with a message.
			if (_is_register_code_valid == false || _is_machine_code_valid == false || _is_product_type_valid == false || _is_license_type_valid == false)
			{
				MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				FolderBrowserDialog folderDialog = new FolderBrowserDialog();
				string selectedPath = "";
				List<string> fileList = new List<string>();
				if (folderDialog.ShowDialog() == DialogResult.OK)
				{
					fileList.Clear();
					selectedPath = folderDialog.SelectedPath;
					// FindFiles fills fileList from the selected folder, and only entries typed
					// DOC or DOCX are queued.
					Util.FindFiles(selectedPath, fileList);
					foreach (string filePathName in fileList)
					{
						FileType fileType = Util.GetFileTypeByName(filePathName);
						if (fileType == FileType.DOC || fileType == FileType.DOCX) 
						{
							AddWordtoimgListView(filePathName);
						}
					}
				}
			}


		}

		private void wordtoimg_clean_btn_Click(object sender, EventArgs e)
		{
			CleanWordtoimgListView();
		}

		/// <summary>
		/// Starts one conversion thread per queued row, and the threads run at the same time; each
		/// row's target folder is created here first so its thread can write page images straight
		/// into it.
		/// </summary>
		private void wordtoimg_handle_btn_Click(object sender, EventArgs e)
		{
			string fileName = "";
			string outRootPath = "";
			string temp = "";
			string filePathName = "";
			if (wordtoimg_files_list_view.Items.Count == 0)
			{
				MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			for (int i = 0; i < wordtoimg_files_list_view.Items.Count; ++i)
			{
				ListViewItem lvi = wordtoimg_files_list_view.Items[i];
				fileName = lvi.SubItems[0].Text;
				outRootPath = WordtoimgGetOutputPath(fileName);
				temp = Path.GetFileNameWithoutExtension(fileName);
				// With the per-file folder option, C:\docs\report.docx converted beside its source
				// writes its pages into C:\docs\report\; otherwise pages go directly into
				// outRootPath.
				if (wordtoimg_filename_folder_checkbox.Checked)
				{
					filePathName = outRootPath + @"\" + temp;
				}
				else
				{
					filePathName = outRootPath;
				}

				if (!Directory.Exists(filePathName))
				{
					Directory.CreateDirectory(filePathName);
				}

				// ThreadData carries the source path, target folder, list row and this form,
				// because the static thread method has no other way to reach them.
				ThreadData threadData = new ThreadData(fileName, filePathName, lvi, this);
				Thread thread = new Thread(WordtoimgHandleThread);
				thread.Start(threadData);
            

			}

		}

		/// <summary>
		/// Stores the chosen folder in the box that WordtoimgGetOutputPath reads when the
		/// other-folder option is selected.
		/// </summary>
		private void wordtoimg_custom_folder_btn_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = folderDialog.SelectedPath;
				wordtoimg_output_input.Text = selectedPath;
			}

		}

		/// <summary>
		/// Passes the current output folder text to explorer.exe.
		/// </summary>
		private void wordtoimg_open_folder_btn_Click(object sender, EventArgs e)
		{
			string selectedPath = wordtoimg_output_input.Text;
			System.Diagnostics.Process.Start("explorer.exe", selectedPath);
		}

		/// <summary>
		/// Renders each page of a Word document to a JPEG named by its zero-based page index, and
		/// sets the row's status before and after. Any exception marks the row as failed and logs
		/// the message.
		/// </summary>
		private static void WordtoimgHandleThread(object obj)
		{
			ThreadData threadData = (ThreadData)obj;
			string filePathName = threadData._filePathName;
            string outputFilePathName = threadData._outputFilePathName;
			ListViewItem lvi = threadData._lvi;
			PDFConverter excel2img = threadData._pdfConvertor;

			FileType fileType = Util.GetFileTypeByName(filePathName);

			lvi.SubItems[1].Text = "处理中...";
			try
			{
				if (fileType == FileType.DOC || fileType == FileType.DOCX) 
				{
					Aspose.Words.Document doc = new Aspose.Words.Document(filePathName);
					// JPEG at 128 dpi with anti-aliasing. One options object is reused for every
					// page, and only PageIndex changes between saves.
					Aspose.Words.Saving.ImageSaveOptions imageSaveOptions = new Aspose.Words.Saving.ImageSaveOptions(Aspose.Words.SaveFormat.Jpeg);
					imageSaveOptions.Resolution = 128;
					imageSaveOptions.PrettyFormat = true;
					imageSaveOptions.UseAntiAliasing = true;
					// Unlicensed runs save only pages whose index is below FreeVersionLimit; the
					// loop still walks every page but skips saving the rest. Example: with a limit
					// of 3 and a 10-page document, only 0.jpg, 1.jpg and 2.jpg are written.
					if (excel2img._is_register_code_valid == false || excel2img._is_machine_code_valid == false ||excel2img._is_product_type_valid == false || excel2img._is_license_type_valid == false)
					{	
						//试用版


						for (int pageIndex = 0; pageIndex < doc.PageCount; ++pageIndex)
						{
							if (pageIndex < FreeVersionLimit)
							{
								string imageFileName = Path.Combine(outputFilePathName, string.Format("{0}.jpg", pageIndex));
								// PageIndex restricts each Save call to one page, so each call
								// produces one image file.
								imageSaveOptions.PageIndex = pageIndex;
								doc.Save(imageFileName, imageSaveOptions);
							}
						}
					}
					else
					{
						//是正式版
						for (int pageIndex = 0; pageIndex < doc.PageCount; ++pageIndex)
						{
							string imageFileName = Path.Combine(outputFilePathName, string.Format("{0}.jpg", pageIndex));
							imageSaveOptions.PageIndex = pageIndex;
							doc.Save(imageFileName, imageSaveOptions);
						}
					}


					// Reached only for DOC or DOCX files; other types keep the status set before
					// the try.
					lvi.SubItems[1].Text = "成功";
				}

			}
			catch (Exception ex)
			{
				lvi.SubItems[1].Text = "失败";
				Console.WriteLine("{0}", ex.Message);
				LogManager.WriteLog(LogFile.Error, ex.Message);
			}
		}

		/// <summary>
		/// Appends a row with the path in the first column and a pending status in the second;
		/// BeginUpdate and EndUpdate batch the repaint.
		/// </summary>
		private void AddWordtoimgListView(string fileName)
		{

			wordtoimg_files_list_view.BeginUpdate();
			ListViewItem lvi = new ListViewItem();
			lvi.Text = fileName;
			lvi.SubItems.Add("待处理");
			wordtoimg_files_list_view.Items.Add(lvi);
			wordtoimg_files_list_view.EndUpdate();

		}

		private void RemoveWordtoimgListView(ListViewItem lvi)
		{
			wordtoimg_files_list_view.Items.Remove(lvi);
		}

		private void CleanWordtoimgListView()
		{
			wordtoimg_files_list_view.Items.Clear();
		}

        /// <summary>
        /// Same three-way choice as PdftoimgGetOutputPath, driven by the Word-to-image tab's radio
        /// button, checkbox and output box. Example: D:\out with retain-structure on and source
        /// C:\docs\a\x.docx gives D:\out\docs\a.
        /// </summary>
        private string WordtoimgGetOutputPath(string filePathName)
		{
			string output_file_path = "";
			if (wordtoimg_other_folder_radio.Checked)
			{
				if (wordtoimg_retain_struct_checkbox.Checked)
				{
					string in_file_path = Path.GetDirectoryName(filePathName);
					string in_path_root = Path.GetPathRoot(filePathName);
					string path_delta = in_file_path.Substring(in_path_root.Length);
					string output_root = wordtoimg_output_input.Text;	
					output_file_path = output_root + @"\" + path_delta;

				}
				else
				{
					output_file_path = wordtoimg_output_input.Text;
				}
			}
			else
			{
				output_file_path = Path.GetDirectoryName(filePathName);
			}

			return output_file_path;
		}

		/// <summary>
		/// Queues PDF files for merging, with the same XP filter fallback as the other add buttons.
		/// </summary>
		private void pdfmerge_add_file_btn_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "PDF文件(*.pdf)|*.pdf" ;
			if (Util.GetOsVersion() == OsVersionType.OS_XP)
			{
				fileDialog.Filter = "PDF文件(*.pdf)|*.*";
			}
			fileDialog.FilterIndex = 1;
			fileDialog.Multiselect = true;
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				string[] file_name = fileDialog.FileNames;
				foreach (string filePathName in file_name)
				{
					AddPdfmergeListView(filePathName);
				}
			}
		}

		private void pdfmerge_add_folder_btn_Click(object sender, EventArgs e)
		{
			if (_is_register_code_valid == false || _is_machine_code_valid == false || _is_product_type_valid == false || _is_license_type_valid == false)
			{
				MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				FolderBrowserDialog folderDialog = new FolderBrowserDialog();
				string selectedPath = "";
				List<string> fileList = new List<string>();
				if (folderDialog.ShowDialog() == DialogResult.OK)
				{
					fileList.Clear();
					selectedPath = folderDialog.SelectedPath;
					Util.FindFiles(selectedPath, fileList);
					foreach (string filePathName in fileList)
					{
						FileType fileType = Util.GetFileTypeByName(filePathName);
						if (fileType == FileType.PDF)
						{
							AddPdfmergeListView(filePathName);
						}
					}
				}
			}			
		}

		private void pdfmerge_clean_btn_Click(object sender, EventArgs e)
		{
			CleanPdfmergeListView();
		}

		/// <summary>
		/// Merging runs on one background thread, which reads the queue and the output path through
		/// the form reference in ThreadData.
		/// </summary>
		private void pdfmerge_handle_btn_Click(object sender, EventArgs e)
		{


			if (pdfmerge_files_list_view.Items.Count == 0)
			{
				MessageBox.Show("请选择要合并的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			ThreadData threadData = new ThreadData(this);
			Thread thread = new Thread(PdfmergeHandleThread);
			thread.Start(threadData);
		}

		private static void PdfmergeHandleThread(object obj)
		{
			ThreadData threadData = (ThreadData)obj;

			PDFConverter pdfmerge = threadData._pdfConvertor;
			try
			{

				// Starts from an empty document and appends each queued PDF's pages in list order;
				// rows whose name is not typed PDF are skipped.
				Aspose.Pdf.Document doc = new Aspose.Pdf.Document();
				for (int i = 0; i < pdfmerge.pdfmerge_files_list_view.Items.Count; ++i)
				{
					string fileName = pdfmerge.pdfmerge_files_list_view.Items[i].SubItems[0].Text;
					FileType fileType = Util.GetFileTypeByName(fileName);
					if (fileType == FileType.PDF)
					{
						Aspose.Pdf.Document temp_doc = new Aspose.Pdf.Document(fileName);
						doc.Pages.Add(temp_doc.Pages);
					}

				}
				// The output box is used as a full file path. A failure while loading any input or
				// while saving shows one failure message for the whole merge.
				doc.Save(pdfmerge.pdfmerge_output_input.Text);
				MessageBox.Show("合并成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show("合并失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				Console.WriteLine("{0}", ex.Message);
				LogManager.WriteLog(LogFile.Error, ex.Message);
			}
		}

		private void pdfmerge_custom_folder_btn_Click(object sender, EventArgs e)
		{
			// An open-file dialog picks the merge target, and its path goes into the output box.
			OpenFileDialog savefileDialog = new OpenFileDialog();

			savefileDialog.Filter = "PDF文件(*.pdf)|*.pdf" ;
			savefileDialog.FilterIndex = 1;
			savefileDialog.Multiselect = false;
			if (savefileDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = savefileDialog.FileName;
				pdfmerge_output_input.Text = selectedPath;
			}
		}

		private void pdfmerge_open_folder_btn_Click(object sender, EventArgs e)
		{
			string selectedPath = pdfmerge_output_input.Text;
			System.Diagnostics.Process.Start("explorer.exe", selectedPath);
		}

		/// <summary>
		/// Puts the chosen PDF path into the split tab's source box.
		/// </summary>
		private void select_partition_file_btn_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();

			fileDialog.Filter = "PDF文件(*.pdf)|*.pdf" ;
			fileDialog.FilterIndex = 1;
			fileDialog.Multiselect = true;
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = fileDialog.FileName;
				select_partition_file_textbox.Text = selectedPath;
			}
		}

		/// <summary>
		/// Writes the chosen folder into the split tab's text box, which the open-folder button
		/// then passes to explorer.exe.
		/// </summary>
		private void partition_select_folder_btn_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = folderDialog.SelectedPath;
				select_partition_file_textbox.Text = selectedPath;
			}
		}

		private void partition_open_folder_btn_Click(object sender, EventArgs e)
		{
			string selectedPath = select_partition_file_textbox.Text;
			System.Diagnostics.Process.Start("explorer.exe", selectedPath);
		}

		/// <summary>
		/// Only an empty source box is rejected here; the file type and page numbers are checked on
		/// the worker thread.
		/// </summary>
		private void start_handle_parition_btn_Click(object sender, EventArgs e)
		{
			if (select_partition_file_textbox.Text == "")
			{
				MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			ThreadData threadData = new ThreadData(this);
			Thread thread = new Thread(PdfPartitionHandleThread);
			thread.Start(threadData);
		}

		/// <summary>
		/// Runs one of three split modes chosen by the radio buttons: one file per page, drop a
		/// page range, or keep a page range. Results are saved under fixed names with no directory,
		/// so they resolve against the process's current working directory.
		/// </summary>
		private static void PdfPartitionHandleThread(object obj)
		{
			ThreadData threadData = (ThreadData)obj;

			PDFConverter pdfpartition = threadData._pdfConvertor;

			string fileName = pdfpartition.select_partition_file_textbox.Text;
			string temp = "";

			// A non-PDF source shows a message and returns before any document is loaded.
			FileType fileType = Util.GetFileTypeByName(fileName);
			if (fileType != FileType.PDF)
			{
				MessageBox.Show("文件格式错误，只能选择PDF文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			

			try
			{
				if (pdfpartition.parition_by_page_radio.Checked)
				{
					Aspose.Pdf.Document doc = new Aspose.Pdf.Document(fileName);
					// Aspose.Pdf numbers pages from 1, so the loop runs from 1 to Count; page i is
					// saved alone as page_i.pdf.
					for (int i = 1; i <= doc.Pages.Count; ++i)
					{
						Aspose.Pdf.Document temp_doc = new Aspose.Pdf.Document();
						temp_doc.Pages.Add(doc.Pages[i]);
						temp = String.Format(@"page_{0}.pdf", i);
						temp_doc.Save(temp);
					}
					MessageBox.Show("分割PDF文件成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);

				}
				else if (pdfpartition.partition_delete_page_radio.Checked)
				{
					Aspose.Pdf.Document doc = new Aspose.Pdf.Document(fileName);

					

					// The boxes accept only digits as typed, but an empty box makes
					// Convert.ToInt32 throw, and the outer catch reports that as a split failure.
					int start_page_num = Convert.ToInt32(pdfpartition.delete_start_page_textbox.Text);
					int end_page_num = Convert.ToInt32(pdfpartition.delete_end_page_textbox.Text);
					// Ranges are 1-based and inclusive; a zero, or a start greater than the end,
					// is rejected before any output is written.
					if (start_page_num == 0 || end_page_num == 0)
					{
						MessageBox.Show("页数下标不能为零！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					if (start_page_num > end_page_num)
					{
						MessageBox.Show("数据不合法，选择的开始页面要小于等于结束页面！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}


					Aspose.Pdf.Document temp_doc = new Aspose.Pdf.Document();
					// Copies every page outside the range. Example: with 10 pages, deleting 3 to 5
					// keeps pages 1, 2 and 6 to 10, seven pages in all; range values past the last
					// page match no page.
					for (int i = 1; i <= doc.Pages.Count; ++i)
					{
						if (i >= start_page_num && i <= end_page_num)
						{
							continue;
						}
						temp_doc.Pages.Add(doc.Pages[i]);
					}

					// Fixed output name, so each run in this mode writes to the same file.
					temp = "删除分割.pdf";
					temp_doc.Save(temp);





				}
				else
				{
					Aspose.Pdf.Document doc = new Aspose.Pdf.Document(fileName);

					// Same parsing and checks as the delete mode, but read from the retain boxes.
					int start_page_num = Convert.ToInt32(pdfpartition.retain_start_page_textbox.Text);
					int end_page_num = Convert.ToInt32(pdfpartition.retain_end_page_textbox.Text);
					if (start_page_num == 0 || end_page_num == 0)
					{
						MessageBox.Show("页数下标不能为零！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					if (start_page_num > end_page_num)
					{
						MessageBox.Show("数据不合法，选择的开始页面要小于等于结束页面！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}


					Aspose.Pdf.Document temp_doc = new Aspose.Pdf.Document();
					// Copies only pages inside the range; with 10 pages and 3 to 5, the result
					// holds pages 3, 4 and 5. A range wholly beyond the last page adds no pages.
					for (int i = 1; i <= doc.Pages.Count; ++i)
					{
						if (i >= start_page_num && i <= end_page_num)
						{
							temp_doc.Pages.Add(doc.Pages[i]);
						}
					}
					temp = "保留分割.pdf";
					temp_doc.Save(temp);
				}





			}
			catch (Exception ex)
			{
				// Load, parse and save errors from all three modes end here with the same message,
				// and the exception text is logged.
				MessageBox.Show("分割PDF文件失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				Console.WriteLine("{0}", ex.Message);
				LogManager.WriteLog(LogFile.Error, ex.Message);
			}





		}

		/// <summary>
		/// Same row format as AddWordtoimgListView, for the merge queue.
		/// </summary>
		private void AddPdfmergeListView(string fileName)
		{

			pdfmerge_files_list_view.BeginUpdate();
			ListViewItem lvi = new ListViewItem();
			lvi.Text = fileName;
			lvi.SubItems.Add("待处理");
			pdfmerge_files_list_view.Items.Add(lvi);
			pdfmerge_files_list_view.EndUpdate();

		}

		private void RemovePdfmergeListView(ListViewItem lvi)
		{
			pdfmerge_files_list_view.Items.Remove(lvi);
		}

		private void CleanPdfmergeListView()
		{
			pdfmerge_files_list_view.Items.Clear();
		}













		/// <summary>
		/// Blocks any typed key other than a digit or backspace (character code 8), so page numbers
		/// are typed as digits only.
		/// </summary>
		private void delete_start_page_textbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != 8 && !Char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same digit-or-backspace filter, for the end of the delete range.
		/// </summary>
		private void delete_end_page_textbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != 8 && !Char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same filter, for the start of the retain range.
		/// </summary>
		private void retain_start_page_textbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != 8 && !Char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same filter, for the end of the retain range.
		/// </summary>
		private void retain_end_page_textbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != 8 && !Char.IsDigit(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		private void encrypt_add_file_btn_Click(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Filter = "PDF文件(*.pdf)|*.pdf";
			if (Util.GetOsVersion() == OsVersionType.OS_XP)
			{
				fileDialog.Filter = "PDF文件(*.pdf)|*.*";
			}
			fileDialog.FilterIndex = 1;
			fileDialog.Multiselect = true;
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				string[] file_name = fileDialog.FileNames;
				foreach (string filePathName in file_name)
				{
					AddEncryptFileListView(filePathName);
				}
			}
		}

		/// <summary>
		/// Same license gate and folder scan as the other tabs, keeping only files typed PDF.
		/// </summary>
		private void encrypt_add_folder_btn_Click(object sender, EventArgs e)
		{
			if (_is_register_code_valid == false || _is_machine_code_valid == false || _is_product_type_valid == false || _is_license_type_valid == false)
			{
				MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				FolderBrowserDialog folderDialog = new FolderBrowserDialog();
				string selectedPath = "";
				List<string> fileList = new List<string>();
				if (folderDialog.ShowDialog() == DialogResult.OK)
				{
					fileList.Clear();
					selectedPath = folderDialog.SelectedPath;
					Util.FindFiles(selectedPath, fileList);
					foreach (string filePathName in fileList)
					{
						FileType fileType = Util.GetFileTypeByName(filePathName);
						if (fileType == FileType.PDF)
						{
							AddEncryptFileListView(filePathName);
						}
					}
				}
			}
		}

		private void encrypt_clean_btn_Click(object sender, EventArgs e)
		{
			CleanEncryptFileListView();
		}

		/// <summary>
		/// Starts one encryption thread per row. Each output is the output folder plus the source's
		/// base name and .pdf; for example, C:\in\a.pdf with D:\enc gives D:\enc\a.pdf.
		/// </summary>
		private void encrypt_handle_btn_Click(object sender, EventArgs e)
		{
			string fileName = "";
			string outRootPath = "";
			string temp = "";
			string outFilePathName = "";
			if (encrypt_files_list_view.Items.Count == 0) 
			{
				MessageBox.Show("请选择要加密的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			for (int i = 0; i < encrypt_files_list_view.Items.Count; ++i)
			{
				ListViewItem lvi = encrypt_files_list_view.Items[i];
				fileName = lvi.SubItems[0].Text;
				outRootPath = encrypt_output_folder_input.Text;
				temp = Path.GetFileNameWithoutExtension(fileName);
				outFilePathName = outRootPath + @"\" + temp + ".pdf";
				// Creates the output folder before any thread starts, so every thread's Save has a
				// folder to write into.
				if (!Directory.Exists(outRootPath))
				{
					Directory.CreateDirectory(outRootPath);
				}

				ThreadData threadData = new ThreadData(fileName, outFilePathName, lvi, this);
				Thread thread = new Thread(EncryptFileHandleThread);
				thread.Start(threadData);
			}
		}

		private void encrypt_custom_folder_btn_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderDialog = new FolderBrowserDialog();
			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = folderDialog.SelectedPath;
				encrypt_output_folder_input.Text = selectedPath;
			}
		}

		private void encrypt_open_folder_btn_Click(object sender, EventArgs e)
		{
			string selectedPath = encrypt_output_folder_input.Text;
			System.Diagnostics.Process.Start("explorer.exe", selectedPath);
		}

		/// <summary>
		/// Encrypts one PDF with AES-128 and writes it to the path the click handler computed.
		/// Passwords and permissions are read from the form's controls when the thread runs.
		/// </summary>
		private static void EncryptFileHandleThread(object obj)
		{
			ThreadData threadData = (ThreadData)obj;
			string filePathName = threadData._filePathName;
            string outputFilePathName = threadData._outputFilePathName;
			ListViewItem lvi = threadData._lvi;
			PDFConverter pdfcnvertor = threadData._pdfConvertor;

			FileType fileType = Util.GetFileTypeByName(filePathName);

			lvi.SubItems[1].Text = "处理中...";
			try
			{
				if (fileType == FileType.PDF) 
				{
					Aspose.Pdf.Document doc = new Aspose.Pdf.Document(filePathName);

					// Starts with no permissions. The four checkboxes add flags only when the
					// permission-password option is on; otherwise perms stays zero.
					Aspose.Pdf.Permissions perms = 0;
					string openPassString = "";
					string authorPassString = "";
					if (pdfcnvertor.encrypt_open_password_checkbox.Checked)
					{
						openPassString = pdfcnvertor.encrypt_open_password_textbox.Text;
					}

					if (pdfcnvertor.encypt_author_password_checkbox.Checked)
					{
						authorPassString = pdfcnvertor.encrypt_author_password_textbox.Text;

						if (pdfcnvertor.encrypt_print_doc_checkbox.Checked)
						{
							perms |= Aspose.Pdf.Permissions.PrintDocument;
						}

						if (pdfcnvertor.encrypt_copy_char_checkbox.Checked)
						{
							perms |= Aspose.Pdf.Permissions.ExtractContent;
						}

						if (pdfcnvertor.encrypt_modify_doc_checkbox.Checked)
						{
							perms |= Aspose.Pdf.Permissions.ModifyContent;
						}

						if (pdfcnvertor.encrypt_mofify_comment_checkbox.Checked)
						{
							perms |= Aspose.Pdf.Permissions.ModifyTextAnnotations;
						}
					}

					// Equal passwords, including both options unchecked and so both empty, stop
					// this file with a message before it is encrypted.
					if (openPassString == authorPassString)
					{
						MessageBox.Show("打开密码和权限密码相同，请设置为不同密码", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					// Arguments are the open password, the permission password, the allowed
					// actions and the algorithm; the result is then saved to the computed output
					// path.
					doc.Encrypt(openPassString, authorPassString, perms, Aspose.Pdf.CryptoAlgorithm.AESx128);
					doc.Save(outputFilePathName);

					lvi.SubItems[1].Text = "成功";
				}

			}
			catch (Exception ex)
			{
				lvi.SubItems[1].Text = "失败";
				Console.WriteLine("{0}", ex.Message);
				LogManager.WriteLog(LogFile.Error, ex.Message);
			}
		}

		private void AddEncryptFileListView(string fileName)
		{

			encrypt_files_list_view.BeginUpdate();
			ListViewItem lvi = new ListViewItem();
			lvi.Text = fileName;
			lvi.SubItems.Add("待处理");
			encrypt_files_list_view.Items.Add(lvi);
			encrypt_files_list_view.EndUpdate();

		}

		private void RemoveEncryptFileListView(ListViewItem lvi)
		{
			encrypt_files_list_view.Items.Remove(lvi);
		}

		private void CleanEncryptFileListView()
		{
			encrypt_files_list_view.Items.Clear();
		}














		/// <summary>
		/// Shows the registration dialog modally with this machine's code filled in.
		/// </summary>
		private void show_register_dlg_btn_Click(object sender, EventArgs e)
		{
			RegisterWin registerWin = new RegisterWin();
			registerWin.machine_code_text_box.Text = _machine_code;
			registerWin.ShowDialog(this);
		}

		private void show_buy_dlg_btn_Click(object sender, EventArgs e)
		{
			BuyWin buyWin = new BuyWin();
			buyWin.ShowDialog();
		}

		/// <summary>
		/// Each context-menu handler below acts on the first selected row of its own list: it
		/// either removes that row from the queue or passes its source path to explorer.exe.
		/// </summary>
		private void ItopdfRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = itopdf_file_list_view.SelectedItems[0];
			RemoveItopdfListView(lvi);
		}

		private void ItopdfOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = itopdf_file_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		private void OtopdfRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = otopdf_file_list_view.SelectedItems[0];
			RemoveOtopdfListView(lvi);
		}

		private void OtopdfOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = otopdf_file_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		private void PdftowordRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdftoword_files_list_view.SelectedItems[0];
			RemovePdftowordListView(lvi);
		}

		private void PdftowordOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdftoword_files_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		private void PdftoimgRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdftoimg_files_list_view.SelectedItems[0];
			RemovePdftoimgListView(lvi);
		}

		private void PdftoimgOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdftoimg_files_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		/// <summary>
		/// Acts on the Word-to-image list.
		/// </summary>
		private void WordtopdfRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = wordtoimg_files_list_view.SelectedItems[0];
			RemoveWordtoimgListView(lvi);
		}

		private void WordtoimgOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = wordtoimg_files_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		private void PdfmergeRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdfmerge_files_list_view.SelectedItems[0];
			RemovePdfmergeListView(lvi);
		}

		private void PdfmergeOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = pdfmerge_files_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		private void EncryptRemoveFileMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = encrypt_files_list_view.SelectedItems[0];
			RemoveEncryptFileListView(lvi);
		}

		private void EncryptOpenSourceMenu_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi = encrypt_files_list_view.SelectedItems[0];
			string pathName = lvi.SubItems[0].Text;
			System.Diagnostics.Process.Start("explorer.exe", pathName);
		}

		/// <summary>
		/// Moves the selected rows to the top: each one is removed and reinserted at index 0.
		/// Nothing moves when no row is selected or the first selected row is already at the top;
		/// focus returns to the list either way.
		/// </summary>
		private void itopdf_top_label_Click(object sender, System.EventArgs e)
		{
			if (itopdf_file_list_view.SelectedItems.Count > 0 && itopdf_file_list_view.SelectedItems[0].Index != 0)
			{

				itopdf_file_list_view.BeginUpdate();
				foreach (ListViewItem itm in itopdf_file_list_view.SelectedItems)
				{
					ListViewItem _itm = itm;
					int index = itm.Index;
					itopdf_file_list_view.Items.RemoveAt(index);
					itopdf_file_list_view.Items.Insert(0, _itm);


				}
				itopdf_file_list_view.EndUpdate();

			}
			itopdf_file_list_view.Focus();
		}

		/// <summary>
		/// Moves each selected row up one place by removing it and reinserting it at index - 1. The
		/// guard on the first selected row being at index 0 keeps that insert index from going
		/// below zero.
		/// </summary>
		private void itopdf_up_label_Click(object sender, System.EventArgs e)
		{
			if (itopdf_file_list_view.SelectedItems.Count > 0 && itopdf_file_list_view.SelectedItems[0].Index != 0)
			{

				itopdf_file_list_view.BeginUpdate();
				foreach (ListViewItem itm in itopdf_file_list_view.SelectedItems)
				{
					ListViewItem _itm = itm;
					int index = itm.Index;
					itopdf_file_list_view.Items.RemoveAt(index);
					itopdf_file_list_view.Items.Insert(index - 1, _itm);


				}
				itopdf_file_list_view.EndUpdate();

			}
			itopdf_file_list_view.Focus();
		}
	}



}
