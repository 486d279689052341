using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.EditTools;
using PDFConverter.Pdf.Wpf.Events;
using PDFConverter.Pdf.Wpf.Models;
using PDFConverter.Pdf.Wpf.PdfEdit;

namespace PDFConverter.EditorEditTools
{
    /// <summary>
    /// The editor's text and image tool. A press and drag selects page text (as <see cref="TextAreaEditToolV4"/>); with
    /// <see cref="CanAddNewTextArea"/> a click opens a new text area there, whose text is written into the page in the
    /// caret's font settings when it is left; with <see cref="CanAddNewImage"/> a click asks for an image file and places
    /// it there. Pasted text and images go into the page as well.
    /// </summary>
    public class TextAndImageEditTool : TextAreaEditToolV4
    {
        private const float Margin = 36;
        private TextBox _box;
        private Canvas _overlay;
        private int _boxPage = -1;
        private FS_POINTF _boxPoint;
        private TextSettings _settings = new TextSettings { FillColor = new FS_COLOR(0, 0, 0) };
        private float? _lineSpacing = 1.2f;

        public bool CanAddNewTextArea { get; set; }

        public bool CanAddNewImage { get; set; }

        /// <summary>A text area opened or its caret moved.</summary>
        public event EventHandler CaretPosChanged;

        public override void OnMouseDown(int pageIndex, FS_POINTF point)
        {
            if (!CanAddNewTextArea && !CanAddNewImage)
            {
                base.OnMouseDown(pageIndex, point);
            }
        }

        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            if (CanAddNewTextArea)
            {
                OpenTextArea(pageIndex, point);
            }
            else if (CanAddNewImage)
            {
                var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff" };
                if (dialog.ShowDialog() == true)
                {
                    PlaceImage(pageIndex, new BitmapImage(new Uri(dialog.FileName)), point);
                }
            }
            else
            {
                base.OnMouseUp(pageIndex, point);
            }
        }

        /// <summary>The font settings at the caret of the open text area; false with none open.</summary>
        public bool TryGetCaretFontInfo(out TextSettings settings)
        {
            settings = _box == null ? null : Copy(_settings);
            return settings != null;
        }

        public bool TryGetCaretLineSpacing(out float? lineSpacing)
        {
            lineSpacing = _box == null ? null : _lineSpacing;
            return _box != null;
        }

        public bool TryGetCaretTextInfo(out TextSettings settings, out float? lineSpacing)
        {
            TryGetCaretLineSpacing(out lineSpacing);
            return TryGetCaretFontInfo(out settings);
        }

        /// <summary>Takes the members of <paramref name="settings"/> that are set into the open text area's font.</summary>
        public void ChangeSelectionTextFont(TextSettings settings)
        {
            _settings.FontName = settings.FontName ?? _settings.FontName;
            _settings.FontSize = settings.FontSize ?? _settings.FontSize;
            _settings.CharSpacing = settings.CharSpacing ?? _settings.CharSpacing;
            _settings.IsBold = settings.IsBold ?? _settings.IsBold;
            _settings.IsItalic = settings.IsItalic ?? _settings.IsItalic;
            if (settings.FillColor != default(FS_COLOR))
            {
                _settings.FillColor = settings.FillColor;
            }
            StyleBox();
        }

        /// <summary>Line spacing of the open text area, as a multiple of the font size.</summary>
        public void ChangeLineSpacing(float lineSpacing)
        {
            _lineSpacing = lineSpacing;
        }

        /// <summary>Drops the open text area and the selection; with <paramref name="all"/> the pages' text is read again too.</summary>
        public void ClearPageTextAreasCache(bool all)
        {
            CloseTextArea(false);
            ClearSelection();
            if (all && PdfEditor?.Document != null)
            {
                foreach (var page in PdfEditor.Document.Pages)
                {
                    page.ReloadPage();
                }
            }
        }

        /// <summary>Shows the pages again as their content now is.</summary>
        public void UpdatePageTextAreasCache() => PdfEditor?.ClearRenderBuffer();

        public void OnPagesDeleted(PagesDeletedEventArgs e) => ClearPageTextAreasCache(false);

        /// <summary>Pastes into the open text area, else writes the text at the top left of the current page.</summary>
        public void PasteText(string text)
        {
            if (string.IsNullOrEmpty(text) || PdfEditor?.Document == null)
            {
                return;
            }
            if (_box != null)
            {
                _box.SelectedText = text;
                return;
            }
            var page = PdfEditor.Document.Pages[PdfEditor.CurrentIndex];
            WriteText(PdfEditor.CurrentIndex, new FS_POINTF(Margin, page.Height - Margin), text);
        }

        /// <summary>Places the image on the clipboard in the middle of the page at <paramref name="pageIndex"/>.</summary>
        public void PatseImage(int pageIndex)
        {
            if (Clipboard.ContainsImage())
            {
                PlaceImage(pageIndex, Clipboard.GetImage(), null);
            }
        }

