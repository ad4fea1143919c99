/*
 * Stands in for the EvoPdf HTML-to-PDF converter as BaseMailItem.ConvertHtmlToPdf uses it. No
 * renderer is rebuilt: the page's text (tags dropped, line breaks kept) is written as a plain PDF
 * in Helvetica, wrapped to the page width between the margins, on as many pages as it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace EvoPdf
{
    /// <summary>
    /// GetPdfDocumentObjectFromUrl downloads an absolute non-file URL or reads a local path as
    /// UTF-8, removes script, style and head blocks, turns br, li and closing p, div, tr and
    /// heading tags into newlines, then decodes entities. Document wraps lines at half the font
    /// size per character (at least 20 characters, so A4 with no margins gives 595 / 5 = 119) and
    /// fills pages by the 13-point leading, always making at least one page. Save numbers the
    /// objects as catalog 1, pages 2, font 3, then page 4+2p with its contents at 5+2p, and records
    /// their byte offsets for the xref table.
    /// </summary>
    public enum PdfStandardSubset { None, Pdf_A, Pdf_X }

    public class PdfPageSize
    {
        public static readonly PdfPageSize Letter = new PdfPageSize(612, 792);
        public static readonly PdfPageSize A4 = new PdfPageSize(595, 842);
        public float Width, Height;

        public PdfPageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public class PdfDocumentOptions
    {
        public bool EmbedFonts, FitWidth, LiveUrlsEnabled, AvoidImageBreak;
        public float LeftMargin, RightMargin, TopMargin, BottomMargin;
        public PdfStandardSubset PdfStandardSubset = PdfStandardSubset.None;
        public PdfPageSize PdfPageSize = PdfPageSize.A4;
    }

    public class PdfConverter
    {
        public string LicenseKey;
        public bool JavaScriptEnabled = true;
        public int NavigationTimeout = 60;
        public PdfDocumentOptions PdfDocumentOptions = new PdfDocumentOptions();

        public Document GetPdfDocumentObjectFromUrl(string url)
        {
            string html;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile)
                using (WebClient wc = new WebClient()) html = wc.DownloadString(uri);
            else
                html = File.ReadAllText(uri != null ? uri.LocalPath : url, Encoding.UTF8);
            html = Regex.Replace(html, "<(script|style|head)[^>]*>.*?</\\1\\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, "<(br|/p|/div|/tr|/h\\d|li)[^>]*>", "\n", RegexOptions.IgnoreCase);
            string text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", ""), "[ \\t\\r]+", " "));
            return new Document(text, PdfDocumentOptions);
        }
    }

    public class Document
    {
        private const float FontSize = 10, Leading = 13;
        private readonly List<List<string>> _pages = new List<List<string>>();
        private readonly PdfDocumentOptions _options;

        internal Document(string text, PdfDocumentOptions options)
        {
            _options = options;
            int perLine = Math.Max(20, (int)((options.PdfPageSize.Width - options.LeftMargin - options.RightMargin) / (FontSize * 0.5f)));
            int perPage = Math.Max(1, (int)((options.PdfPageSize.Height - options.TopMargin - options.BottomMargin) / Leading));
            List<string> lines = new List<string>();
            foreach (string para in text.Split('\n'))
            {
                string rest = para.Trim();
                while (rest.Length > perLine)
                {
                    int cut = rest.LastIndexOf(' ', perLine);
                    if (cut <= 0) cut = perLine;
                    lines.Add(rest.Substring(0, cut));
                    rest = rest.Substring(cut).TrimStart();
                }
                if (rest.Length > 0 || (lines.Count > 0 && lines[lines.Count - 1].Length > 0)) lines.Add(rest);
            }
            for (int i = 0; i < lines.Count || i == 0; i += perPage)
                _pages.Add(lines.GetRange(i, Math.Min(perPage, Math.Max(0, lines.Count - i))));
        }

        public void Save(string fileName)
        {
            Encoding latin = Encoding.GetEncoding(1252);
            List<string> objs = new List<string>();
            objs.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < _pages.Count; p++) kids.Append(4 + 2 * p).Append(" 0 R ");
            objs.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + _pages.Count + " >>");
            objs.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            string box = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[0 0 {0} {1}]", _options.PdfPageSize.Width, _options.PdfPageSize.Height);
            for (int p = 0; p < _pages.Count; p++)
            {
                StringBuilder s = new StringBuilder();
                s.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "BT /F1 {0} Tf {1} TL {2} {3} Td\n", FontSize, Leading, _options.LeftMargin, _options.PdfPageSize.Height - _options.TopMargin - FontSize);
                foreach (string line in _pages[p])
                    s.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                s.Append("ET");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox " + box + " /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objs.Add("<< /Length " + latin.GetByteCount(s.ToString()) + " >>\nstream\n" + s + "\nendstream");
            }
            using (MemoryStream ms = new MemoryStream())
            {
                List<long> offsets = new List<long>();
                Write(ms, latin, "%PDF-1.4\n");
                for (int i = 0; i < objs.Count; i++)
                {
                    offsets.Add(ms.Position);
                    Write(ms, latin, (i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n");
                }
                long xref = ms.Position;
                StringBuilder x = new StringBuilder("xref\n0 " + (objs.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long off in offsets) x.Append(off.ToString("D10")).Append(" 00000 n \n");
                x.Append("trailer\n<< /Size " + (objs.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                Write(ms, latin, x.ToString());
                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }

        private static void Write(Stream s, Encoding e, string text)
        {
            byte[] b = e.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
