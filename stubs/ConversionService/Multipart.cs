// Part of the conversion service stand-in (see Program.cs): reads a multipart/form-data body.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ConversionService
{
    internal static class Multipart
    {
        /// <summary>
        /// Each part's content by its form field name.
        /// </summary>
        public static Dictionary<string, byte[]> Parse(string contentType, byte[] body)
        {
            var fields = new Dictionary<string, byte[]>();
            string boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            // Latin-1 keeps one char per byte, so offsets in the text are offsets in the body.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string text = latin1.GetString(body);
            int start = text.IndexOf(boundary, StringComparison.Ordinal);
            while (start >= 0)
            {
                int headerStart = start + boundary.Length + 2;
                int headerEnd = text.IndexOf("\r\n\r\n", headerStart, StringComparison.Ordinal);
                int next = text.IndexOf("\r\n" + boundary, Math.Max(headerStart, 0), StringComparison.Ordinal);
                if (headerEnd < 0 || next < 0)
                    break;
                string name = Regex.Match(text.Substring(headerStart, headerEnd - headerStart), "name=\"([^\"]*)\"").Groups[1].Value;
                int contentStart = headerEnd + 4;
                var content = new byte[next - contentStart];
                Array.Copy(body, contentStart, content, 0, content.Length);
                fields[name] = content;
                start = next + 2;
            }
            return fields;
        }
    }
}
