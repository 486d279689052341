/*
 * Checks the converter page rules that load without WPF. It covers how a ToPDFConvertTaskModel's
 * load and execute states decide whether it may start, be deleted, be retried or be prepared
 * again, and how it reacts when its source file is deleted. It also checks how MainViewModel maps
 * a conversion type to a page index and a radio button's text to a selection, and when the limit
 * toast lets a user go on. Each task test writes its own temp source file and disposes the task in
 * finally, so the task is released even when an assertion fails.
 */
using System.IO;
using PDFConverter.Enums;
using PDFConverter.Models;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using Xunit;

namespace PDFConverter.Tests
{
    // The converter pages' rules that load under Mono. The pages themselves (ConvertViewModelBase and every page view
    // model, PdfActionTaskModel) hold WPF fields (DragEventArgs commands) and can't load here.
    public class PageModelTests
    {
        [Fact]
        public void TaskStartsRetriesAndReprepareByItsState()
        {
            // Only the file's existence is asserted on, so its text is a single character.
            var source = TestPdf.TempPath(".docx");
            File.WriteAllText(source, "x");
            var task = new ToPDFConvertTaskModel(source);
            try
            {
                Assert.Equal(LoadState.Loaded, task.LoadState);
                Assert.True(task.CanBeStarted());
                // Once queued by Wait, the task reports Waiting and can no longer be started.
                task.Wait();
                Assert.Equal(ExecuteState.Waiting, task.ExecuteState);
                Assert.False(task.CanBeStarted());

                // Setting ExecuteState directly puts the task in the running state. While it is
                // Executing it can't be deleted, and ReprepareIfNeed leaves it as it is.
                task.ExecuteState = ExecuteState.Executing;
                Assert.False(task.CanBeDeleted());
                task.ReprepareIfNeed();
                Assert.Equal(ExecuteState.Executing, task.ExecuteState);

                // a failed task may be retried; a changed setting prepares it again and drops its temp file
                task.ExecuteState = ExecuteState.Failed;
                Assert.True(task.CanBeRetried());
                // A real temp file is written so the asserts can see the setting change delete it
                // from disk as well as clear the path.
                task.TempFilePath = TestPdf.TempPath(".tmp");
                File.WriteAllText(task.TempFilePath, "t");
                // The path is kept first because re-preparing sets TempFilePath to null.
                var temp = task.TempFilePath;
                // Changing the page selection is the setting change that moves the Failed task
                // back to Prepared.
                task.SelectPageToConvert = "1-2";
                Assert.Equal(ExecuteState.Prepared, task.ExecuteState);
                Assert.False(File.Exists(temp));
                Assert.Null(task.TempFilePath);

                // without its source a task neither starts nor retries
                File.Delete(source);
                // The task is Prepared at this point, yet with its source gone CanBeStarted is
                // false.
                Assert.False(task.CanBeStarted());
                task.ExecuteState = ExecuteState.Failed;
                Assert.False(task.CanBeRetried());
            }
            finally
            {
                task.Dispose();
                // File.Delete doesn't throw for a file that is already gone, so this cleanup is
                // harmless after the delete above.
                File.Delete(source);
            }
        }

        // The task watches its source: once it is gone the list shows the task as failed to load, unless it has finished.
        [Fact]
        public void DeletedSourceFailsAnUnfinishedTaskOnly()
        {
            var pending = TestPdf.TempPath(".docx");
            var done = TestPdf.TempPath(".docx");
            File.WriteAllText(pending, "x");
            File.WriteAllText(done, "x");
            var task = new ToPDFConvertTaskModel(pending);
            // This task is already Succeed when its source goes away, so it should keep LoadState
            // Loaded.
            var finished = new ToPDFConvertTaskModel(done) { ExecuteState = ExecuteState.Succeed };
            try
            {
                File.Delete(pending);
                File.Delete(done);
                // The failure arrives asynchronously. The loop polls every 50 ms for up to 100
                // tries, about 5 seconds, and stops as soon as the state is Failed.
                for (int i = 0; i < 100 && task.LoadState != LoadState.Failed; i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Equal(LoadState.Failed, task.LoadState);
                // A failed load also carries a reason text.
                Assert.False(string.IsNullOrEmpty(task.ExecuteFailedReason));
                // This is checked only after the pending task has failed, so the finished task has
                // had at least as long to react.
                Assert.Equal(LoadState.Loaded, finished.LoadState);
            }
            finally
            {
                task.Dispose();
                finished.Dispose();
            }
        }

        [Fact]
        public void ConversionTypeOpensItsPageAndRadioButtonsSelectByIndex()
        {
            // Each type with its own page maps to a tab index from 0 to 4, while PDFPrint has no
            // page and gets -1.
            Assert.Equal(0, MainViewModel.PageIndexOf(ConvertType.Word2PDF));
            Assert.Equal(1, MainViewModel.PageIndexOf(ConvertType.PDF2Excel));
            Assert.Equal(2, MainViewModel.PageIndexOf(ConvertType.PDFSplit));
            Assert.Equal(3, MainViewModel.PageIndexOf(ConvertType.PDFEdit));
            Assert.Equal(4, MainViewModel.PageIndexOf(ConvertType.PDFPreview));
            Assert.Equal(-1, MainViewModel.PageIndexOf(ConvertType.PDFPrint));

            var main = new MainViewModel();
            // The command takes the index as text, like a radio button's parameter. "2" selects
            // page 2, and a non-number leaves the selection at 2.
            main.SelectPageCmd.Execute("2");
            Assert.Equal(2, main.SelectedIndex);
            main.SelectPageCmd.Execute("none");
            Assert.Equal(2, main.SelectedIndex);
        }

        [Fact]
        public void LimitToastLetsAFreeUserOnOnlyWhileFreeUsesAreLeft()
        {
            bool? closedWith = null;
            // With a limit of 3 and 1 use, RemainingUses is 3 - 1 = 2. Closed receives true when
            // the user continues and false when the toast is closed.
            var toast = new LimitToastViewModel { FreeUseLimit = 3, UseCount = 1, Closed = goOn => closedWith = goOn };
            Assert.Equal(2, toast.RemainingUses);
            Assert.True(toast.ContinueCommand.CanExecute(null));
            toast.ContinueCommand.Execute(null);
            Assert.True(closedWith);

            // With 5 uses against a limit of 3, RemainingUses shows 0 rather than 3 - 5 = -2, and
            // continuing is refused.
            toast.UseCount = 5;
            Assert.Equal(0, toast.RemainingUses);
            Assert.False(toast.CanContinue);
            Assert.False(toast.ContinueCommand.CanExecute(null));
            // Closing reports false to Closed even after an earlier continue reported true.
            toast.CloseCommand.Execute(null);
            Assert.False(closedWith);

            // The static rule returns true when its first flag is true, even with a count of 5 and
            // 0 uses left.
            Assert.True(LimitToastViewModel.IsContinueAllowed(true, 5, 0));
        }
    }
}
