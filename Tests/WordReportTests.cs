/*
 * Tests the Word side of ElevateDocX. Each test builds a report in a fresh folder through its
 * text, image and document-data calls, then saves it with SaveAndClose. It opens the .docx with
 * the Open XML SDK to check paragraphs, tab stops, fonts, borders, pictures and package
 * properties. The constructor's name checks are tested through AllOk and Status.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenXmlClass;
using Xunit;
using Extent = DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent;

namespace Tests
{
    public class WordReportTests
    {
        [Fact]
        public void PositionedTextBecomesTabbedStyledParagraphsOverTwoPages()
        {
            string dir = Reports.NewFolder();
            var report = new ElevateDocX(dir, "text");
            // Texts on row 0 share one paragraph ordered by column, so "Right" at column 10 comes
            // before "Middle" at column 20, each after a tab. Row 1 has no text and gives an empty
            // paragraph.
            report.ETextOut(0, 0, "Heading", 1, 0, false, 1, false);
            report.ETextOut(20, 0, "Middle", 0, 6, false, 0, false);
            report.ETextOut(10, 0, "Right", 0, 2, false, 2, false);
            report.ETextOut(0, 2, "Small", 0, 0, false, 2, false);
            report.ETextOut(0, 3, "Italic", 0, 0, false, 3, false);
            report.ETextOut(5, 0, "Second page", 0, 0, true, 0, false);
            // The last-page call's text "ignored" is expected not to be written.
            report.ETextOut(0, 0, "ignored", 0, 0, false, 0, true);
            report.SaveAndClose();
            Assert.True(report.AllOk, report.Status);

            Assert.Equal(new[] { "HeadingRightMiddle", "", "Small", "Italic", "<page>", "Second page" }, Reports.Lines(dir + "text.docx"));
            using (var doc = WordprocessingDocument.Open(dir + "text.docx", false))
            {
                Paragraph[] paragraphs = Reports.Paragraphs(doc);
                Assert.All(paragraphs.Where(p => p.ParagraphProperties != null), p => Assert.Equal("ElevateNormal", p.ParagraphProperties.ParagraphStyleId.Val.Value));

                // Stops fall at 56 twips a column: 10 gives 560, 20 gives 1120 and 5 gives 280.
                // Align values 2 and 6 are expected as right and center.
                Assert.Equal(new[] { "Right 560", "Center 1120" }, paragraphs[0].Descendants<TabStop>().Select(t => t.Val.Value + " " + t.Position.Value));
                Assert.Equal(new[] { "Left 280" }, paragraphs[5].Descendants<TabStop>().Select(t => t.Val.Value + " " + t.Position.Value));
                Assert.Equal(2, paragraphs[0].Descendants<TabChar>().Count());
                // Border 1 gives a bottom border, while a border-0 row has no borders element.
                Assert.NotNull(paragraphs[0].ParagraphProperties.ParagraphBorders.BottomBorder);
                Assert.Null(paragraphs[2].ParagraphProperties.ParagraphBorders);

                Assert.Empty(new OpenXmlValidator().Validate(doc).Select(v => v.Path.XPath + " " + v.Description));

                RunProperties heading = paragraphs[0].Descendants<RunProperties>().First();
                // Sizes are half points: font 1 is bold Arial at 17.5 points, font 2 is Arial at
                // 7, font 3 is italic Times New Roman at 7, and font 0 adds no run properties.
                Assert.Equal(new[] { "Arial", "35" }, new[] { heading.RunFonts.Ascii.Value, heading.FontSize.Val.Value });
                Assert.NotNull(heading.Bold);
                RunProperties small = paragraphs[2].Descendants<RunProperties>().Single();
                Assert.Equal(new[] { "Arial", "14" }, new[] { small.RunFonts.Ascii.Value, small.FontSize.Val.Value });
                RunProperties italic = paragraphs[3].Descendants<RunProperties>().Single();
                Assert.Equal(new[] { "Times New Roman", "14" }, new[] { italic.RunFonts.Ascii.Value, italic.FontSize.Val.Value });
                Assert.NotNull(italic.Italic);
                Assert.Empty(paragraphs[5].Descendants<RunProperties>());
            }
        }

        [Fact]
        public void PictureIsEmbeddedAndScaledIntoItsBoxOrLeavesANote()
        {
            string dir = Reports.NewFolder();
            using (var bitmap = new Bitmap(192, 96))
            {
                bitmap.Save(dir + "pic.png", ImageFormat.Png);
            }
            // The copy holds PNG bytes under a .jpeg name, and the expected note refuses it by its
            // extension.
            File.Copy(dir + "pic.png", dir + "pic.jpeg");

            var report = new ElevateDocX(dir, "pictures.docx");
            // The picture must fit a 100 by 100 box. The missing file and the .jpeg each leave a
            // note paragraph instead.
            report.EImageOut(2, 0, 0, dir + "pic.png", false, 100, 100);
            report.EImageOut(0, 1, 0, dir + "missing.png", false, 10, 10);
            report.EImageOut(0, 2, 0, dir + "pic.jpeg", false, 10, 10);
            using (File.OpenRead(dir + "pic.png")) // another reader holds the picture open
            {
                // The report is expected to finish with the picture embedded even though another
                // reader has it open at this last-page call.
                report.ETextOut(0, 0, "", 0, 0, false, 0, true);
            }
            report.SaveAndClose();
            Assert.True(report.AllOk, report.Status);

            using (var doc = WordprocessingDocument.Open(dir + "pictures.docx", false))
            {
                Assert.Equal("image/png", doc.MainDocumentPart.ImageParts.Single().ContentType);
                // Extents are in EMU, 36000 per millimetre, so 100 by 50 mm keeps the picture's
                // 2:1 shape.
                Extent extent = doc.MainDocumentPart.Document.Descendants<Extent>().Single();
                // 192 x 96 pixels at 96 dpi is 50.8 x 25.4 mm, doubled to fit 100 mm across.
                Assert.Equal(new[] { 100 * 36000L, 50 * 36000L }, new[] { extent.Cx.Value, extent.Cy.Value });
            }
            Assert.Equal(new[] { "",
                " <Specified File (" + dir + "missing.png) not found>",
                " <Specified File type (.jpeg) unknown>" }, Reports.Lines(dir + "pictures.docx"));
        }

        [Fact]
        public void DocumentDataReachesThePackagePropertiesOrTheDefaults()
        {
            string dir = Reports.NewFolder();
            var report = new ElevateDocX(dir, "described");
            // The title, job name and description are expected in the package Title, Subject and
            // Description.
            report.EDocData("ElevateTitle", "Lift loads");
            report.EDocData("ElevateJobName", "Job 7");
            report.EDocData("ElevateDescription", "Loads per floor");
            report.SaveAndClose();
            // A report given no document data carries the default Creator and Description.
            var plain = new ElevateDocX(dir, "plain");
            plain.SaveAndClose();

            using (var doc = WordprocessingDocument.Open(dir + "described.docx", false))
            {
                Assert.Equal(new[] { "Lift loads", "Job 7", "Loads per floor" },
                    new[] { doc.PackageProperties.Title, doc.PackageProperties.Subject, doc.PackageProperties.Description });
            }
            using (var doc = WordprocessingDocument.Open(dir + "plain.docx", false))
            {
                Assert.Equal(new[] { "Elevate Build:1259", "An Elevate document" },
                    new[] { doc.PackageProperties.Creator, doc.PackageProperties.Description });
            }
        }

        [Fact]
        public void ConstructorRefusesBlankOrBadNamesThroughAllOkAndStatus()
        {
            string dir = Reports.NewFolder();
            // A name or path of only spaces counts as zero length, and none of these refusals
            // writes a file.
            Assert.Equal("False, zero length file name", new ElevateDocX(dir, "  ").Status);
            Assert.Equal("False, zero length path", new ElevateDocX(" ", "report").Status);
            var bad = new ElevateDocX(dir, "a/b");
            Assert.False(bad.AllOk);
            Assert.Equal("False, FileName contains a bad Name Char", bad.Status);
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void NameWithoutKnownEndingGetsDocxAndXlsxEndingIsCaseBlind()
        {
            string dir = Reports.NewFolder();
            var word = new ElevateDocX(dir, "report");
            Assert.Equal(dir + "report.docx", word.WordDocName);
            Assert.NotNull(word.WordDoc);
            word.SaveAndClose();

            var sheet = new ElevateDocX(dir, "Out.XLSX");
            // The .XLSX ending is recognised despite its case and gives a spreadsheet with no Word
            // document. The saved file keeps its name as given.
            Assert.Equal("True, Step one Ok", sheet.Status);
            Assert.Null(sheet.WordDoc);
            sheet.SaveAndClose();
            Assert.True(File.Exists(dir + "Out.XLSX"));
        }
    }
}
