/*
 * Event handlers and background workers for four conversion tabs of the form: images to PDF, other
 * formats to PDF, PDF to Word, and PDF to JPEG pages. Each tab keeps its queue in a ListView whose
 * item text is the source path, filled by add-file or add-folder buttons and emptied by a clean
 * button. Folder scanning runs only when all four license flags are true. The convert button reads
 * the list on the UI thread, works out output paths, and starts threads that build each output
 * with Aspose.Pdf. The other-format, Word and image workers write a status into the item's second
 * column, and when any license flag is false the output keeps only the first FreeVersionLimit
 * pages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Aspose.Pdf;
using Aspose.Pdf.Text;
using Aspose.Pdf.Devices;

namespace PDFConverter
{
    public partial class PDFConverter : System.Windows.Forms.Form
    {
        #region 3.1.1 图片合并文档

        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void itopdf_add_folder_btn_Click(object sender, System.EventArgs e)
        {
            // Scanning a whole folder needs all four license flags to be true; if any one is false
            // the user sees a notice and the list is left unchanged.
            if (_is_register_code_valid == false ||
                _is_machine_code_valid == false ||
                _is_product_type_valid == false ||
                _is_license_type_valid == false)
            {
                MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";
            List<string> filePathNames = new List<string>();

            if (fd.ShowDialog() == DialogResult.OK)
            {
                filePathNames.Clear();
                path = fd.SelectedPath;
                // Util.FindFiles fills filePathNames from the chosen folder, and only names that
                // Util.GetFileTypeByName maps to one of the five image types are queued, so every
                // other file found there is skipped.
                Util.FindFiles(path, filePathNames);
                foreach (string filePathName in filePathNames)
                {
                    FileType type = Util.GetFileTypeByName(filePathName);
                    if (type == FileType.JPG ||
                        type == FileType.GIF ||
                        type == FileType.BMP ||
                        type == FileType.PNG ||
                        type == FileType.TIF)
                    {
                        AddItopdfListView(filePathName);
                    }
                }
            }
        }
        
        /// <summary>
        /// 清空列表
        /// </summary>
        private void itopdf_clean_btn_Click(object sender, System.EventArgs e)
        {
            // Clears only the queue; the output folder text and the mode radios keep their values.
            CleanItopdfListView();
        }
        
        /// <summary>
        /// 转换文档
        /// </summary>
        private void itopdf_handle_btn_Click(object sender, System.EventArgs e)
        {
            // An empty queue stops here, before any thread is started, so the worker is never
            // asked to build a document with no images.
            if (itopdf_file_list_view.Items.Count == 0)
            {
                MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // One thread handles the whole list. The form itself is passed as the argument because
            // the worker is static and reaches every control and license flag through that
            // reference.
            Thread thread = new Thread(new ParameterizedThreadStart(ItopdfhandleThread));
            thread.Start(this);
        }
        /// <summary>
        /// ItopdfhandleThread
        /// </summary>
        /// <param name="obj"></param>
        private static void ItopdfhandleThread(object obj)
        {
            // The cast requires the argument to be the form, which is what itopdf_handle_btn_Click
            // passes.
            PDFConverter pcv = (PDFConverter)obj;

            ListViewItem lvi;
            string fileName = "";
            int image_fix_width = 0;
            int image_fix_height = 0;
            bool resizeFlag = false;
            // With the uniform-size box checked, both text boxes are parsed as integers;
            // non-numeric text makes Convert.ToInt32 throw here, before any of the try blocks
            // below are entered.
            if (pcv.unify_pic_size_checkbox.Checked)
            {
                resizeFlag = true;
                image_fix_width = Convert.ToInt32(pcv.width_pixsize_textbox.Text);
                image_fix_height = Convert.ToInt32(pcv.height_pixsize_textbox.Text);
            }
            // Three output modes follow: the merge radio gives one PDF for the whole list, the
            // one-by-one radio gives one PDF per image, and anything else groups images by the
            // name of their parent folder.
            if (pcv.itopdf_merge_one_radio.Checked)
            {
                // 合并至一个文档
                Document pdfDoc = new Document();
                // Every image is added as a paragraph of this one page object, and the document's
                // own layout decides where each image ends up.
                Page page = pdfDoc.Pages.Add();
                string outputPath, outputFileName;
                outputPath = pcv.itopdf_output_input.Text;
                // The merged file always gets the fixed name imgmerge.pdf inside the chosen output
                // folder, so every run with the same folder writes to the same path.
                outputPath += "\\imgmerge.pdf";
                // Called with the full file path, before anything is saved there.
                Util.RecursiveCreateDir(outputPath);

                try
                {
                    for(int i=0; i<pcv.itopdf_file_list_view.Items.Count; i++)
                    {
                        lvi = pcv.itopdf_file_list_view.Items[i];
                        fileName = lvi.Text;
                        Aspose.Pdf.Image image = new Aspose.Pdf.Image();
                        image.File = fileName;
                        // FixWidth and FixHeight are always set together, so with the box checked
                        // every image is drawn at the same width and height whatever its own
                        // proportions.
                        if (resizeFlag)
                        {
                            image.FixWidth = image_fix_width;
                            image.FixHeight = image_fix_height;
                        }
                        page.Paragraphs.Add(image);
                    }
                    // The whole document is saved first; in trial mode it is then read back from
                    // disk and cut down, so the full file exists briefly before being replaced.
                    pdfDoc.Save(outputPath);
                    pdfDoc = null;
                    // If any license flag is false, the saved file is reloaded and only its first
                    // FreeVersionLimit pages are copied into a new document, which is saved over
                    // the same path.
                    if (pcv._is_register_code_valid == false ||
                        pcv._is_machine_code_valid == false ||
                        pcv._is_product_type_valid == false ||
                        pcv._is_license_type_valid == false)
                    {
                        Aspose.Pdf.Document saveDoc = new Aspose.Pdf.Document(outputPath);
                        Aspose.Pdf.Document saveDocNew = new Aspose.Pdf.Document();
                        // Aspose page collections are 1-based, so the loop runs from 1 to Count;
                        // if FreeVersionLimit were 3 and the file had 5 pages, pages 1 to 3 would
                        // be copied and the loop would break at i = 4.
                        for (int i = 1; i <= saveDoc.Pages.Count; i++)
                        {
                            if (i > FreeVersionLimit)
                            {
                                break;
                            }
                            else
                            {
                                saveDocNew.Pages.Add(saveDoc.Pages[i]);
                            }
                        }
                        saveDoc = null;
                        saveDocNew.Save(outputPath);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Any failure is shown and logged, and the return skips the success box below;
                    // a file written by the first Save stays on disk if the trial step fails
                    // afterwards.
                    MessageBox.Show("文件转换失败," + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    LogManager.WriteLog(LogFile.Error, ex.Message);
                    return;
                }
                // 提示转换成功
                MessageBox.Show("文件转换成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
            }
            else if (pcv.itopdf_onebyone_radio.Checked)
            {
                // 一一独立转换
                string outputDir, outputPath, outputFileName;
                // In this mode the output folder text is used as the folder for every produced
                // PDF.
                outputDir = pcv.itopdf_output_input.Text;

                try
                {
                    for (int i = 0; i < pcv.itopdf_file_list_view.Items.Count; i++)
                    {
                        // A fresh document per image gives one PDF for each source file, each
                        // starting from its own empty page.
                        Document pdfDoc = new Document();
                        Page page = pdfDoc.Pages.Add();
                        Aspose.Pdf.Image image = new Aspose.Pdf.Image();
                        lvi = pcv.itopdf_file_list_view.Items[i];
                        fileName = lvi.Text;
                        outputFileName = Path.GetFileNameWithoutExtension(fileName);
                        // The name is the image's base name plus .pdf; for example C:\pics\a.jpg
                        // with output D:\out gives D:\out\a.pdf, and a.jpg and a.png in the same
                        // list both map to D:\out\a.pdf, with the later item written last.
                        outputPath = outputDir + "\\" + outputFileName + ".pdf";
                        Util.RecursiveCreateDir(outputPath);

                        image.File = fileName;
                        if (resizeFlag)
                        {
                            image.FixWidth = image_fix_width;
                            image.FixHeight = image_fix_height;
                        }
                        page.Paragraphs.Add(image);
                        pdfDoc.Save(outputPath);
                    }
                }
                catch (Exception ex)
                {
                    // Here the error is shown but not logged, and the loop stops at the first
                    // failing image, leaving PDFs already written for earlier items in place.
                    MessageBox.Show("文件转换失败," + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // 提示转换成功
                MessageBox.Show("文件转换成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
            }
            else
            {
                // 一组一组转换
                Document pdfDoc = new Document();
                Page page = pdfDoc.Pages.Add();
                string outputPath, outputFileName, fileDir;
                outputPath = pcv.itopdf_output_input.Text;
                int i;
                // Collects the distinct parent folder names, in the order they first appear in the
                // list, each group later becoming one PDF.
                List<string> dirs = new List<string>();

                try
                {
                    // 找出所有目录
                    for (i = 0; i < pcv.itopdf_file_list_view.Items.Count; i++)
                    {
                        lvi = pcv.itopdf_file_list_view.Items[i];
                        fileName = lvi.Text;
                        // Only the last segment of the directory is kept; C:\a\photos\1.jpg yields
                        // photos, so files from C:\a\photos and D:\b\photos fall into the same
                        // group.
                        outputFileName = Path.GetFileName(Path.GetDirectoryName(fileName));
                        if (!dirs.Contains(outputFileName))
                        {
                            dirs.Add(outputFileName);
                        }
                    }
                    for (i = 0; i < dirs.Count; i++)
                    {
                        fileDir = dirs[i];
                        // The document created before the try block is replaced here, so each
                        // group starts from a new document with one empty page.
                        pdfDoc = new Document();
                        page = pdfDoc.Pages.Add();
                        // The full list is scanned again for every group, so the work grows as
                        // groups times items, and images keep their list order within a group.
                        for (int j = 0; j < pcv.itopdf_file_list_view.Items.Count; j++)
                        {
                            lvi = pcv.itopdf_file_list_view.Items[j];
                            fileName = lvi.Text;
                            if (fileDir != Path.GetFileName(Path.GetDirectoryName(fileName)))
                            {
                                continue;
                            }
                            Aspose.Pdf.Image image = new Aspose.Pdf.Image();

                            image.File = fileName;
                            if (resizeFlag)
                            {
                                image.FixWidth = image_fix_width;
                                image.FixHeight = image_fix_height;
                            }
                            page.Paragraphs.Add(image);
                        }
                        // Each group is saved as the output folder plus the folder name plus .pdf,
                        // for example D:\out\photos.pdf.
                        outputFileName = outputPath + "\\" + fileDir + ".pdf";
                        Util.RecursiveCreateDir(outputFileName);
                        pdfDoc.Save(outputFileName);
                    }
                }
                catch (Exception ex)
                {
                    // As in the one-by-one mode, the error is shown without logging and groups
                    // after the failing one are not processed.
                    MessageBox.Show("文件转换失败," + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // 提示转换成功
                MessageBox.Show("文件转换成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
            }

        }

        /// <summary>
        /// 往列表添加
        /// </summary>
        /// <param name="fileName">文件名</param>
        private void AddItopdfListView(string fileName)
        {
            // BeginUpdate and EndUpdate bracket the insert; only the path text is set, since this
            // tab's worker reports through message boxes rather than a status column.
            itopdf_file_list_view.BeginUpdate();
            ListViewItem lvi = new ListViewItem();
            lvi.Text = fileName;
            itopdf_file_list_view.Items.Add(lvi);
            itopdf_file_list_view.EndUpdate();
        }
        /// <summary>
        /// 移出列表
        /// </summary>
        /// <param name="lvi">列表项</param>
        private void RemoveItopdfListView(ListViewItem lvi)
        {
            // Removes the given item by reference from the image queue.
            itopdf_file_list_view.Items.Remove(lvi);
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void CleanItopdfListView()
        {
            itopdf_file_list_view.Items.Clear();
        }
        /// <summary>
        /// 选择自定义输出路径
        /// </summary>
        private void itopdf_custom_folder_btn_Click(object sender, EventArgs e)
        {
            // Only a confirmed dialog changes the output box; cancelling leaves the previous text
            // in place.
            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                path = fd.SelectedPath;
                this.itopdf_output_input.Text = path;
            }

        }
        /// <summary>
        /// 打开输出文件目录
        /// </summary>
        private void itopdf_open_folder_btn_Click(object sender, EventArgs e)
        {
            string path;
            path = itopdf_output_input.Text;
            // The output box text is handed to explorer.exe as its argument exactly as typed, with
            // no check that the folder exists.
            Process.Start("explorer.exe", path);
        }
        #endregion

        #region 3.1.2 其他格式转为PDF

        /// <summary>
        /// 选择文件
        /// </summary>
        private void otopdf_add_file_btn_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Each format is its own filter entry and FilterIndex 1 selects the first, so the
            // dialog opens showing only .cgm files until the user picks another entry.
            openFileDialog.Filter = @"CGM文件(*.cgm)|*.cgm|EPUM文件(*.epum)|*.epum|HTML文件(*.html)|*.html|HTM文件(*.htm)|*.htm|PCL文件(*.pcl)|*.pcl|SVG文件(*.svg)|*.svg|TEX文件(*.tex)|*.tex|TXT文件(*.txt)|*.txt|XPS文件(*.xps)|*.xps";
            // On XP the filter becomes a single entry showing all files, with the extension list
            // only in its label, so any file can be queued and its type is decided later from its
            // name.
            if (Util.GetOsVersion() == OsVersionType.OS_XP)
            {
                openFileDialog.Filter = @"其他文件(*.cgm,*.epum,*.html,*.htm,*.pcl,*.svg,*.tex,*.txt,*.xps)|*.*";
            }
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string[] filePaths = openFileDialog.FileNames;
                foreach (string filePath in filePaths)
                {
                    // Picked files are queued as they are; the worker decides by file type what to
                    // do with each.
                    AddOtopdfListView(filePath);
                }
            }
        }
        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void otopdf_add_folder_btn_Click(object sender, EventArgs e)
        {
            if (_is_register_code_valid == false ||
                _is_machine_code_valid == false ||
                _is_product_type_valid == false ||
                _is_license_type_valid == false)
            {
                MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";
            List<string> filePathNames = new List<string>();

            if (fd.ShowDialog() == DialogResult.OK)
            {
                filePathNames.Clear();
                path = fd.SelectedPath;
                Util.FindFiles(path, filePathNames);
                foreach (string filePathName in filePathNames)
                {
                    FileType type = Util.GetFileTypeByName(filePathName);
                    // Folder scanning queues only the nine types that the worker has a conversion
                    // branch for.
                    if (type == FileType.CGM ||
                        type == FileType.EPUM ||
                        type == FileType.HTML ||
                        type == FileType.MHT ||
                        type == FileType.PCL ||
                        type == FileType.SVG ||
                        type == FileType.TEX ||
                        type == FileType.TXT ||
                        type == FileType.XPS)
                    {
                        
                        AddOtopdfListView(filePathName);
                    }
                }
            }
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void otopdf_clean_btn_Click(object sender, EventArgs e)
        {
            CleanOtopdfListView();
        }
        /// <summary>
        /// 转换文档
        /// </summary>
        private void otopdf_handle_btn_Click(object sender, EventArgs e)
        {

            string filePathName="";
            string outputFilePath="";
            string fileName="";
            string outputFileName="";
        
            // With nothing queued the user is told to pick files and no thread is started.
            if(otopdf_file_list_view.Items.Count == 0)
            {
                MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
                return;
            }

            // Each item gets its own thread, all started in this loop, so every queued file
            // converts at the same time as the others.
            for (int i = 0; i < otopdf_file_list_view.Items.Count; i++)
            {
                ListViewItem lvi = otopdf_file_list_view.Items[i];

                // SubItems[0] of a ListViewItem is its own Text, which is the source path stored
                // by AddOtopdfListView.
                filePathName = lvi.SubItems[0].Text;
                outputFilePath = OtopdfGetOutputPath(filePathName);
                fileName = Path.GetFileNameWithoutExtension(filePathName);
                // The output keeps the source's base name with .pdf added; for example
                // C:\docs\a.html with output beside the source gives C:\docs\a.pdf.
                outputFileName = outputFilePath + "\\" + fileName + ".pdf";

                // ThreadData bundles the source path, the output path, the list item and the form
                // for the static worker.
                PDFConverter.ThreadData data = new ThreadData(filePathName, outputFileName, lvi, this);
                Thread thread = new Thread(new ParameterizedThreadStart(OtopdfhandleThread));
                thread.Start(data);
            }
        }
        /// <summary>
        /// OtopdfhandleThread
        /// </summary>
        /// <param name="obj"></param>
        private static void OtopdfhandleThread(object obj)
        {
            // Unpacks the ThreadData built by otopdf_handle_btn_Click; the form reference is
            // needed for the license flags.
            PDFConverter.ThreadData data = (PDFConverter.ThreadData)obj;
            string filePathName = data._filePathName;
            string outputFileName = data._outputFilePathName;
            ListViewItem lvi = data._lvi;
            PDFConverter pcv = data._pdfConvertor;

            FileType type = Util.GetFileTypeByName(filePathName);
            // SubItems[1] is the status column created by AddOtopdfListView; it moves from the
            // pending text to the in-progress text.
            lvi.SubItems[1].Text = "处理中...";

            try
            {
                // The output directory is prepared before any branch runs, so the save calls below
                // find it in place.
                Util.RecursiveCreateDir(outputFileName);
                // Each recognized type has its own branch, and most load the source through the
                // matching Aspose.Pdf LoadOptions class and save the result unchanged as PDF
                // before setting the success text.
                if (type == FileType.CGM)
                {
                    CgmLoadOptions cgmOptions = new CgmLoadOptions();
                    Document docCgm = new Document(filePathName, cgmOptions);
                    docCgm.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.EPUM)
                {
                    EpubLoadOptions epubOptions = new EpubLoadOptions();
                    Document docEpum = new Document(filePathName, epubOptions);
                    docEpum.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.HTML)
                {
                    HtmlLoadOptions htmlOptions = new HtmlLoadOptions();
                    Document docHtml = new Document(filePathName, htmlOptions);
                    docHtml.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.MHT)
                {
                    // MHT files go through MhtLoadOptions; the variable reuses the name docHtml
                    // but is local to this branch.
                    MhtLoadOptions mhtOptions = new MhtLoadOptions();
                    Document docHtml = new Document(filePathName, mhtOptions);
                    docHtml.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.PCL)
                {
                    LoadOptions pclOptions = new PclLoadOptions();
                    Document docPcl = new Document(filePathName, pclOptions);
                    docPcl.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.SVG)
                {
                    LoadOptions svgOptions = new SvgLoadOptions();
                    Document docSvg = new Document(filePathName, svgOptions);
                    docSvg.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.TEX)
                {
                    LatexLoadOptions latexOptions = new LatexLoadOptions();
                    Document docLatex = new Document(filePathName, latexOptions);
                    docLatex.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.TXT)
                {
                    // Plain text has no load options here: the whole file is read into one string
                    // and placed as a single TextFragment on a new page. StreamReader uses UTF-8
                    // unless a byte order mark says otherwise.
                    TextReader tr = new StreamReader(filePathName);
                    Document docTxt = new Document();
                    Aspose.Pdf.Page page = docTxt.Pages.Add();
                    Aspose.Pdf.Text.TextFragment txt = new Aspose.Pdf.Text.TextFragment(tr.ReadToEnd());
                    page.Paragraphs.Add(txt);
                    docTxt.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                else if (type == FileType.XPS)
                {
                    LoadOptions xpsOptions = new XpsLoadOptions();
                    Document docXps = new Document(filePathName, xpsOptions);
                    docXps.Save(outputFileName);
                    lvi.SubItems[1].Text = "成功";
                }
                // The trial trim runs after the success text is set, so a failure while trimming
                // changes the status to failed. If no branch matched, no file was written, so in
                // trial mode this load throws and the item ends as failed, while outside trial
                // mode its status stays at the in-progress text.
                if (pcv._is_register_code_valid == false ||
                    pcv._is_machine_code_valid == false ||
                    pcv._is_product_type_valid == false ||
                    pcv._is_license_type_valid == false)
                {
                    Aspose.Pdf.Document saveDoc = new Aspose.Pdf.Document(outputFileName);
                    Aspose.Pdf.Document saveDocNew = new Aspose.Pdf.Document();
                    // The same 1-based copy as the image tab: only pages 1 to FreeVersionLimit
                    // reach the new document, which is then saved over the full output.
                    for (int i = 1; i <= saveDoc.Pages.Count; i++)
                    {
                        if (i > FreeVersionLimit)
                        {
                            break;
                        }
                        else
                        {
                            saveDocNew.Pages.Add(saveDoc.Pages[i]);
                        }
                    }
                    saveDoc = null;
                    saveDocNew.Save(outputFileName);
                }
            }
            catch (Exception ex)
            {
                // A failure marks only this item, prints the message to the console and logs it;
                // threads for other items carry on independently.
                lvi.SubItems[1].Text = "失败";
                Console.WriteLine("{0}", ex.Message);
                LogManager.WriteLog(LogFile.Error, ex.Message);
            }
        }

        /// <summary>
        /// 往列表添加
        /// </summary>
        /// <param name="fileName">文件名</param>
        private void AddOtopdfListView(string fileName)
        {
            otopdf_file_list_view.BeginUpdate();
            ListViewItem lvi = new ListViewItem();
            lvi.Text = fileName;
            // The status column starts at the pending text; workers index SubItems[1], so every
            // item in this list must be added through here.
            lvi.SubItems.Add("待处理");
            otopdf_file_list_view.Items.Add(lvi);
            otopdf_file_list_view.EndUpdate();
        }
        /// <summary>
        /// 移出列表
        /// </summary>
        /// <param name="lvi">列表项</param>
        private void RemoveOtopdfListView(ListViewItem lvi)
        {
            otopdf_file_list_view.Items.Remove(lvi);
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void CleanOtopdfListView()
        {
            otopdf_file_list_view.Items.Clear();
        }
        /// <summary>
        /// 选择自定义输出路径
        /// </summary>
        private void otopdf_custom_folder_btn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                path = fd.SelectedPath;
                // The chosen folder is stored in otopdf_ouput_input, which OtopdfGetOutputPath and
                // the open-folder button read.
                this.otopdf_ouput_input.Text = path;
            }
            
        }
        /// <summary>
        /// 打开输出文件目录
        /// </summary>
        private void otopdf_open_folder_btn_Click(object sender, EventArgs e)
        {
            string path;
            path = otopdf_ouput_input.Text;
            // The folder text is passed to explorer.exe as typed.
            Process.Start("explorer.exe", path);
        }
        /// <summary>
        /// 计算输出路径
        /// </summary>
        /// <param name="filePathName">文件路径名</param>
        /// <returns></returns>
        private string OtopdfGetOutputPath(string filePathName)
        {
            // Three outcomes: beside the source when the other-folder radio is off, directly in
            // the chosen folder, or in the chosen folder plus the source's directory with its root
            // removed.
            string path = "";
            if (otopdf_other_folder_radio.Checked)
            {
                if (otopdf_retain_struct_checkbox.Checked)
                {
                    String oldPath = Path.GetDirectoryName(filePathName);
                    String driverName = Path.GetPathRoot(filePathName);
                    // Removing the root keeps the relative structure; C:\docs\sub\a.txt gives root
                    // C:\ and newPath docs\sub, so with output D:\out the path becomes
                    // D:\out\docs\sub. A file at C:\a.txt gives an empty newPath and the path
                    // D:\out\.
                    String newPath = oldPath.Substring(driverName.Length);

                    string dir = otopdf_ouput_input.Text;
                    path = dir + "\\" + newPath;
                }
                else
                {
                    path = otopdf_ouput_input.Text;
                }
            }
            else
            {
                // The default mode writes each PDF into the same folder as its source.
                path = Path.GetDirectoryName(filePathName);
            }
            return path;
        }

        #endregion

        #region 3.1.3 PDF转Word文档

        /// <summary>
        /// 选择文件
        /// </summary>
        private void pdftoword_add_file_btn_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // A single PDF filter entry; multiple files can be picked at once.
            openFileDialog.Filter = "PDF文件(*.pdf)|*.pdf";
            if (Util.GetOsVersion() == OsVersionType.OS_XP)
            {
                // On XP the entry is relabelled to show all files, so non-PDF files can be queued
                // and are then ignored by the worker's type check.
                openFileDialog.Filter = "PDF文件(*.pdf)|*.*";
            }
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string[] filePaths = openFileDialog.FileNames;
                foreach (string filePath in filePaths)
                {
                    AddPdftowordListView(filePath);
                }
            }
 
        }
        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void pdftoword_add_folder_btn_Click(object sender, EventArgs e)
        {
            if (_is_register_code_valid == false ||
                _is_machine_code_valid == false ||
                _is_product_type_valid == false ||
                _is_license_type_valid == false)
            {
                MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";
            List<string> filePathNames = new List<string>();

            if (fd.ShowDialog() == DialogResult.OK)
            {
                filePathNames.Clear();
                path = fd.SelectedPath;
                Util.FindFiles(path, filePathNames);
                foreach (string filePathName in filePathNames)
                {
                    FileType type = Util.GetFileTypeByName(filePathName);
                    // Folder scanning queues only files that Util.GetFileTypeByName reports as
                    // PDF.
                    if (type == FileType.PDF)
                    {

                        AddPdftowordListView(filePathName);
                    }
                }
            }
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void pdftoword_clean_btn_Click(object sender, EventArgs e)
        {
            CleanPdftowordListView();
        }
        /// <summary>
        /// 转换文档
        /// </summary>
        private void pdftoword_handle_btn_Click(object sender, EventArgs e)
        {
            string filePathName = "";
            string outputFilePath = "";
            string fileName = "";
            string outputFileName = "";
            // An empty queue stops here before any thread is started.
            if (pdftoword_files_list_view.Items.Count == 0)
            {
                MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
                return;
            }

            // One thread per queued PDF, each given its own ThreadData, so all files convert at
            // the same time.
            for (int i = 0; i < pdftoword_files_list_view.Items.Count; i++)
            {
                ListViewItem lvi = pdftoword_files_list_view.Items[i];

                filePathName = lvi.SubItems[0].Text;
                outputFilePath = PdftowordGetOutputPath(filePathName);
                fileName = Path.GetFileNameWithoutExtension(filePathName);
                // The Word file takes the source's base name with .doc added, in the folder
                // returned by PdftowordGetOutputPath.
                outputFileName = outputFilePath + "\\" + fileName + ".doc";

                PDFConverter.ThreadData data = new ThreadData(filePathName, outputFileName, lvi, this);
                Thread thread = new Thread(new ParameterizedThreadStart(PdftowordHandleThread));
                thread.Start(data);
            }
        }
        /// <summary>
        /// 选择自定义输出路径
        /// </summary>
        private void pdftoword_custom_folder_btn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                path = fd.SelectedPath;
                // Only a confirmed dialog changes the output box text.
                this.pdftoword_output_folder_input.Text = path;
            }
        }
        /// <summary>
        /// 打开输出文件目录
        /// </summary>
        private void pdftoword_open_folder_btn_Click(object sender, EventArgs e)
        {
            string path;
            path = pdftoword_output_folder_input.Text;
            // The output folder text is passed to explorer.exe as typed.
            Process.Start("explorer.exe", path);
        }
        /// <summary>
        /// PdftowordHandleThread
        /// </summary>
        /// <param name="obj"></param>
        private static void PdftowordHandleThread(object obj)
        {
            // Unpacks the ThreadData built by pdftoword_handle_btn_Click.
            PDFConverter.ThreadData data = (PDFConverter.ThreadData)obj;
            string filePathName = data._filePathName;
            string outputFileName = data._outputFilePathName;
            ListViewItem lvi = data._lvi;
            PDFConverter pcv = data._pdfConvertor;

            // The status moves from pending to in progress before the type check, so a file that
            // is not typed as PDF keeps the in-progress text and nothing is written for it.
            FileType type = Util.GetFileTypeByName(filePathName);
            lvi.SubItems[1].Text = "处理中...";

            try
            {
                // The output directory is prepared before either branch loads the source.
                Util.RecursiveCreateDir(outputFileName);
                if (type == FileType.PDF)
                {
                    // In trial mode the first FreeVersionLimit pages are copied to a new document,
                    // saved as a temporary PDF, reopened and saved as Word, and the temporary file
                    // is then deleted.
                    if (pcv._is_register_code_valid == false ||
                        pcv._is_machine_code_valid == false ||
                        pcv._is_product_type_valid == false ||
                        pcv._is_license_type_valid == false)
                    {
                        Aspose.Pdf.Document saveDoc = new Aspose.Pdf.Document(filePathName);
                        Aspose.Pdf.Document saveDocNew = new Aspose.Pdf.Document();
                        for (int i = 1; i <= saveDoc.Pages.Count; i++)
                        {
                            if (i > FreeVersionLimit)
                            {
                                break;
                            }
                            else
                            {
                                saveDocNew.Pages.Add(saveDoc.Pages[i]);
                            }
                        }
                        saveDoc = null;
                        string fileNameNopath = Path.GetFileNameWithoutExtension(filePathName);
                        string outputFileNameTemp = fileNameNopath + ".pdf";
                        // The temporary name has no directory, so it is resolved against the
                        // process's current working directory, for example report.pdf for a source
                        // named report.pdf.
                        saveDocNew.Save(outputFileNameTemp);
                        Aspose.Pdf.Document freeDoc = new Aspose.Pdf.Document(outputFileNameTemp);
                        
                        Aspose.Pdf.DocSaveOptions saveOptions = new Aspose.Pdf.DocSaveOptions();
                        saveOptions.Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
                        // This save is given SaveFormat.Doc directly; the saveOptions object built
                        // just above is not passed to it.
                        freeDoc.Save(outputFileName, Aspose.Pdf.SaveFormat.Doc);
                        // The temporary file is removed only after the Word save succeeds; an
                        // exception before this point leaves it on disk.
                        if (File.Exists(outputFileNameTemp))
                        {
                            File.Delete(outputFileNameTemp);
                        }
                    }
                    else
                    {
                        // With all license flags true, the whole source is converted in one step
                        // using DocSaveOptions with Format set to DocX.
                        Aspose.Pdf.Document saveDoc = new Aspose.Pdf.Document(filePathName);
                        Aspose.Pdf.DocSaveOptions saveOptions = new Aspose.Pdf.DocSaveOptions();
                        saveOptions.Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
                        saveDoc.Save(outputFileName, saveOptions);
                        
                    }
                    // Success is set only inside the PDF branch, after either path has saved.
                    lvi.SubItems[1].Text = "成功";
                }
                
            }
            catch (Exception ex)
            {
                // A failure marks this item, prints the message and logs it; other threads
                // continue.
                lvi.SubItems[1].Text = "失败";
                Console.WriteLine("{0}", ex.Message);
                LogManager.WriteLog(LogFile.Error, ex.Message);
            }
        }

        /// <summary>
        /// 往列表添加
        /// </summary>
        /// <param name="fileName">文件名</param>
        private void AddPdftowordListView(string fileName)
        {
            pdftoword_files_list_view.BeginUpdate();
            ListViewItem lvi = new ListViewItem();
            lvi.Text = fileName;
            lvi.SubItems.Add("待处理");
            pdftoword_files_list_view.Items.Add(lvi);
            pdftoword_files_list_view.EndUpdate();
        }
        /// <summary>
        /// 移出列表
        /// </summary>
        /// <param name="lvi">列表项</param>
        private void RemovePdftowordListView(ListViewItem lvi)
        {
            pdftoword_files_list_view.Items.Remove(lvi);
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void CleanPdftowordListView()
        {
            pdftoword_files_list_view.Items.Clear();
        }
        
        /// <summary>
        /// 计算输出路径
        /// </summary>
        /// <param name="filePathName">文件路径名</param>
        /// <returns></returns>
        private string PdftowordGetOutputPath(string filePathName)
        {
            // Same three-way rule as OtopdfGetOutputPath, but reads this tab's radio, checkbox and
            // output box.
            string path = "";
            if (pdftoword_other_folder_radio.Checked)
            {
                if (pdftoword_retain_struct_checkbox.Checked)
                {
                    String oldPath = Path.GetDirectoryName(filePathName);
                    String driverName = Path.GetPathRoot(filePathName);
                    // C:\in\sub\a.pdf has root C:\ and directory C:\in\sub, so newPath is in\sub
                    // and the result becomes the output folder plus \in\sub.
                    String newPath = oldPath.Substring(driverName.Length);

                    string dir = pdftoword_output_folder_input.Text;
                    path = dir + "\\" + newPath;
                }
                else
                {
                    path = pdftoword_output_folder_input.Text;
                }
            }
            else
            {
                // The default places the Word file beside its source PDF.
                path = Path.GetDirectoryName(filePathName);
            }
            return path;
        }

        #endregion

        #region 3.1.4 PDF转图片
        /// <summary>
        /// 选择文件
        /// </summary>
        private void pdftoimg_add_file_btn_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Multiselect and FilterIndex are set before the XP check, which only relabels the
            // filter to show all files.
            openFileDialog.Filter = "PDF文件(*.pdf)|*.pdf";
            openFileDialog.FilterIndex = 1;
            openFileDialog.Multiselect = true;
            if (Util.GetOsVersion() == OsVersionType.OS_XP)
            {
                openFileDialog.Filter = "PDF文件(*.pdf)|*.*";
            }
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string[] filePaths = openFileDialog.FileNames;
                foreach (string filePath in filePaths)
                {
                    AddPdftoimgListView(filePath);
                }
            }
        }
        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void pdftoimg_add_folder_btn_Click(object sender, EventArgs e)
        {
            if (_is_register_code_valid == false ||
                _is_machine_code_valid == false ||
                _is_product_type_valid == false ||
                _is_license_type_valid == false)
            {
                MessageBox.Show("正式版才支持该功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";
            List<string> filePathNames = new List<string>();

            if (fd.ShowDialog() == DialogResult.OK)
            {
                filePathNames.Clear();
                path = fd.SelectedPath;
                Util.FindFiles(path, filePathNames);
                foreach (string filePathName in filePathNames)
                {
                    FileType type = Util.GetFileTypeByName(filePathName);
                    // Only files typed as PDF are queued from the scanned folder.
                    if (type == FileType.PDF)
                    {

                        AddPdftoimgListView(filePathName);
                    }
                }
            }
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void pdftoimg_clean_btn_Click(object sender, EventArgs e)
        {
            CleanPdftoimgListView();
        }
        /// <summary>
        /// 转换文档
        /// </summary>
        private void pdftoimg_handle_btn_Click(object sender, EventArgs e)
        {
            string filePathName = "";
            string outputFilePath = "";
            string fileName = "";
            string outputFileName = "";
            // An empty queue stops here before any folder is created or thread started.
            if (pdftoimg_files_list_view.Items.Count == 0)
            {
                MessageBox.Show("请选择要转换的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
                return;
            }

            for (int i = 0; i < pdftoimg_files_list_view.Items.Count; i++)
            {
                ListViewItem lvi = pdftoimg_files_list_view.Items[i];

                filePathName = lvi.SubItems[0].Text;
                outputFilePath = PdftoimgGetOutputPath(filePathName);
                fileName = Path.GetFileNameWithoutExtension(filePathName);
                // With the checkbox on, each PDF gets a subfolder named after its base name, so
                // C:\in\r.pdf with output D:\out gives D:\out\r; with it off every PDF writes into
                // the same folder, and files named 1.jpg, 2.jpg and so on from different PDFs
                // share names.
                if (pdftoimg_filename_folder_checkbox.Checked)
                {
                    outputFileName = outputFilePath + "\\" + fileName;
                }
                else
                {
                    outputFileName = outputFilePath;
                }
                // The folder is created here on the UI thread before the worker starts, because
                // the worker writes straight into it and does not create it.
                if (!Directory.Exists(outputFileName))
                {
                    Directory.CreateDirectory(outputFileName);
                }

                // ThreadData carries a directory in its output field for this tab.
                PDFConverter.ThreadData data = new ThreadData(filePathName, outputFileName, lvi, this);
                Thread thread = new Thread(new ParameterizedThreadStart(PdftoimgHandleThread));
                thread.Start(data);
            }
        }
        /// <summary>
        /// 选择自定义输出路径
        /// </summary>
        private void pdftoimg_custom_folder_btn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fd = new FolderBrowserDialog();
            string path = "";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                path = fd.SelectedPath;
                // Only a confirmed dialog changes the output box text.
                this.pdftoimg_output_input.Text = path;
            }
        }
        /// <summary>
        /// 打开输出文件目录
        /// </summary>
        private void pdftoimg_open_folder_btn_Click(object sender, EventArgs e)
        {
            string path;
            path = pdftoimg_output_input.Text;
            // The output folder text is passed to explorer.exe as typed.
            Process.Start("explorer.exe", path);
        }

        /// <summary>
        /// PdftoimgHandleThread
        /// </summary>
        /// <param name="obj"></param>
        private static void PdftoimgHandleThread(object obj)
        {
            PDFConverter.ThreadData data = (PDFConverter.ThreadData)obj;
            string filePathName = data._filePathName;
            // For this tab _outputFilePathName holds the target folder, not a file name.
            string outputDir = data._outputFilePathName;
            ListViewItem lvi = data._lvi;
            PDFConverter pcv = data._pdfConvertor;

            // As in the Word worker, a file not typed as PDF keeps the in-progress status and
            // produces no images.
            FileType type = Util.GetFileTypeByName(filePathName);
            lvi.SubItems[1].Text = "处理中...";

            try
            {
                if (type == FileType.PDF)
                {
                    Aspose.Pdf.Document saveDoc = new Aspose.Pdf.Document(filePathName);
                    // One JpegDevice with default settings renders every page of this document.
                    Aspose.Pdf.Devices.JpegDevice jpgDevice = new JpegDevice();
                    // Trial mode renders only pages 1 to FreeVersionLimit; the licensed branch
                    // renders every page.
                    if (pcv._is_register_code_valid == false ||
                        pcv._is_machine_code_valid == false ||
                        pcv._is_product_type_valid == false ||
                        pcv._is_license_type_valid == false)
                    {
                        for (int i = 1; i <= saveDoc.Pages.Count; i++)
                        {
                            if(i > FreeVersionLimit)
                            {
                                break;
                            }
                            else
                            {
                                // Pages are written as their 1-based number plus .jpg; a 3-page
                                // PDF gives 1.jpg, 2.jpg and 3.jpg in the output folder.
                                string fileName = Path.Combine(outputDir, string.Format("{0}.jpg", i));
                                FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate);
                                jpgDevice.Process(saveDoc.Pages[i], fs);
                                // Each stream is closed right after its page is rendered, before
                                // the next page's file is opened.
                                fs.Close();
                            }
                        }
                    }
                    else
                    {
                        for (int i = 1; i <= saveDoc.Pages.Count; i++)
                        {
                            string fileName = Path.Combine(outputDir, string.Format("{0}.jpg", i));
                            FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate);
                            jpgDevice.Process(saveDoc.Pages[i], fs);
                            fs.Close();
                        }
                    }
                    // Success is set only after every page in range has been written.
                    lvi.SubItems[1].Text = "成功";
                }

            }
            catch (Exception ex)
            {
                // A failure marks this item, prints the message and logs it; images already
                // written for earlier pages stay in the folder.
                lvi.SubItems[1].Text = "失败";
                Console.WriteLine("{0}", ex.Message);
                LogManager.WriteLog(LogFile.Error, ex.Message);
            }
        }

        /// <summary>
        /// 往列表添加
        /// </summary>
        /// <param name="fileName">文件名</param>
        private void AddPdftoimgListView(string fileName)
        {
            pdftoimg_files_list_view.BeginUpdate();
            ListViewItem lvi = new ListViewItem();
            lvi.Text = fileName;
            // The status column starts at the pending text, which PdftoimgHandleThread overwrites
            // through SubItems[1].
            lvi.SubItems.Add("待处理");
            pdftoimg_files_list_view.Items.Add(lvi);
            pdftoimg_files_list_view.EndUpdate();
        }
        /// <summary>
        /// 移出列表
        /// </summary>
        /// <param name="lvi">列表项</param>
        private void RemovePdftoimgListView(ListViewItem lvi)
        {
            pdftoimg_files_list_view.Items.Remove(lvi);
        }
        /// <summary>
        /// 清空列表
        /// </summary>
        private void CleanPdftoimgListView()
        {
            pdftoimg_files_list_view.Items.Clear();
        }
        #endregion
    }
}
