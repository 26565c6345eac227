/*
 * Checks the record-file converter end to end. Each test writes an XML record file into a fresh
 * folder with the Records helpers and runs ProcessTextFile.ProcessaTextFile on it. The workbook it
 * produces is then read back through SpreadsheetTests.Sheets or the Open XML SDK. The header
 * record names the output file, so a .xlsx name leads to a spreadsheet.
 */
using System.IO;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using OpenXmlClass;
using Xunit;

namespace Tests
{
    public class ProcessTextFileTests
    {
        [Fact]
        public void SpreadsheetRecordsGiveANamedSheetWithItsCellsAndTitle()
        {
            string dir = Reports.NewFolder();
            // An unknown CENote record and a header record after the last page are mixed in; the
            // test expects neither of them to add cells or sheets or to stop the conversion.
            File.WriteAllText(dir + "book.xml", Records.File(dir, "book.xlsx",
                "<Data Type=\"CEDataOut\" FieldName=\"ElevateTitle\" FieldValue=\"Lift loads\" />",
                "<Data Type=\"CETabTitle\" TabTitle=\" Loads \" Page=\"1\" />",
                Records.Text(1, 1, "Floor", 0, false),
                "<Data Type=\"CENote\" Text=\"not a known record\" />",
                Records.Text(2, 1, "3", 0, false),
                Records.Text(0, 0, "", 0, true),
                "<Data Type=\"CElevateDocX\" />"));

            Assert.True(ProcessTextFile.ProcessaTextFile(dir + "book.xml"));

            string[][] sheets = SpreadsheetTests.Sheets(dir + "book.xlsx", out string[] names);
            Assert.Equal(new[] { "Loads" }, names);
            // Columns 1 and 2 of row 1 become A1 and B1. "Floor" is expected as shared string 0
            // and the numeric text "3" as a number, and the title " Loads " is trimmed to name the
            // only sheet.
            Assert.Equal(new[] { "A1 SharedString 0", "B1 Number 3" }, sheets[0]);
            using (var book = SpreadsheetDocument.Open(dir + "book.xlsx", false))
            {
                Assert.Equal("Lift loads", book.PackageProperties.Title);
            }
        }

        [Fact]
        public void MissingBrokenOrHeaderlessRecordFilesAreRefused()
        {
            string dir = Reports.NewFolder();
            File.WriteAllText(dir + "bad.xml", "<Report>" + Records.Text(0, 0, "text", 0, true) + "</Report>");

            Assert.False(ProcessTextFile.ProcessaTextFile(dir + "bad.xml"));
            // With no header record the conversion fails, and the folder listing proves no output
            // file was left behind.
            Assert.Equal(new[] { dir + "bad.xml" }, Directory.GetFiles(dir));

            // A missing closing tag, plain non-XML text and a path that does not exist must each
            // give false rather than an exception.
            File.WriteAllText(dir + "cut.xml", Records.File(dir, "cut.docx", Records.Text(0, 0, "text", 0, false)).Replace("</Report>", ""));
            File.WriteAllText(dir + "junk.xml", "not a record file");
            Assert.False(ProcessTextFile.ProcessaTextFile(dir + "cut.xml"));
            Assert.False(ProcessTextFile.ProcessaTextFile(dir + "junk.xml"));
            Assert.False(ProcessTextFile.ProcessaTextFile(dir + "none.xml"));
        }

        [Fact]
        public void TabTitlesAreNamedShortenedAndMadeUnique()
        {
            string dir = Reports.NewFolder();
            // The title is 31 characters long. Its first use keeps it whole, and later duplicates
            // are expected as a 30-character cut, that cut plus "1", then a 29-character cut.
            const string full = "Lift car loads at the top floor";
            string fullTitle = "<Data Type=\"CETabTitle\" TabTitle=\"" + full + "\" />";
            File.WriteAllText(dir + "tabs.xml", Records.File(dir, "tabs.xlsx",
                "<Data Type=\"CETabTitle\" TabTitle=\"\" />",
                "<Data Type=\"CETabTitle\" TabTitle=\"Average distribution of car loads over full height\" />",
                "<Data Type=\"CETabTitle\" TabTitle=\"Loads\" />",
                "<Data Type=\"CETabTitle\" TabTitle=\"Loads\" />",
                fullTitle, fullTitle, fullTitle, fullTitle,
                Records.Text(1, 1, "a", 0, false),
                Records.Text(1, 1, "b", 1, false),
                Records.Text(1, 1, "c", 1, false),
                Records.Text(1, 1, "d", 1, false),
                Records.Text(1, 1, "e", 1, false),
                Records.Text(1, 1, "f", 1, false),
                Records.Text(1, 1, "g", 1, false),
                Records.Text(1, 1, "h", 1, false),
                Records.Text(0, 0, "", 0, true)));

            // Eight pages meet eight titles, with an empty title expected as "Page 1". The run is
            // capped at 60 seconds, so a conversion that never finishes fails the test instead of
            // hanging it.
            var run = Task.Run(() => ProcessTextFile.ProcessaTextFile(dir + "tabs.xml"));
            Assert.True(run.Wait(60000) && run.Result);

            SpreadsheetTests.Sheets(dir + "tabs.xlsx", out string[] names);
            Assert.Equal(new[] { "Page 1", "distribution of car loads over", "Loads", "Loads1",
                full, full.Substring(0, 30), full.Substring(0, 30) + "1", full.Substring(0, 29) }, names);
        }
    }
}
