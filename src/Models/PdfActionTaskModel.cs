using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.Models
{
    /// <summary>
    /// Task of a PDF action page (split, delete pages, encrypt, decrypt, rotate, extract images):
    /// the PDF goes to the worker ConvertTaskModel.Execute picks by ConvertType, and the result is
    /// written beside the source or into the page's chosen folder.
    /// </summary>
    public class PdfActionTaskModel : ConvertTaskModel
    {
        private readonly ConvertViewModelBase owner;

        public PdfActionTaskModel(string sourcePath, string decryptFilePath, ConvertType convertType, ConvertViewModelBase owner) : base(sourcePath)
        {
            this.owner = owner;
            ConvertType = convertType;
            DecryptFilePath = string.IsNullOrEmpty(decryptFilePath) ? sourcePath : decryptFilePath;
            LoadAttributes();
        }

        /// <summary>
        /// False for a job whose pages the user must pick first (delete pages).
        /// </summary>
        protected virtual bool SelectsAllPagesOnLoad => true;

        /// <summary>
        /// Reads the page count and selects every page, or the first Constants.ConvertLimitNum
        /// pages for a free user.
        /// </summary>
        internal override void LoadAttributes()
        {
            LoadState = LoadState.Loading;
            Task.Run(() =>
            {
                try
                {
                    int pageCount;
                    using (var document = PdfiumViewer.PdfDocument.Load(DecryptFilePath))
                    {
                        pageCount = document.PageCount;
                    }
                    TotalPage = pageCount;
                    SelectAllowedPages(SelectPageModel, SelectsAllPagesOnLoad ? pageCount : 0, SettingService.Instance.IsVip);
                    LoadState = LoadState.Loaded;
                    ExecuteState = ExecuteState.Prepared;
                }
                catch (Exception exception)
                {
                    LoadState = LoadState.Failed;
                    LoadFailedReason = exception.Message;
                }
            });
        }

        /// <summary>
        /// Pages 1..n of a file of pageCount pages, n capped at Constants.ConvertLimitNum unless VIP.
        /// </summary>
        internal static void SelectAllowedPages(SelectPageModel selectPageModel, int pageCount, bool isVip)
        {
            int allowed = isVip ? pageCount : Math.Min(pageCount, Constants.ConvertLimitNum);
            var pages = new List<int>();
            for (int i = 1; i <= allowed; i++)
            {
                pages.Add(i);
            }
            selectPageModel.PageSelect = PageSelectEnum.SelectByPage;
            selectPageModel.PdfPageSelectIndex = pages;
            selectPageModel.NumberOfPages = allowed;
            selectPageModel.SelectRange = allowed > 0 ? $"1-{allowed}" : string.Empty;
        }

        protected override string GetSavePath()
        {
            string savePath = Path.GetDirectoryName(SourcePath);
            if (owner != null && !owner.IsOutputOriginalPath)
            {
                savePath = owner.OutputCustomPath;
            }
            if (ConvertType == ConvertType.PDFImageExtraction)
            {
                // The images of one file go into their own folder.
                string path = FileNameCheckHelper.GetFolderPath(Path.Combine(savePath, Path.GetFileNameWithoutExtension(SourcePath)));
                Directory.CreateDirectory(path);
                return path;
            }
            return savePath;
        }

        protected override string GetSaveExtension()
        {
            return "pdf";
        }

        protected override string GetArgType()
        {
            return GetSaveExtension();
        }
    }
}
