/*
 * Observable record for one document in a conversion list, holding the input and output names and
 * paths, the conversion type, and status flags with a progress value for views to bind to. Each
 * instance gets a sequential ID from a static counter, and the save path and progress text are
 * computed from other properties on each read.
 */
using PDFConverter.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.Helper;

namespace PDFConverter.Models
{
    public class DocumentInfoModel : ObservableObject
    {
        private string _name;
        private string _path;
        private string _extension;
        private string _inputFullPath;
        private string _savePath;
        private string _saveExtension;
        private ConvertType _converteType;
        private bool isConverting;
        private bool isConvertOK;
        /// <summary>
        /// 文件转换进度 
        /// </summary>
        private float convertProgress;
        /// <summary>
        /// 是否转换失败
        /// </summary>
        private bool isConvertFail;
        /// <summary>
        /// 进度转换失败信息
        /// </summary>
        private string convertFailInfo;
        /// <summary>
        /// Shared by all instances; the constructor takes its current value and then increments it,
        /// so the first instance gets ID 0 and the next gets 1.
        /// </summary>
        public static int IDIterator;
        public int ID { get; private set; }
        public DocumentInfoModel()
        {
            ID = IDIterator++;
        }
        /// <summary>
        /// 文件名
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }

        /// <summary>
        /// 文件目录
        /// </summary>
        public string Path
        {
            get => _path;
            set => SetProperty(ref _path, value, nameof(Path));
        }

        /// <summary>
        /// 文件扩展名 .doc等
        /// </summary>
        public string Extension
        {
            get => _extension;
            set => SetProperty(ref _extension, value, nameof(Extension));
        }

        /// <summary>
        /// 完整的文件名 D:\Work\JSPrint\测试文件\XPS测试_1.pdf
        /// </summary>
        public string InputFullPath
        {
            get => _inputFullPath;
            // Set independently of Name, Path and Extension; nothing in this class keeps these
            // values consistent with one another.
            set => SetProperty(ref _inputFullPath, value, nameof(InputFullPath));
        }

        /// <summary>
        /// 文件保存目录
        /// </summary>
        public string SavePath
        {
            get => _savePath;
            set => SetProperty(ref _savePath, value, nameof(SavePath));
        }

        /// <summary>
        /// 保存文件扩展名 .pdf等
        /// </summary>
        public string SaveExtension
        {
            get => _saveExtension;
            // SaveFullPath adds its own dot before this value: SavePath D:\out, Name a and
            // SaveExtension pdf give D:\out\a.pdf, which is then passed through
            // FileNameCheckHelper.GetNewPathForDupes and the result returned.
            set => SetProperty(ref _saveExtension, value, nameof(SaveExtension));
        }

        /// <summary>
        /// 保存文件的完整路径（目录+文件名+扩展名）
        /// </summary>
        public string SaveFullPath => FileNameCheckHelper.GetNewPathForDupes(SavePath + "\\" + Name + "." + SaveExtension);

        /// <summary>
        /// 转换类型
        /// </summary>
        public ConvertType ConverteType
        {
            get => _converteType;
            set => SetProperty(ref _converteType, value, nameof(ConverteType));
        }
        /// <summary>
        /// 正在转换
        /// </summary>
        public bool IsConverting
        {
            get => isConverting;
            set => SetProperty(ref isConverting, value, nameof(IsConverting));
        }

        /// <summary>
        /// 是否转换成功
        /// </summary>
        public bool IsConvertOK
        {
            get => isConvertOK;
            set => SetProperty(ref isConvertOK, value, nameof(IsConvertOK));
        }

        /// <summary>
        /// 文件转换进度 
        /// </summary>
        public float ConvertProgress
        {
            get => convertProgress;
            set
            {
                // SetProperty returns true only when the value actually changed, so the formatted
                // text is announced again only in that case.
                if (SetProperty(ref convertProgress, value, nameof(ConvertProgress)))
                {
                    OnPropertyChanged(nameof(ConvertProgressFormat));
                }
            }
        }

        /// <summary>
        /// Treats progress as a fraction: 0.456 becomes 45.6 and is rounded to "46", and 1 gives
        /// "100".
        /// </summary>
        public string ConvertProgressFormat => (ConvertProgress * 100).ToString("0");

        /// <summary>
        /// 是否转换失败
        /// </summary>
        public bool IsConvertFail
        {
            get => isConvertFail;
            set => SetProperty(ref isConvertFail, value, nameof(IsConvertFail));
        }

        /// <summary>
        /// 进度转换失败信息
        /// </summary>
        public string ConvertFailInfo
        {
            get => convertFailInfo;
            set => SetProperty(ref convertFailInfo, value, nameof(ConvertFailInfo));
        }
    }
}
