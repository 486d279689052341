using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.ViewModel.Progress
{
    /// <summary>
    /// Progress of a page export (PdfPageExportViewModel): advances while the export runs and
    /// closes its window once the exported file is there.
    /// </summary>
    public partial class PdfPageEditPorgressViewModel : ObservableObject
    {
        [ObservableProperty]
        private int progress;

        public event Action CloseAction;

        public void GetAdvancingProgress(string destPath)
        {
            Task.Run(async () =>
            {
                while (!File.Exists(destPath))
                {
                    if (Progress < 99)
                    {
                        Progress++;
                    }
                    await Task.Delay(100);
                }
                Progress = 100;
                CloseAction?.Invoke();
            });
        }
    }
}
