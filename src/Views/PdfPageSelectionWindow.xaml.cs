/*
 * Modal dialog that lets the user pick pages or a split mode for a conversion task. The
 * constructor builds a PdfPageSelectionViewModel from the task and shows the split-options panel
 * for PDFSplit, otherwise the page-selection panel. Determine_Click validates the chosen mode and
 * closes with DialogResult true, after which the caller reads the choice through GetSelectPage;
 * Cancel closes with false. Clicking a page toggles its check box only in page-split mode, and for
 * non-VIP users pages past the free limit open the VIP window instead. Closing the window clears
 * the page list and disposes the loaded document.
 */
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfPageSelectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PdfPageSelectionWindow : BlurWindow
    {
        /// <summary>
        /// Public so callers can read the selection state; it is also the window's DataContext.
        /// </summary>
        public PdfPageSelectionViewModel ViewModel;

        public PdfPageSelectionWindow(ConvertTaskModel convertTask, string password = null)
        {
            InitializeComponent();
            // The task is passed by ref, so the ConvertType test below reads the task as the view
            // model left it.
            ViewModel = new PdfPageSelectionViewModel(ref convertTask, password);

            DataContext = ViewModel;
            if (convertTask.ConvertType == ConvertType.PDFSplit)
            {
                PDFSplitWP.Visibility = Visibility.Visible;
                SelectPageWP.Visibility = Visibility.Collapsed;
            }
            else
            {
                SelectPageWP.Visibility = Visibility.Visible;
                PDFSplitWP.Visibility = Visibility.Collapsed;
            }
        }

        public void Refresh()
        {
            // Runs a nested dispatcher loop until a Background-priority callback ends the frame.
            // Queued work at higher priorities, such as layout and rendering, is therefore
            // processed before Refresh returns.
            DispatcherFrame frame = new DispatcherFrame();

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate (object f)
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);

            Dispatcher.PushFrame(frame);
        }

        #region 分割页码
        private void TxtPointPageIndex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The split-point box accepts only digits and commas.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9,]+");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion

        private void Uc_TbxContent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts only digits, commas and hyphens.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9,-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void Uc_TbxContent_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        //ListBox项双击事件
        private async void LstPdfImage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.CurrentDocument != null)
            {
                try
                {
                    // PageIndex is 1-based, while the renderer takes a 0-based index clamped at 0;
                    // any exception below is discarded and no preview opens.
                    int selectIndex = ((sender as ListBoxItem).DataContext as PdfPageInfo).PageIndex - 1;
                    selectIndex = selectIndex < 0 ? 0 : selectIndex;
                    var image = await ImageHelp.GetPDFImageForPageIndex(ViewModel.CurrentDocument, selectIndex);
                    if (image != null)
                    {
                        PicturePreviewWindow ppw = new PicturePreviewWindow(image)
                        {
                            Owner = Application.Current.MainWindow,
                            Width = Application.Current.MainWindow.Width,
                            Height = Application.Current.MainWindow.Height
                        };
                        ppw.ShowDialog();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private void ListBoxItem_Unloaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            ViewModel.ListBoxItemUnloadedCommand.Execute(item);
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // Page split needs at least one selected page.
            if (ViewModel.IsPageSplit && ViewModel.SelectNumberOfPages == 0)
            {
                CommonMessageBox.Show(LanguageHelper.GetValue("PageSelectionAtLeastOne"), ToolView.CommonMessageBoxIcon.Prompt);
                return;
            }
            if (ViewModel.IsPointSplit)
            {
                // Point split needs non-blank split-point text; its contents are not parsed here.
                if (string.IsNullOrWhiteSpace(ViewModel.TxtPointPage))
                {
                    CommonMessageBox.Show(LanguageHelper.GetValue("SplitPointRequired"), ToolView.CommonMessageBoxIcon.Prompt);
                    return;
                }
            }
            else if (ViewModel.IsSplitEveryNPages)
            {
                if (ViewModel.SplitEveryNPagesStr == null)
                {
                    CommonMessageBox.Show(LanguageHelper.GetValue("SplitPageCountRequired"), ToolView.CommonMessageBoxIcon.Prompt);
                    return;
                }
                else if (int.TryParse(ViewModel.SplitEveryNPagesStr, out int tempNPageIndex))
                {
                    // The count must run from 1 to one less than the page count, e.g. with 10
                    // pages the values 1 to 9 pass and 10 is rejected.
                    if (tempNPageIndex >= ViewModel.PdfPageInfos.Count || tempNPageIndex < 1)
                    {
                        CommonMessageBox.Show(LanguageHelper.GetValue("SplitPageCountInvalid"), ToolView.CommonMessageBoxIcon.Prompt);
                        return;
                    }
                }
                else
                {
                    // Non-numeric text, including an empty string, ends up here.
                    CommonMessageBox.Show(LanguageHelper.GetValue("SplitPageCountInvalid"), ToolView.CommonMessageBoxIcon.Prompt);
                    return;
                }
            }

            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public SelectPageModel GetSelectPage()
        {
            // Maps the view model's mode to a SelectPageModel, testing point split first, then
            // page split, then every-N pages; any other split case means one page per file. The
            // int.Parse below relies on Determine_Click having validated the count. Non-split
            // conversions always use SelectByPage with the chosen pages.
            var selectPageModel = new SelectPageModel();
            if (ViewModel.ConvertTaskModel.ConvertType == ConvertType.PDFSplit)
            {
                if (ViewModel.IsPointSplit)
                {
                    selectPageModel.PageSelect = PageSelectEnum.FixedPointSplit;
                    selectPageModel.SelectRange = ViewModel.TxtPointPage;
                }
                else if (ViewModel.IsPageSplit)
                {
                    selectPageModel.PageSelect = PageSelectEnum.SelectByPage;
                    selectPageModel.NumberOfPages = ViewModel.SelectNumberOfPages;
                    selectPageModel.SelectRange = ViewModel.FixPointPages;
                    selectPageModel.PdfPageSelectIndex = ViewModel.PdfPageSelectIndex;
                }
                else if (ViewModel.IsSplitEveryNPages)
                {
                    selectPageModel.PageSelect = PageSelectEnum.SplitEveryNPages;
                    selectPageModel.SplitEveryNPages = int.Parse(ViewModel.SplitEveryNPagesStr);

                }
                else
                {
                    selectPageModel.PageSelect = PageSelectEnum.OnePerPage;
                }
            }
            else
            {
                selectPageModel.PageSelect = PageSelectEnum.SelectByPage;
                selectPageModel.SelectRange = ViewModel.FixPointPages;
                selectPageModel.NumberOfPages = ViewModel.SelectNumberOfPages;
                selectPageModel.PdfPageSelectIndex = ViewModel.PdfPageSelectIndex;
            }

            return selectPageModel;
        }
        /// <summary>
        /// 此时选中的状态还没有改变，需要点击选中的效果，鼠标抬起时表示已经改变了，标记此状态下
        /// </summary>
        private async void ListBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks beyond a double click are ignored.
            if (e.ClickCount > 2) return;
            //非按页拆分时不能选择
            if (!ViewModel.IsPageSplit)
            {
                // Outside page-split mode a click never toggles a page; only point split shows a
                // hint.
                if (ViewModel.IsPointSplit)
                {
                    CommonMessageBox.Show(LanguageHelper.GetValue("InputOnlyMessage"), ToolView.CommonMessageBoxIcon.Prompt);
                }
                return;
            }
            // For users who are not VIP, pages numbered above Constants.ConvertLimitNum open the
            // VIP window instead of toggling.
            var listitem = sender as ListBoxItem;
            if (listitem is null) return;
            var rowView = listitem.DataContext as PdfPageInfo;
            //超出免费页数且不是会员时打开会员框
            if (rowView != null && rowView.PageIndex > Constants.ConvertLimitNum && !SettingService.Instance.IsVip)
            {
                await ViewModel.ShowVipWindow(LanguageHelper.GetValue("PageSelectionTitle"));
                return;
            }
            // The first CheckBox in the item's visual tree is toggled directly; if none is found,
            // the click has no effect.
            var checkbox = TreeHelper.SearchVisualTree<CheckBox>(listitem);
            if (checkbox is null) return;
            checkbox.IsChecked = !checkbox.IsChecked;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts digits only.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
        private void BlurWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Switches this window's rendering to software only.
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
        }

        private void BlurWindow_Closed(object sender, EventArgs e)
        {
            // After closing, the page list is empty and CurrentDocument is disposed, so neither
            // should be used once the window has closed.
            ViewModel.PdfPageInfos.Clear();
            ViewModel.CurrentDocument.Dispose();
        }
    }
}