        /// <summary>Places each image file in the middle of the page at <paramref name="pageIndex"/>, one over the other.</summary>
        public void PatseImages(int pageIndex, IEnumerable<string> files)
        {
            foreach (var file in files.Where(File.Exists))
            {
                PlaceImage(pageIndex, new BitmapImage(new Uri(Path.GetFullPath(file))), null);
            }
        }

        public override void Reset()
        {
            CloseTextArea(false);
            base.Reset();
        }

        private void PlaceImage(int pageIndex, BitmapSource source, FS_POINTF? at)
        {
            var page = PdfEditor?.Document?.Pages[pageIndex];
            if (page == null || source == null)
            {
                return;
            }
            using var bitmap = ToBitmap(source);
            double width = bitmap.Width * 72d / 96;
            double height = bitmap.Height * 72d / 96;
            double fit = Math.Min(1, Math.Min((page.Width - 2 * Margin) / width, (page.Height - 2 * Margin) / height));
            width *= fit;
            height *= fit;
            var left = at?.x ?? (float)((page.Width - width) / 2);
            var top = at?.y ?? (float)((page.Height + height) / 2);
            page.AddImage(bitmap, new FS_RECTF(left, top, (float)(left + width), (float)(top - height)));
            PdfEditor.InvalidatePage(pageIndex);
        }

        private static System.Drawing.Bitmap ToBitmap(BitmapSource source)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            using var image = new System.Drawing.Bitmap(stream);
            return new System.Drawing.Bitmap(image);
        }

        private void OpenTextArea(int pageIndex, FS_POINTF point)
        {
            CloseTextArea(true);
            if (PdfEditor == null)
            {
                return;
            }
            _settings.FontSize ??= PdfTextAreaV4.DefaultFontSize;
            _overlay = PdfEditor.GetPageOverlay(pageIndex);
            _boxPage = pageIndex;
            _boxPoint = point;
            var at = PdfEditor.PageToView(pageIndex, point);
            _box = new TextBox { MinWidth = 120, AcceptsReturn = true, BorderBrush = Brushes.DodgerBlue };
            Canvas.SetLeft(_box, at.X);
            Canvas.SetTop(_box, at.Y);
            _box.SelectionChanged += (s, e) => CaretPosChanged?.Invoke(this, EventArgs.Empty);
            _box.LostKeyboardFocus += (s, e) => CloseTextArea(true);
            StyleBox();
            _overlay.Children.Add(_box);
            _box.Focus();
            CaretPosChanged?.Invoke(this, EventArgs.Empty);
        }

        private void StyleBox()
        {
            if (_box == null || PdfEditor == null)
            {
                return;
            }
            float size = _settings.FontSize ?? PdfTextAreaV4.DefaultFontSize;
            var a = PdfEditor.PageToView(_boxPage, _boxPoint);
            var b = PdfEditor.PageToView(_boxPage, new FS_POINTF(_boxPoint.x, _boxPoint.y - size));
            _box.FontSize = Math.Max(4, Math.Abs(b.Y - a.Y));
            _box.FontWeight = _settings.IsBold == true ? FontWeights.Bold : FontWeights.Normal;
            _box.FontStyle = _settings.IsItalic == true ? FontStyles.Italic : FontStyles.Normal;
            var c = _settings.FillColor;
            _box.Foreground = new SolidColorBrush(Color.FromArgb((byte)c.A, (byte)c.R, (byte)c.G, (byte)c.B));
        }

        private void CloseTextArea(bool write)
        {
            var box = _box;
            if (box == null)
            {
                return;
            }
            _box = null;
            _overlay?.Children.Remove(box);
            _overlay = null;
            if (write && !string.IsNullOrEmpty(box.Text))
            {
                WriteText(_boxPage, _boxPoint, box.Text);
            }
        }

        /// <summary>
        /// Writes the lines of <paramref name="text"/> from <paramref name="topLeft"/> down in the current settings (the
        /// char spacing is kept but not written: PDFium 158 exports no FPDFTextObj_SetCharSpacing).
        /// </summary>
        private void WriteText(int pageIndex, FS_POINTF topLeft, string text)
        {
            var page = PdfEditor.Document.Pages[pageIndex];
            float size = _settings.FontSize ?? PdfTextAreaV4.DefaultFontSize;
            float y = topLeft.y - size;
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                page.AddText(line, topLeft.x, y, size, _settings.FillColor, _settings.FontName, _settings.IsBold == true, _settings.IsItalic == true);
                y -= size * (_lineSpacing ?? 1.2f);
            }
            PdfEditor.InvalidatePage(pageIndex);
        }

        private static TextSettings Copy(TextSettings s) => new TextSettings
        {
            FontName = s.FontName,
            FontSize = s.FontSize,
            CharSpacing = s.CharSpacing,
            IsBold = s.IsBold,
            IsItalic = s.IsItalic,
            FillColor = s.FillColor,
        };
    }
}
