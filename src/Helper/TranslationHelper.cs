using PDFConverter.ViewModel.Translating;
using PDFConverter.Views;
using System.Windows;

namespace PDFConverter.Helper
{
    public static class TranslationHelper
    {
        /// <summary>
        /// Opens the full-text translation window for the file and starts translating it.
        /// </summary>
        public static void ShowFullTextTranslation(string filePath, int pageCount)
        {
            var viewModel = new TranslationPanelViewModel();
            var window = new FullTextTranslateWindow
            {
                DataContext = viewModel,
                Owner = Application.Current?.MainWindow,
            };
            _ = viewModel.TranslateFileAsync(filePath, pageCount);
            window.ShowDialog();
        }
    }
}
