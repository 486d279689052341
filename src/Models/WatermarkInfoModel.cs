/*
 * Observable settings for a watermark: text, font, colour, style flags, dock position, angle,
 * transparency, scale, offsets, spacing and page range, plus a generated image path. Each setter
 * stores its value and raises PropertyChanged every time, even when the value is unchanged. The
 * font is held as a System.Drawing.FontFamily, which Json.NET skips. It travels in JSON through
 * FontFamilyString, which maps a name back to an installed family.
 */
using Newtonsoft.Json;
using PDFConverter.Controls.Print;
using PDFConverter.Tool.Utils;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using CommunityToolkit.Mvvm.ComponentModel;


namespace PDFConverter.Models
{
    public class WatermarkInfoModel : ObservableObject
    {
        private string _imageSource;
        private string _watermarkText;
        private System.Drawing.FontFamily _fontFamily;
        private float _fontSize;
        private SolidColorBrush _fontColor;
        private bool _isBold, _isItalic, _isUnderLine;
        private XWatermarkDock _xWatermarkDock;
        private float _angle;
        private int _transparency;
        private int _proportion;
        private int _horizontalOffset;
        private int _verticalOffset;
        private int _lineSpacing;
        private int _charSpacing;
        private XPageRange _xpageRange;
        private string _pageRange;

        public WatermarkInfoModel()
        {
            // Both offsets default to 10, the dock to centred and the page range to all pages;
            // other numbers start at 0, and text, font, colour and PageRange start null.
            _horizontalOffset = 10;
            _verticalOffset = 10;
            _xWatermarkDock = XWatermarkDock.MiddleCenter;
            _xpageRange = XPageRange.All;
            // Each instance gets its own path in a PDFConvert subfolder of the ApplicationData
            // folder, named by a new GUID in the hyphen-free "n" format (32 hex digits) plus
            // ".png"; the folder is not created here.
            ImageSource = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "PDFConvert"), Guid.NewGuid().ToString("n") + ".png");
        }

        public string ImageSource
        {
            get
            {
                return (this._imageSource);
            }
            set
            {
                this._imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public string WatermarkText
        {
            get { return _watermarkText; }

            set
            {
                this._watermarkText = value;
                OnPropertyChanged(nameof(WatermarkText));
            }
        }
        /// <summary>
        /// System.Drawing.FontFamily is left out of JSON; FontFamilyString carries the font
        /// instead.
        /// </summary>
        [JsonIgnore]
        public System.Drawing.FontFamily FontFamily
        {
            get
            {
                return (this._fontFamily);
            }
            set
            {
                this._fontFamily = value;
                OnPropertyChanged(nameof(FontFamily));
            }
        }
        public string FontFamilyString
        {
            get { return FontFamily.Name; }
            set
            {
                // Looks for an exact family name among installed fonts. When none matches, it
                // falls back to the first installed family whose name contains "YaHei", which is
                // null if no such font is installed.
                var family = System.Drawing.FontFamily.Families.FirstOrDefault(x => x.Name == value);
                if (family == null)
                {
                    FontFamily = System.Drawing.FontFamily.Families.FirstOrDefault(x => x.Name.Contains("YaHei"));
                    return;
                }
                FontFamily = family;
            }
        }

        public float FontSzie
        {
            get { return _fontSize; }
            set

            {
                this._fontSize = value;
                OnPropertyChanged(nameof(FontSzie));
            }
        }
        public SolidColorBrush FontColor
        {
            get { return _fontColor; }
            set
            {
                this._fontColor = value;
                OnPropertyChanged(nameof(FontColor));
            }
        }

        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                this._isBold = value;
                OnPropertyChanged(nameof(IsBold));
            }
        }
        public bool IsItalic
        {
            get
            {
                return _isItalic;
            }
            set
            {
                this._isItalic = value;
                OnPropertyChanged(nameof(IsItalic));

            }

        }
        public bool IsUnderline
        {
            get { return _isUnderLine; }
            set
            {
                this._isUnderLine = value;
                OnPropertyChanged(nameof(IsUnderline));
            }
        }
        public XWatermarkDock XWatermarkDock
        {
            get{ return _xWatermarkDock; }
            set
            {
                this._xWatermarkDock = value;
                OnPropertyChanged(nameof(XWatermarkDock));
            }
        }

        public float Angle
        {
            get { return _angle; }
            set
            {
                this._angle = value;
                OnPropertyChanged(nameof(Angle));
            }
        }
        /// <summary>
        /// No range is enforced on this or the other integer settings; each value is stored exactly
        /// as given.
        /// </summary>
        public int Transparency
        {
            get { return _transparency; }
            set
            {
                this._transparency = value;
                OnPropertyChanged(nameof(Transparency));
            }
        }
        public int Proportion
        {
            get { return _proportion; }
            set
            {
                this._proportion = value;
                OnPropertyChanged(nameof(Proportion));
            }
        }
        public int HorizontalOffset
        {
            get{ return _horizontalOffset; }
            set
            {
                this._horizontalOffset = value;
                OnPropertyChanged(nameof(HorizontalOffset));
            }
        }
        public int VerticalOffset
        {
            get { return _verticalOffset; }
            set
            {
                this._verticalOffset = value;
                OnPropertyChanged(nameof(VerticalOffset));
            }
        }
        public int LineSpacing
        {
            get{ return _lineSpacing; }
            set
            {
                this._lineSpacing = value;
                OnPropertyChanged(nameof(LineSpacing));
            }
        }
        public int CharSpacing
        {
            get{ return _charSpacing; }
            set
            {
                this._charSpacing = value;
                OnPropertyChanged(nameof(CharSpacing));
            }
        }
        /// <summary>
        /// The page-range choice is stored apart from the free-text PageRange, and this model does
        /// not tie the two together.
        /// </summary>
        public XPageRange XPageRange
        {
            get{ return _xpageRange; }
            set
            {
                this._xpageRange = value;
                OnPropertyChanged(nameof(XPageRange));
            }
        }

        /// <summary>
        /// The free-text page range is stored as given; it is not parsed or validated here.
        /// </summary>
        public string PageRange
        {
            get { return _pageRange; }
            set
            {
                this._pageRange = value;
                OnPropertyChanged(nameof(PageRange));
            }
        }
    }
}
