// Stand-in for Syncfusion.SfPdfViewer.XForms (assembly Syncfusion.SfPdfViewer.XForms, kept here): reads the PDF's pages and
// uncompressed text so a screen can show them; Print records the printed document.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public Toolbar Toolbar { get; } = new Toolbar();

        public int PageCount { get; private set; }

        public List<string> Texts { get; } = new List<string>();

        public string PrintedDocumentName { get; private set; }

        public void LoadDocument(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            if (stream.CanSeek)
                stream.Position = start;

            string pdf = Encoding.Latin1.GetString(buffer.ToArray());
            PageCount = Regex.Matches(pdf, @"/Type\s*/Page(?!s)").Count;
            Texts.Clear();
            foreach (Match m in Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\)\s*Tj", RegexOptions.Singleline))
                Texts.Add(Unescape(m.Groups[1].Value));
        }

        /// <summary>
        /// This only records the name, unlike Syncfusion's viewer, which sends the loaded document
        /// to the platform's print service.
        /// </summary>
        public void Print(string documentName)
        {
            PrintedDocumentName = documentName;
        }

        static string Unescape(string s)
        {
            return Regex.Replace(s, @"\\([0-7]{1,3}|.)", m =>
            {
                string e = m.Groups[1].Value;
                if (char.IsDigit(e[0]))
                    return ((char)System.Convert.ToInt32(e, 8)).ToString();
                switch (e)
                {
                    case "n": return "\n";
                    case "r": return "\r";
                    case "t": return "\t";
                    case "\r":
                    case "\n": return "";
                    default: return e;
                }
            }, RegexOptions.Singleline);
        }
    }

    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }
}
