/*
 * Prints a PDF with PdfiumViewer, on a thread-pool task. The file is loaded and turned into a
 * PrintDocument. The page range, pages and copy count are set from the task's PrintPramaModel, and
 * PrintDocument.Print is called. Handlers on BeginPrint and EndPrint show a short notice dialog on
 * the UI thread. Success raises the use count for non-VIP users, and failure is passed to OnFailed
 * with the task ID. The finally block removes the handlers and disposes the print document and the
 * PDF document.
 */
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Management;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF 直接打印API
    /// </summary>
    internal class PdfPrintAPI : ConvertAPIBase
    {
        public PdfPrintAPI(PDFConvertArg arg) : base(arg)
        {
        }

        internal override void Cancel()
        {

        }

        internal override void Convert()
        {
            System.Threading.Tasks.Task.Run(() => {
                PdfiumViewer.PdfDocument pdfDocument = null;
                PrintDocument dc = null;

                try
                {
                    pdfDocument = PdfiumViewer.PdfDocument.Load(PDFConvertArg.FileFullPath);
                    dc = pdfDocument.CreatePrintDocument();

                    PrintPramaModel P = PDFConvertArg.printPramaModel;
                    // DocumentName is the name the print job shows under in the queue; here it is
                    // filled with the printer name from the model.
                    dc.DocumentName = P.PrinterName;

                    // GetPrintDrivers returns a List<string>, so the as cast gives that list,
                    // built from a WMI query.
                    List<string> str = GetPrintDrivers() as List<string>;

                    // The mapped PrintRange is written back into the model itself, so the task's
                    // PrintPramaModel is changed by printing. Any PagesType not listed maps to
                    // Selection.
                    switch (P.PagesType)
                    {
                        case Enums.PrintPagesType.Print_Range:
                            P.PrintRange = PrintRange.SomePages;
                            break;
                        case Enums.PrintPagesType.Print_All:
                            P.PrintRange = PrintRange.AllPages;
                            break;
                        case Enums.PrintPagesType.Print_Current:
                            P.PrintRange = PrintRange.CurrentPage;
                            break;
                        default:
                            P.PrintRange = PrintRange.Selection;
                            break;
                    }
                    if (P.PagesType == Enums.PrintPagesType.Print_Current)
                    {
                        dc.PrinterSettings.PrintRange = P.PrintRange;
                    }

                    dc.PrinterSettings.PrintRange = P.PrintRange;
                    dc.PrinterSettings.FromPage = P.startPage;
                    dc.PrinterSettings.ToPage = P.endPage;
                    // PrinterSettings.Copies is a short, so the copy count is cast to fit.
                    dc.PrinterSettings.Copies = (short)P.PrintNum;

                    dc.BeginPrint += this.PrintBegining;
                    dc.EndPrint += this.PrintEndAction;

                    // PrintDocument.Print runs synchronously on this worker thread, firing
                    // BeginPrint before the first page and EndPrint after the last.
                    dc.Print();

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                            ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                        }
                    });

                    return;
                }
                catch (Exception ex)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Failures are reported only through OnFailed with the task ID, on the UI
                        // thread.
                        this.OnFailed(PDFConvertArg.TaskID, ex.Message);
                    });
                }
                finally
                {
                    if (dc != null)
                    {
                        // The handlers are removed before disposal, so the print document does not
                        // keep references to this object.
                        dc.BeginPrint -= this.PrintBegining;

                        dc.EndPrint -= this.PrintEndAction;

                        dc.Dispose();
                    }

                    pdfDocument?.Dispose();
                }
            });
        }

        private void PrintEndAction(object sender, PrintEventArgs e)
        {

            // Dispatcher.Invoke waits for the modal dialog to close, so the worker thread, and
            // with it the call to Print, stays blocked until the dialog closes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var dialog = new Views.SuccessInfoWindow();
                dialog.StartCloseTimer("结束打印");
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.ShowDialog();
            });


        }

        private void PrintBegining(object sender, PrintEventArgs e)
        {
            // This dialog is modal on the UI thread, so printing does not go on until it closes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var dialog = new Views.SuccessInfoWindow();
                dialog.StartCloseTimer("开始打印");
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.ShowDialog();
            });
        }

        #region method  获取打印驱动

        /// <summary>   
        /// 获取打印驱动   
        /// </summary>   
        /// <returns>返回驱动程序名称列表</returns>   
        public static IEnumerable<string> GetPrintDrivers()
        {
            // Each driver's FileName value is added as a string, and drivers with no FileName are
            // skipped, so the list can be shorter than the number of drivers.
            List<string> li = new List<string>();
            using (ManagementObjectSearcher s = new ManagementObjectSearcher(string.Format("SELECT * from Win32_PrinterDriver")))
            {
                using (ManagementObjectCollection c = s.Get())
                {
                    foreach (ManagementObject driver in c)
                    {
                        // Each ManagementObject is disposed once read, and the searcher and
                        // collection are disposed by their using blocks.
                        using (driver)
                        {
                            var fileNameObject = driver.Properties["FileName"].Value;
                            if (fileNameObject != null)
                            {
                                li.Add(fileNameObject.ToString());
                            }
                        }
                    }
                }
            }

            return li;
        }


        #endregion
    }
}
