/*
 * Drives a page-editing thumbnail list over a PdfEditor. Loaded fills PdfPageInfos with one model
 * per page, and ListBoxItemLoaded renders thumbnails off the UI thread as items appear. The
 * command handlers rotate, delete, insert and reorder pages; each edit pushes a transaction to the
 * editor and renumbers the models' 1-based PageCount positions. The move, insert and delete
 * handlers read PageCount, while rotation uses the load-time PageIndex. A cancellation token
 * source and the disposed flag let a newer load, Reset or Dispose stop background work. Loaded
 * must run before any command, because the handlers use the stored editor and document.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Extension;
using PDFConverter.Pdf;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.Extensions;
using PDFConverter.Pdf.Wpf.Transactions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PDFConverter.ViewModel
{
    public class PageEditingControlViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Set by Loaded and cleared by Reset; every page command goes through it.
        /// </summary>
        private PdfEditor pdfEditor;
        private PdfDocument pdfDocument;


        private DispatcherTimer dispatcherTimer;
        private PerformanceCounter ramCounter;

        /// <summary>
        /// Backing list bound to the view; its order is the page order the user sees.
        /// </summary>
        private ObservableCollection<PDFPageInfoModel> pdfPageInfos = new ObservableCollection<PDFPageInfoModel>();

        public ObservableCollection<PDFPageInfoModel> PdfPageInfos
        {
            get { return pdfPageInfos; }
            set { SetValue(ref pdfPageInfos, value); }
        }


        /// <summary>
        /// Replaced on each Loaded call, so an earlier load that is still running sees cancellation
        /// and stops adding items.
        /// </summary>
        private CancellationTokenSource loadTokenSource;
        /// <summary>
        /// Set once by Dispose; the background load and thumbnail work check it before touching the
        /// list or the documents.
        /// </summary>
        private bool disposed = false;
        private bool _isDrop;



        public bool IsDrop
        {
            get { return _isDrop; }
            set { SetValue(ref _isDrop, value); }
        }

        private double _listBoxItemW = 195;
        private double _listBoxItemH = 255;


        public double ListBoxItemW
        {
            get { return _listBoxItemW; }
            set { SetValue(ref _listBoxItemW, value); }
        }

        public double ListBoxItemH
        {
            get { return _listBoxItemH; }
            set { SetValue(ref _listBoxItemH, value); }
        }

        private double bd_Width;

        public double Bd_Width
        {
            get { return bd_Width; }
            set
            {
                bd_Width = value;
                OnPropertyChanged("Bd_Width");
            }
        }

        private bool isDragging;

        /// <summary>
        /// Also sets the drag border width: 3 while dragging, 0 otherwise.
        /// </summary>
        public bool IsDragging
        {
            get { return isDragging; }
            set
            {
                isDragging = value;
                if (value)
                {
                    Bd_Width = 3;
                }
                else
                {
                    Bd_Width = 0;
                }
                OnPropertyChanged("IsDragging");
            }
        }
        private ICommand _listBoxItemLoadedCommand;
        private ICommand _listBoxItemUnloadedCommand;
        private ICommand _dropCommand;
        private ICommand _mouseMoveComamnd;

        private ICommand _mouseUPCommand;
        private ICommand _clockwiseRotationPageCommand;
        private ICommand _counterClockwisePageRotationCommand;
        private ICommand _deletePageCommand;
        private ICommand _insertPDFCommand;

        private ICommand _shiftLeftCommand;
        private ICommand _shiftRightCommand;

        private Point pos;

        private List<Task> tasks = new List<Task>();



        public ICommand ListBoxItemLoadedCommand => _listBoxItemLoadedCommand ?? (_listBoxItemLoadedCommand = new RelayCommand<PDFPageInfoModel>(ListBoxItemLoaded));
        public ICommand ListBoxItemUnloadedCommand => _listBoxItemUnloadedCommand ?? (_listBoxItemUnloadedCommand = new RelayCommand<PDFPageInfoModel>(ListBoxItemUnloaded));
        public ICommand DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(DropHandle));
        public ICommand MouseMoveCommand => _mouseMoveComamnd ?? (_mouseMoveComamnd = new RelayCommand<MouseEventArgs>(MouseMoveHandle));
        public ICommand MouseUpCommand => _mouseUPCommand ?? (_mouseUPCommand = new RelayCommand<MouseEventArgs>(MouseUPHandle));
        public ICommand ClockwiseRotationPageCommand => _clockwiseRotationPageCommand ?? (_clockwiseRotationPageCommand = new RelayCommand<PDFPageInfoModel>(ClockwiseRotationPageHandle));
        public ICommand CounterClockwisePageRotationCommand => _counterClockwisePageRotationCommand ?? (_counterClockwisePageRotationCommand = new RelayCommand<PDFPageInfoModel>(CounterClockwisePageRotationHandle));
        public ICommand DeletePageCommand => _deletePageCommand ?? (_deletePageCommand = new RelayCommand<PDFPageInfoModel>(DeletePageHandle));
        public ICommand InsertPDFCommand => _insertPDFCommand ?? (_insertPDFCommand = new RelayCommand<PDFPageInfoModel>(InsertPDFHandle));


        public ICommand ShiftLeftCommand => _shiftLeftCommand ?? (_shiftLeftCommand = new RelayCommand<PDFPageInfoModel>(ShiftLeftHandle));
        public ICommand ShiftRightCommand => _shiftRightCommand ?? (_shiftRightCommand = new RelayCommand<PDFPageInfoModel>(ShiftRightHandle));

        public PageEditingControlViewModel()
        {

        }

        private void ListBoxItemUnloaded(PDFPageInfoModel model)
        {
        }

        /// <summary>
        /// Moves a page one slot right. For a page at position 2, index is 2, so the page is
        /// inserted at list index 3, after its right neighbour. The original entry, still at list
        /// index 1, is then removed, which leaves the page at position 3. The last page returns
        /// early.
        /// </summary>
        private void ShiftRightHandle(PDFPageInfoModel model)
        {
            int index = model.PageCount;
            if (model.PageCount >= pdfDocument.Pages.Count)
            {
                return;
            }
            // Pushed before the list changes, with the page's 0-based index and that index plus
            // two.
            PageIndexChangedTransaction pageIndexChangedTransaction = new PageIndexChangedTransaction(model.PageCount - 1, model.PageCount + 1);
            pdfEditor.PushTransaction(pageIndexChangedTransaction);
            PdfPageInfos.Insert(index + 1, model);
            ResetPageIndex();

            // Renumbering between the insert and the remove does not change `index`, which still
            // holds the position captured before the insert.
            pdfPageInfos.RemoveAt(index - 1);
            ResetPageIndex();
        }



        /// <summary>
        /// Mirror of the right shift. A page at position 3 is inserted at list index 1, before its
        /// left neighbour, which pushes the original to list index 3; that entry is then removed.
        /// Position 1 returns early.
        /// </summary>
        private void ShiftLeftHandle(PDFPageInfoModel model)
        {
            int index = model.PageCount;
            if (model.PageCount <= 1)
            {
                return;
            }
            PageIndexChangedTransaction pageIndexChangedTransaction = new PageIndexChangedTransaction(model.PageCount - 1, model.PageCount - 1 - 1);
            pdfEditor.PushTransaction(pageIndexChangedTransaction);
            PdfPageInfos.Insert(index - 1 - 1, model);
            ResetPageIndex();


            pdfPageInfos.RemoveAt(index);
            ResetPageIndex();
        }

        /// <summary>
        /// Reads the size of the clicked page through its current position and pushes an insert
        /// transaction with that size, using the 1-based position as the index. It then rebuilds
        /// the whole list through Loaded rather than patching it.
        /// </summary>
        private void InsertPDFHandle(PDFPageInfoModel model)
        {
            var page1 = pdfDocument.Pages[model.PageCount - 1];

            FS_SIZEF fS_SIZEF = new FS_SIZEF(page1.Width, page1.Height);


            InsertPageTransaction insertPages = new InsertPageTransaction(model.PageCount, fS_SIZEF);
            pdfEditor.PushTransaction(insertPages);

            pdfEditor.RaiseCustomEvent("PageEditChanged", null);
            Loaded(pdfEditor);
        }

        /// <summary>
        /// The list item is removed first. A delete transaction for the 0-based index is then
        /// pushed, and the remaining items are renumbered so positions stay contiguous.
        /// </summary>
        private void DeletePageHandle(PDFPageInfoModel model)
        {
            PdfPageInfos.RemoveAt(model.PageCount - 1);

            DeletePagesTransaction deletePages = new DeletePagesTransaction(new int[] { model.PageCount - 1 });
            pdfEditor.PushTransaction(deletePages);
            pdfEditor.RaiseCustomEvent("PageEditChanged", null);
            ResetPageIndex();
        }




        /// <summary>
        /// Addresses the page by its load-time PageIndex, not its current position, then re-renders
        /// only that item.
        /// </summary>
        private void CounterClockwisePageRotationHandle(PDFPageInfoModel model)
        {
            var rotate = GetRotate(model.PageIndex - 1, false);
            pdfEditor.RotatePage(model.PageIndex - 1, rotate);
            pdfEditor.RaiseCustomEvent("PageEditChanged", null);
            LoadedOnePage(model);
        }

        private void ClockwiseRotationPageHandle(PDFPageInfoModel model)
        {
            var rotate = GetRotate(model.PageIndex - 1, true);
            pdfEditor.RotatePage(model.PageIndex - 1, rotate);
            pdfEditor.RaiseCustomEvent("PageEditChanged", null);
            LoadedOnePage(model);
        }

        /// <summary>
        /// Refreshes the editor layout so the rotation read is current, then steps the enum value
        /// through 0..3 with wraparound: clockwise from 3 gives 0, and counterclockwise from 0
        /// gives 3.
        /// </summary>
        private PDFConverter.Pdf.Enums.PageRotate GetRotate(int pageIndex, bool isClockwise)
        {
            pdfEditor.UpdateDocLayout();
            int rotate = (int)pdfEditor.Document.Pages[pageIndex].Rotation;
            if (isClockwise)
            {
                rotate += 1;
                if (rotate > 3)
                {
                    rotate = 0;
                }
            }
            else
            {
                rotate -= 1;
                if (rotate < 0)
                {
                    rotate = 3;
                }
            }
            return (PDFConverter.Pdf.Enums.PageRotate)rotate;
        }

        /// <summary>
        /// Drag source captured by MouseMoveHandle and consumed by MouseUPHandle; the first
        /// selected item seen while the button is held is kept until a drop clears it.
        /// </summary>
        private PDFPageInfoModel Data;
        private void MouseMoveHandle(MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                ListBox listBox = args.Source as ListBox;
                if (listBox != null)
                {
                    PDFPageInfoModel pDFPageInfo = listBox.SelectedItem as PDFPageInfoModel;
                    if (pDFPageInfo != null)
                    {
                        if (Data == null)
                        {
                            Data = pDFPageInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only once the left button is up, and finds the item under the pointer through the
        /// DataContext of the element that was hit. Drop ignores a null source, so a release
        /// without a prior drag changes nothing, and Data is reset whenever a target item is found.
        /// </summary>
        private void MouseUPHandle(MouseEventArgs mouseEvent)
        {
            if (mouseEvent.LeftButton != MouseButtonState.Pressed)
            {
                var targetElement = mouseEvent.OriginalSource as FrameworkElement;
                if (targetElement != null)
                {
                    var targetItem = targetElement.DataContext as PDFPageInfoModel;
                    if (targetItem != null)
                    {
                        Drop(Data, targetItem);
                        Data = null;
                    }
                }
            }



        }

        /// <summary>
        /// Handles a WPF drag-and-drop that carries a PDFPageInfoModel payload; unlike the mouse
        /// path, it leaves Data untouched.
        /// </summary>
        private void DropHandle(DragEventArgs args)
        {
            var data = args.Data.GetData(typeof(PDFPageInfoModel)) as PDFPageInfoModel;
            if (data != null)
            {
                FrameworkElement targetElement = args.OriginalSource as FrameworkElement;
                if (targetElement != null)
                {
                    var targetItem = targetElement.DataContext as PDFPageInfoModel;
                    if (targetItem != null)
                    {
                        Drop(data, targetItem);

                    }
                }
            }
        }



        /// <summary>
        /// `source` is the drop target. The moved item is inserted using the target's 1-based
        /// position as a list index, then the original is removed. When moving toward the front the
        /// original has shifted one right, so its old position s is the index; otherwise s-1 is.
        /// From 5 onto 2, the item is inserted at index 2 and index 5 is removed, ending at
        /// position 3. From 2 onto 5, it is inserted at index 5 and index 1 is removed, ending at
        /// position 5.
        /// </summary>
        private void Drop(PDFPageInfoModel data, PDFPageInfoModel source)
        {

            if (data == null || source == null)
            {
                return;
            }
            int targetIndex = source.PageCount;

            int sourceIndex = data.PageCount;
            if (targetIndex == sourceIndex)
            {
                return;
            }

            pdfPageInfos.Insert(targetIndex, data);
            ResetPageIndex();
            if (sourceIndex > targetIndex)
            {
                PdfPageInfos.RemoveAt(sourceIndex);
            }
            else
            {
                PdfPageInfos.RemoveAt(sourceIndex - 1);
            }
            // The transaction gets the source's 0-based index and the target's 1-based position as
            // it is.
            PageIndexChangedTransaction transaction = new PageIndexChangedTransaction(sourceIndex - 1, targetIndex);
            pdfEditor.PushTransaction(transaction);


            ResetPageIndex();


            IsDragging = false;
        }

        /// <summary>
        /// Writes 1-based positions in list order. It runs after every structural change because
        /// the move, insert and delete code read PageCount as the current position.
        /// </summary>
        private void ResetPageIndex()
        {
            for (int i = 0; i < PdfPageInfos.Count; i++)
            {
                PdfPageInfos[i].PageCount = i + 1;
            }
        }



        /// <summary>
        /// If the model already has an image, this only raises a PageImage notification on this
        /// view model. Otherwise it renders a thumbnail at a third of the page size on a worker
        /// thread (612 by 792 gives 204 by 264) and assigns it on the UI thread. Errors are written
        /// to the console.
        /// </summary>
        private async void ListBoxItemLoaded(PDFPageInfoModel pageInfo)
        {

            if (disposed || pageInfo?.PDFDocument == null)
                return;

            if (pageInfo.PageImage != null)
            {
                OnPropertyChanged("PageImage");
            }
            else
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // Disposal and the document's state are checked here and again before
                        // assigning, since either can change while the worker thread runs.
                        if (disposed || pageInfo.PDFDocument == null || pageInfo.PDFDocument.IsDisposed)
                            return;

                        // Looks the page up by its current position, not its load-time number.
                        var page = pageInfo.PDFDocument.Pages[pageInfo.PageCount - 1];
                        var image = page.GetThumbnailBitmapSource((int)page.Width / 3, (int)page.Height / 3);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (!disposed && pageInfo.PDFDocument != null && !pageInfo.PDFDocument.IsDisposed)
                            {
                                pageInfo.PageImage = image;
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                });
            }




        }

        /// <summary>
        /// Assigns without comparing the old and new values, so a notification fires even for an
        /// equal value; the property name comes from the caller. Returns false only when the
        /// assignment or a PropertyChanged handler throws.
        /// </summary>
        private bool SetValue<TProperty>(ref TProperty property, TProperty value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            try
            {
                property = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Reloads the editor's page by its load-time PageIndex and renders a full image for it.
        /// The display size is set to a third of the rendered image's width and height. The editor
        /// must already be set by Loaded.
        /// </summary>
        public void LoadedOnePage(PDFPageInfoModel model)
        {
            pdfEditor.Document.Pages[model.PageIndex - 1].ReloadPage();
            model.PageImage = null;
            model.PDFDocument = pdfEditor.Document;
            model.PageImage = model.PDFDocument.Pages[model.PageIndex - 1].RenderImage();
            model.ImageWidth = model.PageImage.Width / 3d;
            model.ImageHeight = model.PageImage.Height / 3d;
        }

        /// <summary>
        /// Cancels any earlier load and keeps the editor and its document. On a worker thread it
        /// then clears the list and adds one model per page through synchronous dispatcher calls.
        /// Each model starts with PageIndex and PageCount equal to the 1-based page number, and a
        /// display size a third of the page's. Images are not rendered here; ListBoxItemLoaded does
        /// that per item.
        /// </summary>
        public async void Loaded(PdfEditor pdfEditor)
        {
            if (disposed)
                return;

            // 取消之前的加载任务
            loadTokenSource?.Cancel();
            loadTokenSource?.Dispose();
            loadTokenSource = new CancellationTokenSource();

            this.pdfEditor = pdfEditor;
            pdfDocument = pdfEditor.Document;

            // 保存当前文档的引用
            var currentDocument = pdfDocument;
            // The loop uses the document captured above, so a later Loaded that swaps pdfDocument
            // does not redirect it.
            var token = loadTokenSource.Token;

            try
            {
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 清空之前的数据
                        ClearPageInfos();
                    });

                    try
                    {
                        for (int i = 0; i < currentDocument.Pages.Count; i++)
                        {
                            // 检查是否被取消或已释放
                            if (token.IsCancellationRequested || disposed || currentDocument.IsDisposed)
                                break;

                            // Invoke is synchronous, so the lambda reads the current value of i.
                            // Cancellation and disposal are checked again inside because they can
                            // change while the call waits for the UI thread.
                            Application.Current?.Dispatcher.Invoke(() =>
                            {
                                if (token.IsCancellationRequested || disposed || currentDocument.IsDisposed)
                                    return;

                                PdfPageInfos.Add(new PDFPageInfoModel()
                                {
                                    PDFDocument = currentDocument,
                                    PageIndex = i + 1,
                                    PageCount = i + 1,
                                    ImageHeight = currentDocument.Pages[i].Height / 3,
                                    ImageWidth = currentDocument.Pages[i].Width / 3
                                });
                            });
                        }
                    }
                    catch
                    {
                    }
                }, token);
            }
            catch (OperationCanceledException)
            {
                // 正常取消，不需要处理
            }
        }

        /// <summary>
        /// Setting disposed first makes running loads and thumbnail renders stop at their next
        /// check, and a second call returns at once. The timer and counter are stopped and released
        /// if present, then Reset drops the list and the editor.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;

            // 取消所有后台任务
            CancelLoad();

            dispatcherTimer?.Stop();
            dispatcherTimer = null;

            ramCounter?.Dispose();
            ramCounter = null;

            tasks.Clear();

            Reset();
        }
        /// <summary>
        /// Leaves the view model reusable: a later Loaded starts fresh, because CancelLoad nulls
        /// the token source.
        /// </summary>
        public void Reset()
        {
            CancelLoad();
            Data = null;
            // 清空页面信息
            ClearPageInfos();

            pdfEditor = null;
            pdfDocument = null;
        }

        private void CancelLoad()
        {
            loadTokenSource?.Cancel();
            loadTokenSource?.Dispose();
            loadTokenSource = null;
        }

        /// <summary>
        /// Each model is cleared before the list is emptied, so models still referenced elsewhere
        /// no longer hold images or documents.
        /// </summary>
        private void ClearPageInfos()
        {
            foreach (var pageInfo in PdfPageInfos)
            {
                pageInfo.Clear();
            }
            PdfPageInfos.Clear();
        }

    }

}
