// Stand-in for the outside library GlobalConfig (see GlobalConfig.cs): one row of a PDF file list,
// with the members its callers fill, bind and read.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GlobalConfig
{
    public class PdfFileDetail : INotifyPropertyChanged
    {
        private string _filePath;
        private string _fileName;
        private string _fileSize;
        private int _totalPages;
        private bool _isChecked = true;
        private float _progress;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FilePath { get => _filePath; set => Set(ref _filePath, value); }

        public string FileName { get => _fileName; set => Set(ref _fileName, value); }

        /// <summary>
        /// The size as shown, e.g. "1.2 MB".
        /// </summary>
        public string FileSize { get => _fileSize; set => Set(ref _fileSize, value); }

        public int TotalPages { get => _totalPages; set => Set(ref _totalPages, value); }

        public bool IsChecked { get => _isChecked; set => Set(ref _isChecked, value); }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public float Progress { get => _progress; set => Set(ref _progress, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
