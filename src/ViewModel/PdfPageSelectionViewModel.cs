/*
 * Builds the page picker for one task. It opens the task's decrypted copy when one exists, else
 * the source, and makes one PdfPageInfo per page. It then keeps three views of the selection in
 * step: the check boxes, the range text FixPointPages, and PdfPageSelectIndex with its count. A
 * check change and a typed range each update the other views, and the updatingChecks flag stops
 * them from feeding back into each other. Thumbnails render in the background after the list is
 * built.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Torlavex.AppBase;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Page picker of a task (PdfPageSelectionWindow): which pages a job uses, or for a split how
    /// the file is cut (at given pages, by the picked pages, every N pages, one file per page).
    /// A free user can pick only the first Constants.ConvertLimitNum pages.
    /// </summary>
    public class PdfPageSelectionViewModel : ObservableObject
    {
        /// <summary>
        /// True while this class itself sets checks or the range text; PageInfo_PropertyChanged and
        /// the FixPointPages setter then do nothing, which keeps them from re-entering one another.
        /// </summary>
        private bool updatingChecks;

        public ConvertTaskModel ConvertTaskModel { get; }

        public PdfiumViewer.PdfDocument CurrentDocument { get; private set; }

        public ObservableCollection<PdfPageInfo> PdfPageInfos { get; } = new ObservableCollection<PdfPageInfo>();

        public RelayCommand<ListBoxItem> ListBoxItemUnloadedCommand { get; }

        public RelayCommand SelectAllCommand { get; }

        public PdfPageSelectionViewModel(ref ConvertTaskModel convertTask, string password = null)
        {
            ConvertTaskModel = convertTask;
            ListBoxItemUnloadedCommand = new RelayCommand<ListBoxItem>(item => { });
            SelectAllCommand = new RelayCommand(SelectAllOrNone);

            var path = File.Exists(convertTask.DecryptFilePath) ? convertTask.DecryptFilePath : convertTask.SourcePath;
            CurrentDocument = PdfiumViewer.PdfDocument.Load(path);
            int allowed = SettingService.Instance.IsVip ? CurrentDocument.PageCount : Math.Min(CurrentDocument.PageCount, Constants.ConvertLimitNum);
            var chosen = convertTask.SelectPageModel?.PdfPageSelectIndex;
            for (int i = 1; i <= CurrentDocument.PageCount; i++)
            {
                // Earlier picks of the task survive a reopen, but only inside the allowed pages;
                // no earlier picks means every allowed page starts checked. E.g. a free user with
                // a limit of 5 reopens a 10-page file whose earlier picks were {2, 7}; only page 2
                // starts checked.
                var info = new PdfPageInfo
                {
                    PageIndex = i,
                    IsChecked = i <= allowed && (chosen == null || chosen.Count == 0 || chosen.Contains(i)),
                };
                // The handler is attached only after IsChecked is set, so building the list raises
                // no check events; UpdateFromChecks below then fills the list, count and text
                // once.
                info.PropertyChanged += PageInfo_PropertyChanged;
                PdfPageInfos.Add(info);
            }
            UpdateFromChecks();
            RenderThumbnails();
        }

        /// <summary>
        /// Renders the pages one by one, by 0-based index, after the constructor has returned; the
        /// document and count are checked again after each await. The first page that throws ends
        /// the loop, so the pages after it keep no image.
        /// </summary>
        private async void RenderThumbnails()
        {
            for (int i = 0; i < PdfPageInfos.Count; i++)
            {
                if (CurrentDocument == null || i >= PdfPageInfos.Count)
                    return;
                try
                {
                    var image = await ImageHelp.GetPDFImageForPageIndex(CurrentDocument, i);
                    if (image != null && i < PdfPageInfos.Count)
                        PdfPageInfos[i].PageImage = image;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private bool isPointSplit;
        /// <summary>
        /// Split after the pages typed in TxtPointPage.
        /// </summary>
        public bool IsPointSplit
        {
            get => isPointSplit;
            set => SetProperty(ref isPointSplit, value);
        }

        private bool isPageSplit = true;
        /// <summary>
        /// Use (or split out) the checked pages.
        /// </summary>
        public bool IsPageSplit
        {
            get => isPageSplit;
            set => SetProperty(ref isPageSplit, value);
        }

        private bool isSplitEveryNPages;
        public bool IsSplitEveryNPages
        {
            get => isSplitEveryNPages;
            set => SetProperty(ref isSplitEveryNPages, value);
        }

        private string txtPointPage;
        public string TxtPointPage
        {
            get => txtPointPage;
            set => SetProperty(ref txtPointPage, value);
        }

        private string splitEveryNPagesStr;
        public string SplitEveryNPagesStr
        {
            get => splitEveryNPagesStr;
            set => SetProperty(ref splitEveryNPagesStr, value);
        }

        private string fixPointPages;
        /// <summary>
        /// The checked pages as range text; typing a range checks those pages.
        /// </summary>
        public string FixPointPages
        {
            get => fixPointPages;
            set
            {
                // Only text typed by the user is parsed, because UpdateFromChecks sets this
                // property with updatingChecks on. Parsing is capped at AllowedPageCount, so pages
                // past the free limit are dropped, and the typed text stays as typed. E.g. "3-1,8"
                // on a 10-page file for a VIP checks pages 1, 2, 3 and 8.
                if (SetProperty(ref fixPointPages, value) && !updatingChecks)
                {
                    var pages = PageRange.Parse(value, AllowedPageCount);
                    // The guard keeps each IsChecked change below from running UpdateFromChecks,
                    // which would replace the text the user is typing with its formatted form.
                    updatingChecks = true;
                    foreach (var info in PdfPageInfos)
                    {
                        info.IsChecked = pages.Contains(info.PageIndex);
                    }
                    updatingChecks = false;
                    PdfPageSelectIndex = pages;
                    SelectNumberOfPages = pages.Count;
                }
            }
        }

        private int selectNumberOfPages;
        public int SelectNumberOfPages
        {
            get => selectNumberOfPages;
            set => SetProperty(ref selectNumberOfPages, value);
        }

        public List<int> PdfPageSelectIndex { get; private set; } = new List<int>();

        /// <summary>
        /// Pages a user may pick: all for a VIP, else the first Constants.ConvertLimitNum.
        /// </summary>
        private int AllowedPageCount => SettingService.Instance.IsVip ? PdfPageInfos.Count : Math.Min(PdfPageInfos.Count, Constants.ConvertLimitNum);

        private void PageInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(PdfPageInfo.IsChecked) || updatingChecks)
                return;
            var info = (PdfPageInfo)sender;
            // A check past the allowed pages is taken back at once, under the guard so the undo
            // raises no second event; the range text then shows the checks as they stand.
            if (info.IsChecked && info.PageIndex > AllowedPageCount)
            {
                updatingChecks = true;
                info.IsChecked = false;
                updatingChecks = false;
            }
            UpdateFromChecks();
        }

        private void UpdateFromChecks()
        {
            var pages = PdfPageInfos.Where(p => p.IsChecked).Select(p => p.PageIndex).ToList();
            PdfPageSelectIndex = pages;
            SelectNumberOfPages = pages.Count;
            updatingChecks = true;
            // Setting the text under the guard keeps the setter from parsing it back and setting
            // the checks a second time.
            FixPointPages = PageRange.Format(pages);
            updatingChecks = false;
        }

        private void SelectAllOrNone()
        {
            // Works as a toggle. If any allowed page is unchecked, every allowed page gets
            // checked; if all of them are already checked, every page is unchecked. Pages past the
            // limit end up unchecked either way, and the list, count and text are rebuilt once at
            // the end.
            bool check = PdfPageInfos.Take(AllowedPageCount).Any(p => !p.IsChecked);
            updatingChecks = true;
            for (int i = 0; i < PdfPageInfos.Count; i++)
            {
                PdfPageInfos[i].IsChecked = check && i < AllowedPageCount;
            }
            updatingChecks = false;
            UpdateFromChecks();
        }

        /// <summary>
        /// A free user who clicks past the free pages gets the goods window.
        /// </summary>
        public Task ShowVipWindow(string title)
        {
            AppManager.Current.Payment.OpenGoodsWindow();
            return Task.CompletedTask;
        }
    }
}
