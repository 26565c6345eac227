/*
 * Tests the spreadsheet side of ElevateDocX by calling its text and image methods and then
 * SaveAndClose. It also provides Sheets, which the record-file tests use to read workbooks back.
 * The two static helpers, for column letters and for numeric values, are checked against sample
 * inputs.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenXmlClass;
using Xunit;

namespace Tests
{
    public class SpreadsheetTests
    {
        /// <summary>
        /// Each sheet's cells as "reference type value", in sheet order, then the shared strings.
        /// </summary>
        public static string[][] Sheets(string xlsx, out string[] sheetNames)
        {
            using (var book = SpreadsheetDocument.Open(xlsx, false))
            {
                WorkbookPart part = book.WorkbookPart;
                Sheet[] sheets = part.Workbook.Descendants<Sheet>().ToArray();
                sheetNames = sheets.Select(s => s.Name.Value).ToArray();
                // The shared strings are appended after the sheets, so in a workbook of n sheets
                // the item at index n holds them.
                return sheets.Select(s => ((WorksheetPart)part.GetPartById(s.Id)).Worksheet.Descendants<Cell>()
                    .Select(c => c.CellReference + " " + c.DataType.Value + " " + c.CellValue.Text).ToArray())
                    .Concat(new[] { part.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(i => i.Text.Text).ToArray() })
                    .ToArray();
            }
        }

        [Fact]
        public void EachFlushedPageBecomesASheetOfNumbersAndSharedStrings()
        {
            string dir = Reports.NewFolder();
            var report = new ElevateDocX(dir, "book.xlsx");
            report.ETextOut(1, 1, "Load", 0, 0, false, 0, false);
            // Column 28 maps to AB. The padded " 12.5 " is expected as the number 12.5, while
            // "12,5" at column 29 stays a shared string.
            report.ETextOut(28, 1, " 12.5 ", 0, 0, false, 0, false);
            report.ETextOut(29, 1, "12,5", 0, 0, false, 0, false);
            report.ETextOut(2, 2, "Load", 0, 0, false, 0, false);
            // The picture file is missing, and the test expects no cell for it.
            report.EImageOut(3, 2, 0, dir + "none.png", false, 10, 10);
            report.ETextOut(1, 1, "Speed", 0, 0, true, 0, false);
            report.ETextOut(0, 0, "", 0, 0, false, 0, true);
            report.SaveAndClose();
            Assert.True(report.AllOk, report.Status);

            string[][] sheets = Sheets(dir + "book.xlsx", out string[] names);
            // With no tab titles, the sheets are named by their relationship ids. The repeated
            // "Load" reuses shared string 0.
            Assert.Equal(new[] { "rId1", "rId2" }, names);
            Assert.Equal(new[] { "A1 SharedString 0", "AB1 Number 12.5", "AC1 SharedString 1", "B2 SharedString 0" }, sheets[0]);
            Assert.Equal(new[] { "A1 SharedString 2" }, sheets[1]);
            Assert.Equal(new[] { "Load", "12,5", "Speed" }, sheets[2]);
        }

        [Fact]
        public void ColumnLettersAndNumbersConvert()
        {
            Assert.Equal(new[] { 1, 26, 27, 28 }, new[] { "A", "Z", "AA", "AB" }.Select(ElevateDocX.ColumnNumberOneBased));
        }

        [Fact]
        public void IsNumericTakesNumbersAndNumericTextOnly()
        {
            // A boolean counts as numeric here; text with a unit, null and a date do not.
            Assert.Equal(new[] { true, true, true, false, false, false },
                new object[] { 7, true, "-12.5", "12 kg", null, System.DateTime.Now }.Select(ElevateDocX.IsNumeric));
        }
    }
}
