// Stand-in for the outside library MdXaml (see MarkdownScrollViewer.cs): Markdown to FlowDocument,
// plainly. Blocks: headings (#), paragraphs, bullet and numbered lists, fenced code (```),
// quotes (>), rules (---). Inline: **bold**, *italic* / _italic_, `code`, [text](link).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MdXaml
{
    public class Markdown
    {
        private static readonly Regex Heading = new Regex(@"^(#{1,6})\s+(.*?)\s*#*\s*$");
        private static readonly Regex Bullet = new Regex(@"^\s*[-*+]\s+(.*)$");
        private static readonly Regex Numbered = new Regex(@"^\s*\d+[.)]\s+(.*)$");
        private static readonly Regex Rule = new Regex(@"^\s*([-*_])(\s*\1){2,}\s*$");
        private static readonly Regex Inline = new Regex(@"\*\*(?<b>.+?)\*\*|__(?<b>.+?)__|`(?<c>[^`]+)`|\[(?<t>[^\]]+)\]\((?<u>[^)\s]+)\)|\*(?<i>[^*\s][^*]*?)\*|\b_(?<i>[^_\s][^_]*?)_\b");

        public FlowDocument Transform(string text)
        {
            var document = new FlowDocument { PagePadding = new Thickness(4) };
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            var paragraph = new StringBuilder();
            List list = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                Match match;
                if (line.TrimStart().StartsWith("```", StringComparison.Ordinal))
                {
                    Flush(document, paragraph);
                    list = null;
                    var code = new StringBuilder();
                    for (i++; i < lines.Length && !lines[i].TrimStart().StartsWith("```", StringComparison.Ordinal); i++)
                        code.Append(code.Length > 0 ? "\n" : string.Empty).Append(lines[i]);
                    document.Blocks.Add(new Paragraph(new Run(code.ToString()))
                    {
                        FontFamily = new FontFamily("Consolas, Courier New"),
                        Background = Brushes.WhiteSmoke,
                        Padding = new Thickness(6),
                    });
                }
                else if (line.Trim().Length == 0)
                {
                    Flush(document, paragraph);
                    list = null;
                }
                else if ((match = Heading.Match(line)).Success)
                {
                    Flush(document, paragraph);
                    list = null;
                    var heading = new Paragraph { FontWeight = FontWeights.Bold, FontSize = 24 - 2 * match.Groups[1].Length };
                    AddInlines(heading.Inlines, match.Groups[2].Value);
                    document.Blocks.Add(heading);
                }
                else if (Rule.IsMatch(line))
                {
                    Flush(document, paragraph);
                    list = null;
                    document.Blocks.Add(new BlockUIContainer(new System.Windows.Controls.Separator()));
                }
                else if ((match = Bullet.Match(line)).Success || (match = Numbered.Match(line)).Success)
                {
                    Flush(document, paragraph);
                    TextMarkerStyle marker = Bullet.IsMatch(line) ? TextMarkerStyle.Disc : TextMarkerStyle.Decimal;
                    if (list == null || list.MarkerStyle != marker)
                    {
                        list = new List { MarkerStyle = marker, Margin = new Thickness(0, 0, 0, 6) };
                        document.Blocks.Add(list);
                    }
                    var item = new Paragraph { Margin = new Thickness(0) };
                    AddInlines(item.Inlines, match.Groups[1].Value);
                    list.ListItems.Add(new ListItem(item));
                }
                else if (line.TrimStart().StartsWith(">", StringComparison.Ordinal))
                {
                    Flush(document, paragraph);
                    list = null;
                    var quote = new Paragraph { Foreground = Brushes.DimGray, BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(3, 0, 0, 0), Padding = new Thickness(8, 0, 0, 0) };
                    AddInlines(quote.Inlines, line.TrimStart().Substring(1).Trim());
                    document.Blocks.Add(quote);
                }
                else if (list != null && char.IsWhiteSpace(line[0]))
                {
                    // An indented line goes on with the list item before it.
                    var last = (Paragraph)list.ListItems.LastListItem.Blocks.LastBlock;
                    last.Inlines.Add(new LineBreak());
                    AddInlines(last.Inlines, line.Trim());
                }
                else
                {
                    list = null;
                    // Lines of one paragraph join; a line ending in two spaces breaks.
                    if (paragraph.Length > 0)
                        paragraph.Append(paragraph.ToString().EndsWith("  ", StringComparison.Ordinal) ? "\n" : " ");
                    paragraph.Append(line.Trim());
                    if (line.EndsWith("  ", StringComparison.Ordinal))
                        paragraph.Append("  ");
                }
            }
            Flush(document, paragraph);
            return document;
        }

        private static void Flush(FlowDocument document, StringBuilder text)
        {
            if (text.Length == 0)
                return;
            var paragraph = new Paragraph();
            string[] lines = text.ToString().Trim().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    paragraph.Inlines.Add(new LineBreak());
                AddInlines(paragraph.Inlines, lines[i].Trim());
            }
            document.Blocks.Add(paragraph);
            text.Clear();
        }

        private static void AddInlines(InlineCollection inlines, string text)
        {
            int position = 0;
            foreach (Match match in Inline.Matches(text))
            {
                if (match.Index > position)
                    inlines.Add(new Run(text.Substring(position, match.Index - position)));
                if (match.Groups["b"].Success)
                {
                    var bold = new Bold();
                    AddInlines(bold.Inlines, match.Groups["b"].Value);
                    inlines.Add(bold);
                }
                else if (match.Groups["i"].Success)
                {
                    var italic = new Italic();
                    AddInlines(italic.Inlines, match.Groups["i"].Value);
                    inlines.Add(italic);
                }
                else if (match.Groups["c"].Success)
                {
                    inlines.Add(new Run(match.Groups["c"].Value) { FontFamily = new FontFamily("Consolas, Courier New"), Background = Brushes.WhiteSmoke });
                }
                else
                {
                    var link = new Hyperlink(new Run(match.Groups["t"].Value));
                    if (Uri.TryCreate(match.Groups["u"].Value, UriKind.Absolute, out Uri uri))
                    {
                        link.NavigateUri = uri;
                        link.RequestNavigate += (s, e) => Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                    }
                    inlines.Add(link);
                }
                position = match.Index + match.Length;
            }
            if (position < text.Length)
                inlines.Add(new Run(text.Substring(position)));
        }
    }
}
