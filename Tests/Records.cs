/*
 * Builds record-file text: a header record with the output folder and file name, then the given
 * records, all inside one Report element.
 */
namespace Tests
{
    /// <summary>
    /// Builds the XML record files that ProcessTextFile.ProcessaTextFile reads.
    /// </summary>
    static class Records
    {
        public static string File(string dir, string fileName, params string[] records)
        {
            return "<Report><Data Type=\"CElevateDocX\" TempDirPath=\"" + dir + "\" FileName=\"" + fileName + "\" />"
                + string.Concat(records) + "</Report>";
        }

        public static string Text(int col, int row, string text, int startOnANewPage, bool lastPage)
        {
            // Border, Align and SelectedFont are fixed at 0, and lastPage is written as 1 or 0.
            return $"<Data Type=\"CETextOut\" Col=\"{col}\" Row=\"{row}\" Text=\"{text}\" Border=\"0\" Align=\"0\" "
                + $"StartOnANewPage=\"{startOnANewPage}\" SelectedFont=\"0\" LastPage=\"{(lastPage ? 1 : 0)}\" />";
        }
    }
}
