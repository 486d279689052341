using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.EditTools;

namespace PDFConverter.Pdf.Wpf.Plugins
{
    /// <summary>
    /// Text selection while the editor has no edit tool: its <see cref="TextAreaEditTool"/> selects the text dragged over,
    /// for copying and for the highlight/underline commands. Also names the fonts text can be written in.
    /// </summary>
    public class PdfOneEditPlugin : PdfEditorPlugin
    {
        public TextAreaEditToolV4 TextAreaEditTool { get; } = new TextAreaEditToolV4();

        /// <summary>The family names of the fonts installed, in English where the font has one.</summary>
        public IEnumerable<string> GetFontFamilys()
        {
            var english = XmlLanguage.GetLanguage("en-us");
            return Fonts.SystemFontFamilies
                .Select(f => f.FamilyNames.TryGetValue(english, out var name) ? name : f.Source)
                .Distinct()
                .OrderBy(n => n)
                .ToList();
        }

        protected override void OnAttached() => TextAreaEditTool.PdfEditor = PdfEditor;

        protected override void OnDetaching() => TextAreaEditTool.Reset();

        public override void Reset() => TextAreaEditTool.Reset();

        public override void OnMouseDown(int pageIndex, FS_POINTF point) => TextAreaEditTool.OnMouseDown(pageIndex, point);

        public override void OnMouseMove(int pageIndex, FS_POINTF point) => TextAreaEditTool.OnMouseMove(pageIndex, point);

        public override void OnMouseUp(int pageIndex, FS_POINTF point) => TextAreaEditTool.OnMouseUp(pageIndex, point);
    }
}
