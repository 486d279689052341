// Stand-in for the outside library MdXaml, which no registry serves: MarkdownScrollViewer shows
// its Markdown text as a FlowDocument, laid out by Markdown.Transform.
using System.Windows;
using System.Windows.Controls;

namespace MdXaml
{
    public class MarkdownScrollViewer : FlowDocumentScrollViewer
    {
        public static readonly DependencyProperty MarkdownProperty = DependencyProperty.Register(
            nameof(Markdown), typeof(string), typeof(MarkdownScrollViewer),
            new PropertyMetadata(null, (d, e) => ((MarkdownScrollViewer)d).Document = new Markdown().Transform((string)e.NewValue)));

        public MarkdownScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new Markdown().Transform(null);
        }

        public string Markdown
        {
            get => (string)GetValue(MarkdownProperty);
            set => SetValue(MarkdownProperty, value);
        }
    }
}
