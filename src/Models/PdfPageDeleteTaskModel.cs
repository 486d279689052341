/*
 * Makes a copy of a PDF without the pages the user ticked. Because SelectsAllPagesOnLoad is false,
 * the base load leaves the selection empty, so the user picks the pages to delete. Execute runs
 * only from Waiting. On the calling thread it checks the selection, turns it into the list of
 * pages to keep and works out the target path. It then exports those pages on a background task
 * and reports through OnConvertCompleted or OnConvertFailed.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFConverter.Models
{
    /// <summary>
    /// A PDF of the delete-pages page: the pages picked in SelectPageModel are left out of a copy
    /// written beside the source (or in the chosen folder).
    /// </summary>
    public class PdfPageDeleteTaskModel : PdfActionTaskModel
    {
        public PdfPageDeleteTaskModel(string sourcePath, string decryptFilePath, ConvertViewModelBase owner)
            : base(sourcePath, decryptFilePath, ConvertType.PDFPageEdit, owner)
        {
        }

        /// <summary>
        /// With 0 passed to SelectAllowedPages, PdfPageSelectIndex starts empty and SelectRange is
        /// empty text.
        /// </summary>
        protected override bool SelectsAllPagesOnLoad => false;

        internal override void Execute()
        {
            if (ExecuteState != ExecuteState.Waiting)
                return;
            ExecuteState = ExecuteState.Executing;
            var deleted = SelectPageModel?.PdfPageSelectIndex;
            if (deleted == null || deleted.Count == 0)
            {
                ExecuteFailedReason = "请选择要删除的页面";
                ExecuteState = ExecuteState.Failed;
                return;
            }
            // Pages are counted from 1: with TotalPage 5 and deleted [2, 4], keep is [1, 3, 5].
            var keep = Enumerable.Range(1, TotalPage).Where(p => !deleted.Contains(p)).ToList();
            if (keep.Count == 0)
            {
                ExecuteFailedReason = "不能删除全部页面";
                ExecuteState = ExecuteState.Failed;
                return;
            }
            // Reads the decrypted copy when it exists on disk, else the source itself.
            var source = File.Exists(DecryptFilePath) ? DecryptFilePath : SourcePath;
            var savePath = GetSavePath();
            Directory.CreateDirectory(savePath);
            var target = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(savePath, Path.GetFileNameWithoutExtension(SourcePath) + ".pdf"));
            Task.Run(() =>
            {
                try
                {
                    if (PdfExtractorUtility.ExportPages(source, target, keep, ConvertType.PDFPageEdit, null))
                    {
                        // Only a free user's use count goes up, and only after a successful
                        // export.
                        if (!SettingService.Instance.IsVip)
                        {
                            var main = ViewModels.ViewModelLocator.Instance.Main;
                            main.SetUseCount(main.GetUseCount() + 1);
                        }
                        OnConvertCompleted(TaskId, target);
                    }
                    else
                    {
                        OnConvertFailed(TaskId, "删除页面失败");
                    }
                }
                catch (Exception ex)
                {
                    OnConvertFailed(TaskId, ex.Message);
                }
            });
        }
    }
}
