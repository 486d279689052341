using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.AI;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.ViewModel.Translating
{
    /// <summary>
    /// Translates the text selected in the editor, or a whole file, through OpenAIChatProvider and
    /// shows the translation or the reason there is none.
    /// </summary>
    public class TranslationPanelViewModel : ObservableObject
    {
        private string _sourceText;
        private string _result;
        private string _fileName;
        private int _pageCount;
        private bool _isBusy;

        public string TargetLanguage { get; set; } = "zh";

        public string SourceText
        {
            get => _sourceText;
            private set => SetProperty(ref _sourceText, value);
        }

        public string Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        public string FileName
        {
            get => _fileName;
            private set => SetProperty(ref _fileName, value);
        }

        public int PageCount
        {
            get => _pageCount;
            private set => SetProperty(ref _pageCount, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        /// <summary>Translates the given text; blank text clears the panel.</summary>
        public void SetText(string text)
        {
            SourceText = text;
            if (string.IsNullOrWhiteSpace(text))
            {
                Result = string.Empty;
                return;
            }
            _ = TranslateAsync(text, null);
        }

        /// <summary>Translates the whole file.</summary>
        public Task TranslateFileAsync(string filePath, int pageCount)
        {
            FileName = Path.GetFileName(filePath);
            PageCount = pageCount;
            return TranslateAsync(null, filePath);
        }

        private async Task TranslateAsync(string text, string filePath)
        {
            IsBusy = true;
            try
            {
                var result = await OpenAIChatProvider.TranslateAsync(text, filePath, TargetLanguage);
                // A later request may have replaced the text meanwhile; its own answer wins.
                if (text == null || text == SourceText)
                {
                    Result = result.Succeeded ? result.Content : result.ErrorMessage;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
