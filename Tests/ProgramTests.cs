/*
 * Drives the program through two entry paths: clicking the sample button on the main form, and
 * starting the built executable under mono with a TextFile= argument. Both outputs are read back
 * as paragraph lines.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using JalbeLio;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        [Fact]
        public void SampleButtonWritesTheTwoPageSampleAndEnablesOpen()
        {
            string created = Path.GetTempPath() + "123.docx";
            // Deleting any earlier sample first keeps a stale file from passing the checks below.
            File.Delete(created);
            using (var form = new Form1())
            {
                form.Show();
                var start = (Button)form.Controls.Find("StartButton", false)[0];
                start.PerformClick();

                var list = (ListBox)form.Controls.Find("listBox1", false)[0];
                // The last list entry reports the written path; after that, start is disabled and
                // open is enabled.
                Assert.EndsWith("created Doc name = \"" + created + "\"", (string)list.Items[list.Items.Count - 1]);
                Assert.False(start.Enabled);
                Assert.True(form.Controls.Find("OpenFileButton", false)[0].Enabled);
            }
            // The sample's picture is not found at its path, so the last paragraph is the
            // not-found note.
            Assert.Equal(new[] {
                "0, 0, \"First line first page.\"",
                "6, 1, \"Second line first page.\"",
                "<page>",
                "0, 0, \"First line Second page.\", BORDER_NONE, TA_LEFT,  bNoNewPage, UseLastFont, bNotLastPage",
                "", "",
                " <Specified File (C:/Elevate/CreateWordDocxSln/CreateWordDocx/TestImages/g3.emf) not found>" },
                Reports.Lines(created));
        }

        [Fact]
        public void TextFileArgumentConvertsTheRecordsAndExits()
        {
            string dir = Reports.NewFolder();
            File.WriteAllText(dir + "job.xml", Records.File(dir, "job.docx",
                Records.Text(0, 0, "Page one", 0, false),
                Records.Text(0, 0, "Page two", 1, false),
                Records.Text(0, 0, "", 0, true)));

            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "JalbeLio.exe");
            // The test waits up to 60 seconds and expects exit code 255. The second record's
            // StartOnANewPage of 1 becomes a page break paragraph.
            using (var run = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"TextFile={dir}job.xml\"") { UseShellExecute = false }))
            {
                Assert.True(run.WaitForExit(60000));
                Assert.Equal(255, run.ExitCode);
            }
            Assert.Equal(new[] { "Page one", "<page>", "Page two" }, Reports.Lines(dir + "job.docx"));
        }
    }
}
