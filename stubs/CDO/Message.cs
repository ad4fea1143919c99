/*
 * Stands in for CDO.Message (cdosys) as MIMEConverter uses it: CreateMHTMLBody reads a web page
 * and the images it references and GetStream returns the page as one MHTML document
 * (multipart/related, base64 parts, each with its Content-Location).
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace CDO
{
    [ComVisible(true), ProgId("CDO.Message")]
    public class Message : IDisposable
    {
        private const string Boundary = "----=_NextPart_000_0000_MessageLock";
        private StringBuilder _mime = new StringBuilder();

        public bool MimeFormatted { get; set; }

        /// <summary>Flags: cdoSuppressImages (1) leaves the images out.</summary>
        public void CreateMHTMLBody(string URL, object Flags, string UserName, string Password)
        {
            // This stub ignores UserName and Password and reads only bit 1 of Flags; CDO uses the
            // credentials to fetch the page and also honors its other suppress flags, such as
            // those for frames, objects and style sheets.
            Uri page = new Uri(URL);
            byte[] html = Fetch(page);
            _mime.Length = 0;
            _mime.Append("MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"text/html\";\r\n\tboundary=\"" + Boundary + "\"\r\n\r\nThis is a multi-part message in MIME format.\r\n");
            AddPart("text/html; charset=\"utf-8\"", page, html);
            if ((Convert.ToInt32(Flags) & 1) == 0)
            {
                string text = Encoding.UTF8.GetString(html);
                foreach (Match m in Regex.Matches(text, "(?:src|background)\\s*=\\s*[\"']?([^\"' >]+)", RegexOptions.IgnoreCase))
                {
                    Uri res = new Uri(page, m.Groups[1].Value);
                    if (!res.IsFile && res.Scheme != Uri.UriSchemeHttp && res.Scheme != Uri.UriSchemeHttps) continue;
                    AddPart(ContentType(res.AbsolutePath), res, Fetch(res));
                }
            }
            _mime.Append("--" + Boundary + "--\r\n");
        }

        public ADODB.Stream GetStream()
        {
            return new ADODB.Stream(Encoding.ASCII.GetBytes(_mime.ToString()));
        }

        public void Dispose()
        {
        }

        private static byte[] Fetch(Uri uri)
        {
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            using (WebClient wc = new WebClient()) return wc.DownloadData(uri);
        }

        private void AddPart(string type, Uri location, byte[] data)
        {
            _mime.Append("\r\n--" + Boundary + "\r\nContent-Type: " + type + "\r\nContent-Transfer-Encoding: base64\r\nContent-Location: " + location.AbsoluteUri + "\r\n\r\n");
            _mime.Append(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks)).Append("\r\n");
        }

        private static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".bmp": return "image/bmp";
                case ".css": return "text/css";
                default: return "application/octet-stream";
            }
        }
    }
}
