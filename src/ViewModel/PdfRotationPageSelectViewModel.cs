/*
 * Builds the rotation picker for one task. It opens the decrypted copy when one exists, else the
 * source, and makes one PdfPageInfo per page, seeded from the task's earlier angles. Commands turn
 * one page or all pages by 90 degrees, and thumbnails render only as list items load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Models;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Per-page rotation of a task (PdfRotationPageSelect); the window reads back each page's
    /// RotateAngle as the task's PdfPageRotateList.
    /// </summary>
    public class PdfRotationPageSelectViewModel : ObservableObject
    {
        public ConvertTaskModel ConvertTaskModel { get; }

        public PdfiumViewer.PdfDocument CurrentDocument { get; private set; }

        public ObservableCollection<PdfPageInfo> PdfPageInfos { get; } = new ObservableCollection<PdfPageInfo>();

        public RelayCommand<ListBoxItem> ListBoxItemloadedCommand { get; }
        public RelayCommand<PdfPageInfo> RotateLeftCommand { get; }
        public RelayCommand<PdfPageInfo> RotateRightCommand { get; }
        public RelayCommand RotateAllLeftCommand { get; }
        public RelayCommand RotateAllRightCommand { get; }

        public PdfRotationPageSelectViewModel(ConvertTaskModel convertTask)
        {
            ConvertTaskModel = convertTask;
            ListBoxItemloadedCommand = new RelayCommand<ListBoxItem>(ListBoxItemloaded);
            // Each click adds or takes 90, and the angle is not wrapped here, so three left turns
            // give -270 rather than 90.
            RotateLeftCommand = new RelayCommand<PdfPageInfo>(p => { if (p != null) p.RotateAngle -= 90; });
            RotateRightCommand = new RelayCommand<PdfPageInfo>(p => { if (p != null) p.RotateAngle += 90; });
            RotateAllLeftCommand = new RelayCommand(() => { foreach (var p in PdfPageInfos) p.RotateAngle -= 90; });
            RotateAllRightCommand = new RelayCommand(() => { foreach (var p in PdfPageInfos) p.RotateAngle += 90; });

            var path = File.Exists(convertTask.DecryptFilePath) ? convertTask.DecryptFilePath : convertTask.SourcePath;
            CurrentDocument = PdfiumViewer.PdfDocument.Load(path);
            var angles = convertTask.PdfPageRotateList;
            for (int i = 1; i <= CurrentDocument.PageCount; i++)
            {
                // Page i takes the i-th earlier angle when the list reaches that far, else 0; e.g.
                // 2 saved angles on a 5-page file turn pages 1 and 2 only.
                PdfPageInfos.Add(new PdfPageInfo
                {
                    PageIndex = i,
                    RotateAngle = angles != null && angles.Count >= i ? angles[i - 1] : 0,
                });
            }
        }

        /// <summary>
        /// Renders a page's thumbnail when its item first shows.
        /// </summary>
        private async void ListBoxItemloaded(ListBoxItem item)
        {
            // An item that loads again after its image is set is skipped; PageIndex is 1-based,
            // hence the minus one. A failed render is swallowed and leaves PageImage null, so the
            // next load of that item tries again.
            if (!(item?.DataContext is PdfPageInfo info) || info.PageImage != null || CurrentDocument == null)
                return;
            try
            {
                var image = await ImageHelp.GetPDFImageForPageIndex(CurrentDocument, info.PageIndex - 1);
                if (image != null)
                    info.PageImage = image;
            }
            catch (Exception)
            {
            }
        }
    }
}
