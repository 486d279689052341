using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// PDFium reads the document information (FPDF_GetMetaText) but has no call that writes it, so a changed Creator or
/// Producer is written as an incremental update after PDFium's output: a new Info dictionary and a trailer that points
/// at it (PDF 32000 7.5.6).
/// </summary>
internal static class PdfInfoUpdate
{
    public static byte[] Append(byte[] pdf, IDictionary<string, string> info)
    {
        string text = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
        var startxref = Regex.Matches(text, @"startxref\s+(\d+)").Cast<Match>().LastOrDefault();
        if (startxref == null)
        {
            return pdf;
        }
        long prev = long.Parse(startxref.Groups[1].Value, CultureInfo.InvariantCulture);
        // The last trailer, or the last cross-reference stream's dictionary, follows the last startxref offset.
        string last = prev < text.Length ? text.Substring((int)prev) : text;
        var root = Regex.Match(last, @"/Root\s+(\d+\s+\d+\s+R)");
        var size = Regex.Match(last, @"/Size\s+(\d+)");
        if (!root.Success || !size.Success)
        {
            return pdf;
        }
        int number = int.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture);
        var id = Regex.Match(last, @"/ID\s*(\[[^\]]*\])");

        var update = new StringBuilder(pdf.Length > 0 && pdf[pdf.Length - 1] == '\n' ? "" : "\n");
        long objectOffset = pdf.Length + update.Length;
        update.Append(number).Append(" 0 obj\n<<");
        foreach (var entry in info.Where(e => !string.IsNullOrEmpty(e.Value)))
        {
            update.Append(" /").Append(entry.Key).Append(' ').Append(PdfString(entry.Value));
        }
        update.Append(" >>\nendobj\n");
        long xrefOffset = pdf.Length + update.Length;
        update.Append("xref\n0 1\n0000000000 65535 f \n").Append(number).Append(" 1\n")
            .Append(objectOffset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n")
            .Append("trailer\n<< /Size ").Append(number + 1).Append(" /Root ").Append(root.Groups[1].Value)
            .Append(" /Info ").Append(number).Append(" 0 R /Prev ").Append(prev);
        if (id.Success)
        {
            update.Append(" /ID ").Append(id.Groups[1].Value);
        }
        update.Append(" >>\nstartxref\n").Append(xrefOffset).Append("\n%%EOF\n");

        byte[] tail = Encoding.GetEncoding("ISO-8859-1").GetBytes(update.ToString());
        var result = new byte[pdf.Length + tail.Length];
        Buffer.BlockCopy(pdf, 0, result, 0, pdf.Length);
        Buffer.BlockCopy(tail, 0, result, pdf.Length, tail.Length);
        return result;
    }

    /// <summary>A literal string for ASCII text, else UTF-16BE with its byte order mark in hex.</summary>
    private static string PdfString(string value)
    {
        if (value.All(c => c >= 32 && c < 127))
        {
            return "(" + value.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
        }
        return "<FEFF" + string.Concat(Encoding.BigEndianUnicode.GetBytes(value).Select(b => b.ToString("X2"))) + ">";
    }
}
