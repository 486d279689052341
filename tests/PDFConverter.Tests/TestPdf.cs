/*
 * Builds the PDF as text: numbered objects in order, then a cross-reference table of their byte
 * offsets, then a trailer that points at the catalog. Everything is written as ASCII, so one
 * character is one byte and string lengths equal byte offsets.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PDFConverter.Tests
{
    // Writes a small PDF by hand: page 1 (612 x 792) has "Hello PDFium engine" and a black square at 100..200 x 100..200
    // points, page 2 is 300 x 400 and empty.
    internal static class TestPdf
    {
        public static string Write(string path)
        {
            // The text is drawn in 24-point F1 at 72, 700, then the fill colour is set to black
            // and a 100 x 100 rectangle is filled at 100, 100.
            const string content = "BT /F1 24 Tf 72 700 Td (Hello PDFium engine) Tj ET 0 0 0 rg 100 100 100 100 re f";
            // Item i becomes object i + 1, so references such as "2 0 R" and "5 0 R" depend on
            // this order.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 5 0 R /Resources << /Font << /F1 6 0 R >> >> >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 300 400] >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // The offset is taken before the object is appended; for example, object 1 starts
                // at 9, right after the 9-character header.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // Entry 0 is the free-list head with generation 65535, and the count is objects plus
            // one, here 7.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                // Each entry is a 10-digit offset, a 5-digit generation, the type and a
                // two-character ending, which gives the fixed 20-byte entries a cross-reference
                // table uses.
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            // startxref holds the byte offset of the "xref" keyword recorded above.
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }

        /// <summary>
        /// Only the name is made here; no file is created until Write runs.
        /// </summary>
        public static string TempPath(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
    }
}
