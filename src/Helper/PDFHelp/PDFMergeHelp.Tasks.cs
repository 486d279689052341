using PDFConverter.Enums;
using PDFConverter.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFConverter.Helper.PDFHelp
{
    public static partial class PDFMergeHelp
    {
        /// <summary>
        /// 合并多个PDF: the tasks in list order, each from its decrypted copy when there is one
        /// and with its selected pages. Item1 is success, Item2 the failure reason.
        /// </summary>
        public static Task<(bool, string)> MergePDF(List<ConvertTaskModel> taskList, string outFilePath, PDFSizeEnum pdfSize)
        {
            var files = taskList.Select(t => new KeyValuePair<string, List<int>>(
                File.Exists(t.DecryptFilePath) ? t.DecryptFilePath : t.SourcePath,
                t.SelectPageModel?.PdfPageSelectIndex)).ToList();
            return Task.Run(() => MergeFiles(files, outFilePath, pdfSize));
        }
    }
}
