using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Tests
{
    /// <summary>
    /// A fresh folder per test, and the paragraphs of a written Word report read back.
    /// </summary>
    static class Reports
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "JalbeLioTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }

        public static Paragraph[] Paragraphs(WordprocessingDocument doc)
        {
            return doc.MainDocumentPart.Document.Body.Elements<Paragraph>().ToArray();
        }

        /// <summary>
        /// One line a paragraph: its text, or "&lt;page&gt;" for a page break paragraph.
        /// </summary>
        public static string[] Lines(string docx)
        {
            using (var doc = WordprocessingDocument.Open(docx, false))
            {
                return Paragraphs(doc).Select(p => p.Descendants<Break>().Any(b => b.Type == BreakValues.Page)
                    ? "<page>" : string.Concat(p.Descendants<Text>().Select(t => t.Text))).ToArray();
            }
        }
    }
}
