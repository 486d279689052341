/*
 * Builds a task that converts a PDF to another format. The constructor stores the decrypted copy's
 * path and starts LoadAttributes. On a worker thread, that method opens the copy with
 * PdfiumViewer, counts its pages and fills the page-selection model: all pages for VIP users, at
 * most Constants.ConvertLimitNum pages otherwise. It then marks the task loaded and prepared, or
 * failed with the exception message. GetSavePath and GetSaveExtension read PDFToTaskViewModel
 * settings to choose the output folder and file type. CreatePDFConvertArg packs these together
 * with page, rotation, password and task data into the argument used for conversion.
 */
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.Models
{
    /// <summary>
    /// 负责加载 PDF 文件信息，并分发给转化模块。
    /// </summary>
    public class PDFConvertTaskModel : ConvertTaskModel
    {

        public PDFConvertTaskModel(string sourcePath, string decryptFilePath) : base(sourcePath)
        {
            // The endpoint is stored here and later copied into ConvertURL by CreatePDFConvertArg.
            APIUrl =  "http://pdf2doc.market.alicloudapi.com/v1/convert";
            DecryptFilePath = decryptFilePath;
            // LoadAttributes returns at once; the page count and selection are filled in later on
            // a worker thread.
            LoadAttributes();
        }

        internal override void LoadFile()
        {
            base.LoadFile();
        }

        /// <summary>
        /// Values are read at call time, so a call made before LoadAttributes finishes carries
        /// whatever page count and selection are present then.
        /// </summary>
        internal override PDFConvertArg CreatePDFConvertArg(string fileNameWithoutExtension, string filePath, string argType, string savePath,string saveExtension)
        {
            var arg = new PDFConvertArg();

            arg.FileNameWithoutExtension = fileNameWithoutExtension;
            arg.FileFullPath = filePath;
            arg.SelectPageModel = this.SelectPageModel;
            arg.PdfPageRotateList = PdfPageRotateList;
            arg.RotateAngle = RotateAngle;
            arg.TotalPage = TotalPage;
            arg.ConvertURL = APIUrl;
            arg.TaskID = TaskId;
            arg.Arg_Type = argType;
            arg.SavePath = savePath;
            arg.userPassword = Password;
            // Every leading dot is removed, so ".docx" and "docx" both become "docx".
            arg.OutPutExtension = saveExtension.TrimStart('.');
            arg.ConvertType = ConvertType;

            return arg;
        }

        internal override void LoadAttributes()
        {
            Task.Run(() =>
            {
                try
                {

                    // The page count comes from DecryptFilePath, not SourcePath; the using block
                    // disposes the native document once the page data is read.
                    using (var document = PdfiumViewer.PdfDocument.Load(DecryptFilePath))

                    {
                        // These defaults select the whole range by page with an empty index list;
                        // the branches below fill or narrow it.
                        TotalPage = document.PageCount;
                        SelectPageModel.NumberOfPages = TotalPage;
                        SelectPageModel.SelectRange = $"1-{TotalPage}";
                        SelectPageModel.PageSelect = PageSelectEnum.SelectByPage;
                        SelectPageModel.PdfPageSelectIndex = new List<int>();


                        //根据VIP设置页码范围:
                        if (SettingService.Instance.IsVip)
                        {
                            SelectPageModel.NumberOfPages = TotalPage;
                            SelectPageModel.SelectRange = $"1-{TotalPage}";
                            SelectPageModel.PageSelect = PageSelectEnum.SelectByPage;
                            for (int i = 1; i <= TotalPage; i++)
                            {
                                SelectPageModel.PdfPageSelectIndex.Add(i);
                            }
                        }
                        //非VIP 超出限制页数时只可免费使用前面的页，必须有一页可用
                        else if (TotalPage > Constants.ConvertLimitNum)
                        {
                            var list = new List<int>();
                            for (int i = 1; i <= Constants.ConvertLimitNum; i++)
                            {
                                list.Add(i);
                            }
                            SelectPageModel.PdfPageSelectIndex = list;
                            SelectPageModel.SelectRange = $"1-{Constants.ConvertLimitNum}";
                            SelectPageModel.NumberOfPages = Constants.ConvertLimitNum;
                        }
                        else if (TotalPage <= Constants.ConvertLimitNum && TotalPage > 0)
                        {
                            SelectPageModel.SelectRange = $"1-{TotalPage}";
                            SelectPageModel.NumberOfPages = TotalPage;
                            for (int i = 1; i <= TotalPage; i++)
                            {
                                SelectPageModel.PdfPageSelectIndex.Add(i);
                            }
                        }

                    }

                    // This is reached only if opening and reading succeed; any exception marks the
                    // load failed with its message and leaves ExecuteState unchanged.
                    LoadState = LoadState.Loaded;
                    //文件加载完立即进入准备状态
                    ExecuteState = ExecuteState.Prepared;
                }
                catch (Exception exception)
                {
                    LoadState = LoadState.Failed;
                    LoadFailedReason = exception.Message;
                }
            });


        }
               

        protected override string GetSavePath()
        {
            // The output goes to the source file's folder unless the view model asks for a custom
            // output folder.
            string savePath = Path.GetDirectoryName(this.SourcePath);

            var viewModel = ViewModelLocator.Instance.PDFToTaskViewModel;
            if (!viewModel.IsOutputOriginalPath)
            {
                savePath = viewModel.OutputCustomPath;
            }

            // Image output gets its own folder named after the source file, e.g. "out\report" for
            // "out" and report.pdf. That name passes through FileNameCheckHelper.GetFolderPath,
            // and the returned path is created before it is handed back.
            if (ConvertType == ConvertType.PDF2Image)
            {
                string fileName = Path.GetFileNameWithoutExtension(SourcePath);
                string path = FileNameCheckHelper.GetFolderPath(savePath + "\\" + fileName);
                Directory.CreateDirectory(path);
                return path;
            }

            return savePath;
        }

        protected override string GetSaveExtension()
        {
            // "docx" is the result whenever ConvertType matches none of the cases below.
            string extension = "docx";
            var viewModel = ViewModelLocator.Instance.PDFToTaskViewModel;
            switch (ConvertType)
            {
                //Word模块
                case ConvertType.PDF2Word:
                    if (viewModel.WordFormat == WordFormat.DOC)
                    {
                        extension = "doc";
                    }
                    else
                    {
                        extension = "docx";
                    }
                    break;
                case ConvertType.PDF2Excel:
                    extension = "xlsx";
                    break;
                case ConvertType.PDF2PPT:
                    extension = "pptx";
                    break;
                case ConvertType.PDF2Image:
                    // An ImageFormat other than JPG, PNG or BMP leaves the "docx" fallback in
                    // place.
                    switch (viewModel.ImageFormat)
                    {
                        case ImageFormat.JPG:
                            extension = "jpg";
                            break;
                        case ImageFormat.PNG:
                            extension = "png";
                            break;
                        case ImageFormat.BMP:
                            extension = "bmp";
                            break;
                    }
                    break;
                case ConvertType.PDF2TXT:
                    extension = "txt";
                    break;
                case ConvertType.PDF2Html:
                    extension = "html";
                    break;
                case ConvertType.PDF2CAD:
                    // Any CAD format other than DXF, including DWG, yields "dwg".
                    switch (viewModel.SetCADFormat)
                    {
                        case CADFormat.DWG:
                            extension = "dwg";
                            break;
                        case CADFormat.DXF:
                            extension = "dxf";
                            break;
                        default:
                            extension = "dwg";
                            break;
                    }
                    break;
                default:
                    break;
            }
            return extension;
        }
        protected override string GetArgType()
        {
            // The argument type used for the conversion is the chosen extension itself, e.g.
            // "xlsx" for PDF2Excel.
            string argType = GetSaveExtension();
            return argType;
        }
    }
}
