/*
 * Collects positioned text and image items for one page at a time. When a new page or the last
 * page is signalled, it sorts them by row and column and writes them out. Word output gets
 * paragraphs with tab stops, fonts, bottom borders and anchored pictures; spreadsheet output gets
 * rows and cells backed by a shared string table, one sheet per flushed page. The constructor
 * picks the output kind from the file extension and creates the package. Callers then pass
 * metadata through EDocData and EDocTabTitle, queue items through ETextOut and EImageOut, flush
 * with a last-page ETextOut and call SaveAndClose. Every step reports through _AllOk and _sStatus
 * rather than throwing, and defining TRACE keeps the constructor's Trace.WriteLine compiled in.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.IO;
using System.Diagnostics;
using SharedStringTable = DocumentFormat.OpenXml.Spreadsheet.SharedStringTable;
using Text = DocumentFormat.OpenXml.Spreadsheet.Text;
using SharedStringItem = DocumentFormat.OpenXml.Spreadsheet.SharedStringItem;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using CellValue = DocumentFormat.OpenXml.Spreadsheet.CellValue;
using CellValues = DocumentFormat.OpenXml.Spreadsheet.CellValues;
using SheetData = DocumentFormat.OpenXml.Spreadsheet.SheetData;
using Workbook = DocumentFormat.OpenXml.Spreadsheet.Workbook;
using Worksheet = DocumentFormat.OpenXml.Spreadsheet.Worksheet;
using Sheets = DocumentFormat.OpenXml.Spreadsheet.Sheets;
using Sheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using FileVersion = DocumentFormat.OpenXml.Spreadsheet.FileVersion;


namespace OpenXmlClass
{
    /// <summary>
    /// One instance writes exactly one package, from construction to SaveAndClose. Nearly every
    /// method re-tests the extension of _sWordDocName to decide between the Word fields and the
    /// spreadsheet fields, so only one of the two sets is ever populated.
    /// </summary>
    public class ElevateDocX
    {
        // private constants
        const int TA_LEFT = 0;
        /// <summary>
        /// Alignment codes matched against the caller's iAlign. Any value other than TA_RIGHT or
        /// TA_CENTER is handled as left, both for tab stops and for image placement.
        /// </summary>
        const int TA_RIGHT = 2;
        const int TA_CENTER = 6;
        const int SELECT_NORMAL = 0;
        const int SELECT_HEADING_1 = 1;
        const int SELECT_HEADING_2 = 2;
        const int SELECT_HEADING_3 = 3;
        /// <summary>
        /// Worked number: a column value of 20 gives a tab stop at 20 * 56 = 1120 twentieths of a
        /// point, which is 56 points from the left margin.
        /// </summary>
        const int CHAR_COL_POS_MULTIPLIER = 56;  //tab stop is in twentieths of a point, 360 positions per inch, 5 positions at the 5 char point, 
                                                 // I chose 72 positions or 0.2 inched per a character of which there are 5 in col header, 5x72=360 position starting at 5 inches
                                                 // then I had to divide by 5 to account for the smaller font size of 12 vs 14 in the  character zero
                                                 // and to account for heading alignment and column width drawn began to diverge between 60 and 72,
                                                 // so to accommodate up to 10 char width column name and included tab stops, the next larger fond that will allow 11 chars I chose 56.
                                                 // this will allows for up to 10 characters per column and a tab stop, 
                                                 // i.e. 5 inches /10 = .5 inches per column and the tab between column
                                                 // because above 2 hundreds, the charcater is 12 wide, I chose a smaller step of 56

        // private constants for .xlsx
        private const string sRelationshipIdBaseString = "rId";

        /// word elements
        private WordprocessingDocument _worddoc = null;
        private string _sPathName;
        private string _sFileName;  // i.e. "My_Word_File.docx"
        /// <summary>
        /// Full output name, built by joining path and file name with nothing in between, plus
        /// ".docx" when neither known extension was given. Every later method branches on its
        /// extension, so it must never change after construction. It stays empty when the
        /// constructor refuses the path or name, so the later extension checks match neither kind.
        /// </summary>
        private string _sWordDocName = "";

        /// <summary>
        /// Template break elements. They are cloned each time they are used, because an Open XML
        /// element can only have one parent.
        /// </summary>
        private Break PageBreak = new Break();
        private Break LineBreak = new Break();

        private MainDocumentPart _MainDocumentPart;
        /// <summary>
        /// The document and body stay empty while pages are built; SaveAndClose moves the collected
        /// paragraphs into the body and attaches the document to the main part.
        /// </summary>
        private Document _document;
        private Body _body;
        /// <summary>
        /// Template paragraph border, a single bottom line, cloned onto every Word row that holds
        /// an item with a nonzero Border value.
        /// </summary>
        private ParagraphBorders _paragraphBorders;
        /// <summary>
        /// Paragraphs in output order, for Word only. BeginNewParagraph adds to it and SaveAndClose
        /// appends its contents to the body in the same order.
        /// </summary>
        private ArrayList _alParagraph = new ArrayList();
        /// <summary>
        /// Items queued for the page being built. AddPage sorts and writes them, then empties the
        /// list, so it never holds more than one page.
        /// </summary>
        private List<stTextOut> _lstTextOut = new List<stTextOut>();
        /// <summary>
        /// Tab stops for the row being written, rebuilt for every row. Entry e is the stop made for
        /// the e-th item of the column-sorted row.
        /// </summary>
        private List<TabStop> _lstTabStops = new List<TabStop>();
        private int _iParagraphIndex;  // index of the last paragraph added to _alParagraph
        private bool START_ON_A_NEW_PAGE = true;
        private bool NOT_THE_LAST_PAGE = false;
        /// <summary>
        /// Named flag values handed to AddPage and BeginNewParagraph; NOT_THE_LAST_PAGE is false
        /// and THIS_IS_THE_LAST_PAGE is true.
        /// </summary>
        private bool THIS_IS_THE_LAST_PAGE = true;
        /// <summary>
        /// Outcome of the most recent step only. Each successful step sets it back to true, so an
        /// earlier failure is hidden unless the caller checks after that step.
        /// </summary>
        private bool _AllOk;
        private int BORDER_NONE = 0;
        private bool THIS_IS_AN_IMAGE = true;
        private bool THIS_IS_NOT_AN_IMAGE = false;
        /// <summary>
        /// Defaults stored on text items, which carry no image: id 0, zero size and an empty file
        /// name.
        /// </summary>
        private UInt32Value NULL_IMAGE_ID = 0;
        /// <summary>
        /// Next drawing id. It starts at 1 and is raised after every EImageOut, so each picture
        /// gets a distinct id, used both in its DocProperties and in its picture properties.
        /// </summary>
        private UInt32Value ui32UniqueImageId = 1;
        private int IMAGE_WIDTH_ZERO = 0;
        private int IMAGE_HEIGHT_ZERO = 0;
        /// <summary>
        /// Text of the last outcome, read through Status together with _AllOk.
        /// </summary>
        private string _sStatus = "not inited";
        string _PropertyCreator;
        string _PropertyDescription;
        string IMAGE_FILE_NAME_NOT_USED = "";
        string NULL_STRING = "";
        int _CurrentPageNumber;  // page number of the last stTextOut added to _lstTextOut, NOT the last page flag sent up.
        /// <summary>
        /// Font code from the most recent full ETextOut. The short ETextOut overload and EImageOut
        /// reuse it.
        /// </summary>
        int _SelectedFont;

        // excel elements
        private SpreadsheetDocument _xlsPackage = null;

        /// <summary>
        /// Metadata stored by EDocData. The package property writers read the version, calc title,
        /// title, description and job name from these fields.
        /// </summary>
        private string _ElevateVersion;
        private string _ElevateJobName;
        private string _ElevateCalcTitle;
        private string _ElevateMadeBy;
        private string _ElevateCompany;
        private string _ElevateCheckedBy;
        private string _ElevateReportDate;
        private string _ElevateTitle;
        private string _ElevateDescription;

        /// <summary>
        /// Sheet tab titles, indexed by sheet position starting at zero. SaveAndClose names sheet i
        /// from entry i when that entry exists.
        /// </summary>
        List<string> _sTabTitleList = new List<string>();
        /// <summary>
        /// Relationship ids in creation order: first one per sheet, then one for the shared string
        /// part. SaveAndClose pairs entry i with sheet i.
        /// </summary>
        List<string> _sRelationshipIdList = new List<string>();

        //added for class Elevate time sheet 
        private List<WorksheetPart> _WorksheetPartList = new List<WorksheetPart>();
        /// <summary>
        /// Rows of the spreadsheet page being flushed. AddPage clears it at the start of each
        /// spreadsheet flush and AddSheetData turns it into one sheet.
        /// </summary>
        private List<Row> _RowList = new List<Row>();
        /// <summary>
        /// Cells of the single spreadsheet row being built. It is cleared before each row and
        /// emptied into a Row by AddRow.
        /// </summary>
        private List<Cell> _CellList = new List<Cell>();
        private List<SharedStringItem> _SharedStringItemList = new List<SharedStringItem>(); // only add if new
        /// <summary>
        /// One SheetData per flushed page that had at least one row. Its count is the number of
        /// sheets SaveAndClose creates.
        /// </summary>
        private List<SheetData> _SheetDataList = new List<SheetData>();
        /// <summary>
        /// Counter behind the "rId" names. It starts at 1, so with three sheets they get rId1 to
        /// rId3 and the shared string part gets rId4.
        /// </summary>
        private int _iRelationshipNumber = 1;

        /// <summary>
        /// Takes everything after the first colon of a fixed marker string, turns dollar signs into
        /// spaces and trims. Traced: "$Revision: 1259 $" gives " 1259 $", then " 1259  ", then
        /// "1259".
        /// </summary>
        private string ElevateBuild()
        {
            /* this genrates a string containing the latest SVN Revision number of this file, Program......CS */
            string sRevision = "$Revision: 1259 $"; // won't do this directly as would replace the revision number!
            string sBuild = "x";
            int ColonIndex = 0;
            // With no colon in the string the result stays "x".
            if ((ColonIndex = sRevision.IndexOf(":")) != -1)
            {
                sBuild = sRevision.Substring(ColonIndex + 1);  // add one incase there is no white space between $ and the first numeral
                sBuild = sBuild.Replace('$', ' ');
                sBuild = sBuild.Trim();
            }
             return sBuild;
        }

        
        /// <summary>
        /// Validates the path and file name, creates the Word or spreadsheet package, and for Word
        /// also prepares the main part, the styles, the body and the border template. Any failure
        /// stops the setup and is reported through _AllOk and _sStatus; nothing is thrown to the
        /// caller.
        /// </summary>
        public ElevateDocX(string sPathName, string sFileName)
        {
            _sPathName = sPathName;
            _sFileName = sFileName;
            // An empty or blank file name only records the status. Because everything else sits in
            // the else branch, no package is created and _sWordDocName stays empty.
            if (_sFileName.Trim().Length == 0)
            {
                _sStatus = "zero length file name";
                _AllOk = false;
            }
            else
            {
                if (_sPathName.Trim().Length == 0)
                {
                    _sStatus = "zero length path";
                    _AllOk = false;
                    return;
                }
                else
                {
                    // Checks the path against the platform's invalid path characters, and the next
                    // check tests the file name against the invalid file name characters, so a
                    // separator inside the file name is rejected.
                    if (_sPathName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
                    {
                        _sStatus = "Path contains a bad Path Char";
                        _AllOk = false;
                        return;
                    }
                    else
                    {
                        if (_sFileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
                        {
                            _sStatus = "FileName contains a bad Name Char";
                            _AllOk = false;
                            return;

                        }
                        else
                        {
                            // Path and name are joined directly, so the path must already end with
                            // a separator. For example, "reports\" with "job1" becomes
                            // "reports\job1", and the next step turns it into "reports\job1.docx".
                            _sWordDocName = _sPathName.Trim() + _sFileName.Trim();
                            // The extension test ignores case, so "Out.XLSX" is kept as a
                            // spreadsheet and any other ending gets ".docx" appended.
                            if (!_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase) && !_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                            {
                                _sWordDocName = _sWordDocName + ".docx";
                                Trace.WriteLine(_sWordDocName);
                            }
                            // Creating the file on disk happens here, and any exception from it
                            // ends construction with _AllOk false.
                            try // create document object
                            {
                                if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    _worddoc = WordprocessingDocument.Create(_sWordDocName, WordprocessingDocumentType.Document);
                                }
                                else
                                {
                                    if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                                    {
                                        _xlsPackage = SpreadsheetDocument.Create(_sWordDocName, SpreadsheetDocumentType.Workbook);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _sStatus = "Document create exception " + ex.ToString();
                                _AllOk = false;
                                return;
                            }

                            // Word setup order: main part, then styles, then the in-memory
                            // document and body. The paragraphs written later use the
                            // ElevateNormal style id defined in the style part.
                            if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
                            {

                                try  // add MainDocumentPart
                                {
                                    _MainDocumentPart = _worddoc.AddMainDocumentPart();
                                }
                                catch (Exception ex)
                                {
                                    _sStatus = "Add Main Document Part exception " + ex.ToString();
                                    _AllOk = false;
                                    return;
                                }

                                try
                                {
                                    StyleDefinitionsPart styleDefinitionsPart1 = _MainDocumentPart.AddNewPart<StyleDefinitionsPart>();  // Add a StyleDefinitionsPart to the document.
                                    GenerateStyleDefinitionsPart1Content(styleDefinitionsPart1);  // Insert the code for the part into the document.
                                }
                                catch (Exception ex)
                                {
                                    _sStatus = "Style Part exception " + ex.ToString();
                                    _AllOk = false;
                                    return;
                                }


                                _document = new Document();
                                try
                                {
                                    _document.AddNamespaceDeclaration("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                }
                                catch (Exception ex)
                                {
                                    _sStatus = "Add Namespace Declaration exception " + ex.ToString();
                                    _AllOk = false;
                                    return;
                                }

                                try
                                {
                                    _body = new Body();
                                }
                                catch (Exception ex)
                                {
                                    _sStatus = "new Body() exception " + ex.ToString();
                                    _AllOk = false;
                                    return;
                                }

                                // Sets the kinds of the two template breaks once: PageBreak forces
                                // a new page, while LineBreak is a plain text-wrapping break.
                                PageBreak.Type = BreakValues.Page;
                                LineBreak.Type = BreakValues.TextWrapping;


                                _iParagraphIndex = 0; // have not added any paragraph at this stage so we can use 0.,
                                _CurrentPageNumber = 0;  // no pages to the doc yet
                                _SelectedFont = SELECT_NORMAL;
                                // The bottom border is a single line of size 4, in eighths of a
                                // point (half a point), with 1 point of space above the line and
                                // the automatic colour.
                                _paragraphBorders = new ParagraphBorders();
                                BottomBorder bottomBorder1 = new BottomBorder()
                                {
                                    Val = new EnumValue<BorderValues>(BorderValues.Single),
                                    Color = "auto",
                                    Size = (UInt32Value)4U,
                                    Space = (UInt32Value)1U
                                };
                                _paragraphBorders.Append(bottomBorder1);
                                _sStatus = "Document created Ok";
                                _AllOk = true;
                            }
                            else
                            {
                                // For spreadsheets nothing more is built yet; the workbook,
                                // worksheet and shared string parts are all created in
                                // SaveAndClose.
                                if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    _sStatus = "Step one Ok";
                                    _AllOk = true;

                                }
                                else
                                {
                                    _sStatus = "Unexpected file extension, " + _sWordDocName;
                                    _AllOk = false;

                                }
                            }



                        }
                    }

                }
            }
        }


        /// <summary>
        /// Stores one metadata value by field name. Matching is exact and case sensitive, unknown
        /// names are ignored, and the checked-by value is only stored for the key "EvateCheckedBy".
        /// </summary>
        public void EDocData(string sField, string sText)
        {
            switch (sField)
            {
                case "ElevateVersion":
                    _ElevateVersion = sText;
                    break;
                case "ElevateJobName":
                    _ElevateJobName = sText;
                    break;
                case "ElevateCalcTitle":
                    _ElevateCalcTitle = sText;
                    break;
                case "ElevateMadeBy":
                    _ElevateMadeBy = sText;
                    break;
                case "ElevateCompany":
                    _ElevateCompany = sText;
                    break;
                case "EvateCheckedBy":
                    _ElevateCheckedBy = sText;
                    break;
                case "ElevateReportDate":
                    _ElevateReportDate = sText;
                    break;
                case "ElevateTitle":
                    _ElevateTitle = sText;
                    break;
                case "ElevateDescription":
                    _ElevateDescription = sText;
                    break;
            }
        }


        // signature1 - caller sends up a bool flag to indicate whether this is the last page ot not - this is the only signature the caller needs to employ
        public void ETextOut(int iCol , int iRow ,string sText ,int iBorder ,int iAlign ,bool  bStartOnANewPage, int iSelectedFont,bool bLastPage)
        {
          

            // The last-page flag takes priority. All other arguments, including sText, are
            // ignored, and only the queued items are flushed, without a trailing page break.
            if (bLastPage)
            {
                AddPage(THIS_IS_THE_LAST_PAGE);
                return;
            }

             // The queue is flushed before the page counter goes up. The already queued items keep
             // their old page number and this item gets the new one.
             if (bStartOnANewPage)
            {
                AddPage();  // adds anything in list to _alParagraph for printing, adds a page break via  BeginNewParagraph(START_ON_A_NEW_PAGE);
                _CurrentPageNumber++;                            
            }
            // The font code is remembered so the short ETextOut overload and EImageOut can reuse
            // it.
            _SelectedFont = iSelectedFont;

            stTextOut TextOut = new stTextOut(iCol, iRow, sText, iAlign,_CurrentPageNumber,iSelectedFont,iBorder,THIS_IS_NOT_AN_IMAGE,IMAGE_FILE_NAME_NOT_USED,NULL_IMAGE_ID,IMAGE_WIDTH_ZERO,IMAGE_HEIGHT_ZERO);
            _lstTextOut.Add(TextOut); // hold items in this list that go on the next page then dump the list to a page producing function when a new page marked
        }

        /* this function will use the values and defaults from the last ETextOut action in the function parameters */
        public void ETextOut(int iCol, int iRow, string sText)
        {
            // Queues a left-aligned text item with no border, using the last font code and the
            // current page. This overload never starts a new page and never flushes.
            stTextOut TextOut = new stTextOut(iCol, iRow, sText, TA_LEFT, _CurrentPageNumber, _SelectedFont, BORDER_NONE, THIS_IS_NOT_AN_IMAGE, IMAGE_FILE_NAME_NOT_USED, NULL_IMAGE_ID, IMAGE_WIDTH_ZERO, IMAGE_HEIGHT_ZERO);
            _lstTextOut.Add(TextOut); // hold items in this list that go on the next page then dump the list to a page producing function when a new page marked
        }
        /// <summary>
        /// Image overload without caption text; it forwards an empty string as the text.
        /// </summary>
        public void EImageOut(int iCol, int iRow, int iAlign, string sImageFileName, bool bStartOnANewPage, int iImageMaxWidthInmm, int iImageMaxHeightInmm)
        {
            EImageOut(iCol,iRow,iAlign,sImageFileName,bStartOnANewPage,iImageMaxWidthInmm,iImageMaxHeightInmm,NULL_STRING);
        }
        /// <summary>
        /// Queues an image item with a maximum width and height in millimetres. In a spreadsheet
        /// only a nonempty sText of the item is written, as a cell, and the picture itself goes
        /// only into Word output.
        /// </summary>
        public void EImageOut(int iCol, int iRow, int iAlign, string sImageFileName, bool bStartOnANewPage, int iImageMaxWidthInmm, int iImageMaxHeightInmm,string sText)
        {

            // Same page handling as ETextOut: flush the queue first, then raise the page counter.
            if(bStartOnANewPage)
            {
                AddPage();  // adds anything in list to _alParagraph for printing, adds a page break via  BeginNewParagraph(START_ON_A_NEW_PAGE);
                _CurrentPageNumber++;
            }
            


            stTextOut TextOut = new stTextOut(iCol, iRow, sText, iAlign, _CurrentPageNumber, _SelectedFont, BORDER_NONE, THIS_IS_AN_IMAGE, sImageFileName, ui32UniqueImageId, iImageMaxWidthInmm, iImageMaxHeightInmm);
            // An id is taken for every queued image, even if the file later turns out to be
            // missing or of an unknown type.
            ui32UniqueImageId = (uint)ui32UniqueImageId + 1U;
            _lstTextOut.Add(TextOut); // hold items in this list that go on the next page then dump the list to a page producing function when a new page marked
        }

        /// <summary>
        /// Flush for an ordinary page change, which adds a page break whenever the page counter is
        /// nonzero.
        /// </summary>
        private void AddPage()
        {
            AddPage(NOT_THE_LAST_PAGE);
        }
        /// <summary>
        /// Writes the queued items of one page. It sorts them by row, walks each group of items
        /// sharing a row, sorts that group by column and writes it as a Word paragraph or a
        /// spreadsheet row. For Word, blank paragraphs stand in for skipped row numbers. For
        /// spreadsheets, the page's rows become one new SheetData.
        /// </summary>
        private void AddPage(bool bLastPage)
        {
            int i;
            int k = 0;

            // With an empty queue a page break paragraph is still added when the counter is
            // nonzero and this is not the last page, so two new-page requests with nothing between
            // them leave an empty page.
            if (_lstTextOut.Count < 1)
            { // nothing to add to the page, but, if this is not the last page, add the page break anyway..
                if ((_CurrentPageNumber != 0) && (bLastPage == false))
                {
                    BeginNewParagraph(START_ON_A_NEW_PAGE);  // then allow a new page to be started
                }
                return;
            }
            // The queue is copied to an array and sorted by row. Items within a row may end up in
            // any order here, which is why each row group is sorted again by column below.
            stTextOut[] arrByRow = new stTextOut[_lstTextOut.Count];
            _lstTextOut.CopyTo(arrByRow);
            stTextOutComparer TOComparer = new stTextOutComparer();

            // sort to order rows
            TOComparer.ComparisonMethod = stTextOutComparer.ComparisonType.Row;  // sort by rows first
            Array.Sort(arrByRow, TOComparer);

            int iCurrentRow = 0;
            int iRangeMin = 0;
            int iItemsInRow = 0;
            // Whenever the page counter is nonzero, the rows of this flush are preceded by a
            // paragraph that holds only a page break.
            if ((_CurrentPageNumber != 0))  // do this whenever it is not the first page
            {
                BeginNewParagraph(START_ON_A_NEW_PAGE);  // then allow a new page to be started
            }
            bool aok = true;
            // Spreadsheet rows from the previous page were already moved into a SheetData, so the
            // list starts empty for this page.
            if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
            {
                _RowList.Clear();
            }
            // Each pass handles one group of items sharing a row number, starting at iRangeMin in
            // the row-sorted array, until every item has been consumed.
            while (aok)
            {
                //first row
                iCurrentRow = arrByRow[iRangeMin].Row;
                iItemsInRow = 0;



                // add indent rows
                while (k++ < iCurrentRow)
                {
                    // The loop above adds a blank ElevateNormal paragraph for each row number
                    // skipped since the last row; k is raised even when the test fails. Traced:
                    // rows 0 then 3 give the row 0 line, two blanks, then the row 3 line. A first
                    // row of 2 gives two blanks before it. For spreadsheets only k advances.
                    if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
                    {
                        BeginNewParagraph();
                        Paragraph para1 = (Paragraph)_alParagraph[_iParagraphIndex];
                        ParagraphProperties paraprop = new ParagraphProperties();
                        ParagraphStyleId paragraphstyleid = new ParagraphStyleId() { Val = "ElevateNormal" };
                        paraprop.Append(paragraphstyleid);
                        para1.Append(paraprop);
                    }
                }

                // find end of 1st row and max value of columns for range in this page
                for (i = iRangeMin; i < arrByRow.Length; i++)
                {
                    // Counts how many consecutive items from iRangeMin share the current row; the
                    // first differing row, or the end of the array, stops the count.
                    if (arrByRow[i].Row == iCurrentRow)
                    {
                        iItemsInRow++;
                        if ((i + 1) >= arrByRow.Length)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // copy all the items for this row into an array and sort them by Col
                stTextOut[] arrOut = new stTextOut[iItemsInRow];
                // Only this row's items are copied out and sorted by column, so tab stops and runs
                // are created left to right.
                Array.Copy(arrByRow, iRangeMin, arrOut, 0, iItemsInRow);
                TOComparer.ComparisonMethod = stTextOutComparer.ComparisonType.Col;
                Array.Sort(arrOut, TOComparer);
                if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Tab stops are rebuilt for every row, so each paragraph carries only the
                    // stops for its own items.
                    _lstTabStops.Clear();
                    Tabs tabs1 = new Tabs();
                    BeginNewParagraph();
                    Paragraph para1 = (Paragraph)_alParagraph[_iParagraphIndex];
                    ParagraphProperties paraprop = new ParagraphProperties();

                    ParagraphStyleId paragraphstyleid = new ParagraphStyleId() { Val = "ElevateNormal" };
                    paraprop.Append(paragraphstyleid);

                    bool bAddTabDef = false;
                    bool bAddBorder = false;
                    DocumentFormat.OpenXml.Wordprocessing.Text text1 = new DocumentFormat.OpenXml.Wordprocessing.Text();
                    for (int e = 0; e < arrOut.Length; e++)
                    {                      
                        // Each item adds exactly one tab stop at Col times 56, with the kind taken
                        // from its alignment: centre, right, or left for anything else.
                        switch (arrOut[e].Align)
                        { 
                            case TA_CENTER:
                                _lstTabStops.Add( 
                                    new TabStop()
                                    {
                                        Val = TabStopValues.Center,
                                        Position=arrOut[e].Col * CHAR_COL_POS_MULTIPLIER
                                    }
                                );
                            break;
                            case TA_RIGHT:
                                _lstTabStops.Add(
                                    new TabStop()
                                    {
                                        Val = TabStopValues.Right,
                                        Position = arrOut[e].Col * CHAR_COL_POS_MULTIPLIER
                                    }
                                );
                                break;
                            default:
                                _lstTabStops.Add(
                                    new TabStop()
                                    {
                                        Val = TabStopValues.Left,
                                        Position = arrOut[e].Col * CHAR_COL_POS_MULTIPLIER
                                    }
                                );
                                break;
                        }
                        // Items in column 0 get no tab stop in the paragraph, but their stop still
                        // stays in _lstTabStops so that index e keeps pointing at item e's stop.
                        if (arrOut[e].Col != 0)
                        {
                            bAddTabDef = true;
                            tabs1.Append(_lstTabStops[e]);
                        }
                        // One bordered item is enough for the whole paragraph to get the bottom
                        // border.
                        if (arrOut[e].Border != BORDER_NONE)
                        {
                            bAddBorder = true;
                        }
                    }
                    if (bAddTabDef)
                    {
                        paraprop.Append(tabs1);
                    }
                    if (bAddBorder)
                    {
                        paraprop.ParagraphBorders = (ParagraphBorders)_paragraphBorders.CloneNode(true);
                    }
                    // Paragraph properties are appended before any run, so the style, border and
                    // tabs precede the text in the paragraph.
                    para1.Append(paraprop);

                    // Second pass over the column-sorted items, now emitting one run per item, or
                    // a picture or a message run for images.
                    for (int e = 0; e < arrOut.Length; e++)
                    {
                       
                        if (arrOut[e].bIsImage)
                        {
                            // add the image to the document as an image part of the matching type
                            string sImageFileName = arrOut[e].sImageFullPathName;
                            // Images whose file is missing produce a visible " <Specified File
                            // (...) not found>" run instead of a picture.
                            if (File.Exists(sImageFileName))
                            {
                                ImagePartType iptImagePartType = ImagePartType.Bmp;
                                // text1 doubles as a marker: "Ok" means a supported extension was
                                // found, and any other value holds the message already written.
                                text1.Text = "Ok";
                                string sEx = Path.GetExtension(sImageFileName);
                                sEx = sEx.ToLower();
                                // The extension is lower-cased before matching, so "plan.JPG" maps
                                // to Jpeg, while ".jpeg" and ".tiff" fall through to the
                                // unknown-type message.
                                switch (sEx)
                                {
                                    case ".bmp":
                                        iptImagePartType = ImagePartType.Bmp;
                                        break;
                                    case ".emf":
                                        iptImagePartType = ImagePartType.Emf;
                                        break;
                                    case ".gif":
                                        iptImagePartType = ImagePartType.Gif;
                                        break;
                                    case ".ico":
                                        iptImagePartType = ImagePartType.Icon;
                                        break;
                                    case ".jpg":
                                        iptImagePartType = ImagePartType.Jpeg;
                                        break;
                                    case ".pcx":
                                        iptImagePartType = ImagePartType.Pcx;
                                        break;
                                    case ".png":
                                        iptImagePartType = ImagePartType.Png;
                                        break;
                                    case ".tif":
                                        iptImagePartType = ImagePartType.Tiff;
                                        break;
                                    case ".wmf":
                                        iptImagePartType = ImagePartType.Wmf;
                                        break;
                                    default:
                                        text1.Text = " <Specified File type ("+sEx+") unknown>";
                                        Run run2 = new Run();
                                        run2.Append(text1.CloneNode(true));
                                        para1.Append(run2);
                                        break;
                                }



                                // A picture is only added when the extension was recognised; the
                                // extension test here always holds inside the Word branch.
                                if ((text1.Text == "Ok")&& (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase)))
                                {
                                    Run run1 = new Run();
                                    AddImageFromFileThisParagraphThisRun(arrOut[e].ui32ImageId, arrOut[e].Col, arrOut[e].Row, arrOut[e].Align,sImageFileName, iptImagePartType, para1,run1, arrOut[e].iImageMaxWidthInmm, arrOut[e].iImageMaxHeightInmm);
                                }
                            }
                            else
                            {
                                Run run1 = new Run();
                                text1.Text = " <Specified File ("+sImageFileName+") not found>";
                                run1.Append(text1.CloneNode(true));
                                para1.Append(run1);
                            }

                        }
                        else
                        {
                           

                            // bWatch records whether this item gets its own run properties instead
                            // of the ElevateNormal style font.
                            bool bWatch = false;
                        
                            RunProperties newRunProp = new RunProperties();
                            if (arrOut[e].SelectedFont != SELECT_NORMAL) // meaning there is some font value specified other than the normal 0
                            {
                                bWatch = true;
                                // Font codes, with sizes in half points: 1 and any unlisted
                                // nonzero code give Arial bold 17.5 pt, 2 gives Arial bold 7 pt,
                                // and 3 gives Times New Roman italic 7 pt. Code 0 keeps the
                                // style's 7 pt Times New Roman.
                                switch (arrOut[e].SelectedFont)
                                {
                                    case SELECT_HEADING_1: // this serves as a heading selection so..

                                        newRunProp = new RunProperties(
                                        new RunFonts() { Ascii = "Arial", HighAnsi = "Arial", ComplexScript = "Arial" },
                                        new Bold(),
                                        new FontSize() { Val = "35" },
                                        new FontSizeComplexScript() { Val = "35" });
                                            break;
                                    case SELECT_HEADING_2:
                                        newRunProp = new RunProperties(
                                        new RunFonts() { Ascii = "Arial", HighAnsi = "Arial", ComplexScript = "Arial" },
                                        new Bold(),
                                        new FontSize() { Val = "14" },
                                        new FontSizeComplexScript() { Val = "14" });
                                            break;
                                    case SELECT_HEADING_3:
                                        newRunProp = new RunProperties(
                                        new RunFonts() { Ascii = "Times New Roman", HighAnsi = "Times New Roman", ComplexScript = "Times New Roman" },
                                        new Italic(),
                                        new FontSize() { Val = "14" },
                                        new FontSizeComplexScript() { Val = "14" });
                                            break;
                                    default:
                                        // heading style 1 & any other 
                                        newRunProp = new RunProperties(
                                        new RunFonts() { Ascii = "Arial", HighAnsi = "Arial", ComplexScript = "Arial" },
                                        new Bold(),
                                        new FontSize() { Val = "35" },
                                        new FontSizeComplexScript() { Val = "35" });
                                        break;
                                }
                            }

                            // need to set to true for each run accordingly
                            Run run1 = new Run();
                            //
                            // mimic tab indentation
                            if (arrOut[e].Col != 0)
                            {
                                // Each item in a nonzero column starts with one tab character,
                                // which moves the text to the next tab stop right of what is
                                // already on the line. As the stops are column-sorted, the n-th
                                // such item normally lands on the n-th stop.
                                TabChar tabThisOne = new TabChar();
                                run1.Append(tabThisOne); // append a tab for indentation in addition to what's specified
                            }
                            if (bWatch)
                            {
                                run1.RunProperties = newRunProp;
                            }

                            // The item's text goes into a fresh Text element per run, so items
                            // never share elements.
                            DocumentFormat.OpenXml.Wordprocessing.Text text = new DocumentFormat.OpenXml.Wordprocessing.Text(arrOut[e].Text);
                            run1.Append(text);
                            para1.Append(run1);
                        }

                    }
                }
                else
                {
                    // Spreadsheet branch: one row of cells per row group, with the row number and
                    // the column numbers used directly as one-based cell positions.
                    if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                    {
                        //  add the rows one sheeet(the "arrOut[]" array) at a time
                        _CellList.Clear();
                        int iNextRow = arrOut[0].Row;
                        // while we are still on the same row, add a cell for each instance of same row...
                        for (int e = 0; e < arrOut.Length; e++)
                        {
                            // Items with null or empty text, such as image items without a
                            // caption, produce no cell.
                            if (arrOut[e].Text != null && arrOut[e].Text.Length > 0)
                            {
                                int iCol= arrOut[e].Col;               
                                string cellValueX = arrOut[e].Text;
                                AddCell(iNextRow, iCol, cellValueX);
                            }
                        }
                        // A row group whose items all had empty text adds no Row at all.
                        if (_CellList.Count > 0)
                        {
                            AddRow(iCurrentRow);
                        }
                    }
                
                }
                // Skips past the items just written. When iRangeMin reaches the array length,
                // every row group has been written and the loop ends.
                iRangeMin += iItemsInRow;  // so next tiem we look after those we already did

                if (iRangeMin >= arrByRow.Length)
                {
                    aok = false; // exit loop ...done
                }
            }
            // Clearing the queue after the flush means the next page starts empty. The spreadsheet
            // rows are then stored as one sheet, but only if this page produced any.
            _lstTextOut.Clear();// clear list for next time
            // for .xlsx and if we have any data to show
            if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase) && (_RowList.Count>0))
            {
                // the rows of this page are in _RowList, store them as one sheet
                AddSheetData();

            }

        }


        /// <summary>
        /// Starts a plain paragraph with no page break.
        /// </summary>
        public void BeginNewParagraph()
        {
            BeginNewParagraph(false);
        }

        /// <summary>
        /// For Word, adds a new empty paragraph to _alParagraph and makes it the current one,
        /// optionally holding a page break run. For spreadsheets it only reports success, and any
        /// other extension is reported as a failure.
        /// </summary>
        public void BeginNewParagraph(bool bStartOnNewPage)
        {
            /// only applies to the .DOCX doc type
            if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
            {
                try  // Begin the paragraph to be used to write the output text
                {
                    // ArrayList.Add returns the index of the new entry, so _iParagraphIndex always
                    // points at the paragraph just added.
                    _iParagraphIndex = _alParagraph.Add(new Paragraph());

                    // add a page break to the new paragraph when a new page is requested
                    if (bStartOnNewPage)
                    {
                        Run run1 = new Run();
                        // The template break is cloned, because the same element cannot sit in two
                        // runs.
                        run1.Append(PageBreak.CloneNode(true));
                        Paragraph onepara = (Paragraph)_alParagraph[_iParagraphIndex];
                        onepara.Append(run1);
                    }
                }
                catch (Exception ex)
                {
                    _sStatus = "BeginNewParagraph exception " + ex.ToString();
                    _AllOk = false;
                    return;
                }
                _sStatus = "BeginNewParagraph Ok ";
                _AllOk = true;
            }
            else
            {
                if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                {
                    _sStatus = "BeginNewParagraph Ok ";
                    _AllOk = true;
                }
                else
                {
                    _sStatus = "BeginNewParagraph unexpected file extension " + _sWordDocName;
                    _AllOk = false;
                }
            }
            return;
        }
        /// <summary>
        /// Writes the stored metadata into the Word package's core properties. Creator defaults to
        /// "Elevate Build:" plus ElevateBuild(), and description defaults to "An Elevate document".
        /// When both the calc title and the title are set, the title wins because it is assigned
        /// last; empty values leave title and subject untouched.
        /// </summary>
        private void SetDocxPackageProperties(OpenXmlPackage document)
        {
            if (string.IsNullOrEmpty(_ElevateVersion))
            {
                _ElevateVersion = "Elevate Build:" + ElevateBuild();
            }
            document.PackageProperties.Creator = _ElevateVersion;  // elevate build

            if (!string.IsNullOrEmpty(_ElevateCalcTitle))
            {
                document.PackageProperties.Title = _ElevateCalcTitle;
            }

            if (string.IsNullOrEmpty(_ElevateDescription))
            {
                _ElevateDescription = "An Elevate document";
            }
            document.PackageProperties.Description = _ElevateDescription;

            if (!string.IsNullOrEmpty(_ElevateTitle))
            {
                document.PackageProperties.Title = _ElevateTitle;
            }
            if (!string.IsNullOrEmpty(_ElevateJobName))
            {
                document.PackageProperties.Subject = _ElevateJobName;
            }
        }

        /// <summary>
        /// Same property rules as the Word version, applied to the spreadsheet package.
        /// </summary>
        private void SetXlsxPackageProperties(OpenXmlPackage document)
        {

            if (string.IsNullOrEmpty(_ElevateVersion))
            {
                _ElevateVersion = "Elevate Build:" + ElevateBuild();
            }
            document.PackageProperties.Creator = _ElevateVersion;  // elevate build

            if (!string.IsNullOrEmpty(_ElevateCalcTitle))
            {
                document.PackageProperties.Title = _ElevateCalcTitle;
            }

            if (string.IsNullOrEmpty(_ElevateDescription))
            {
                _ElevateDescription = "An Elevate document";
            }
            document.PackageProperties.Description = _ElevateDescription;

            if (!string.IsNullOrEmpty(_ElevateTitle))
            {
                document.PackageProperties.Title = _ElevateTitle;
            }
            if (!string.IsNullOrEmpty(_ElevateJobName))
            {
                document.PackageProperties.Subject = _ElevateJobName;
            }
        }


        /// <summary>
        /// Assembles and writes the file. For Word it moves the paragraphs into the body, adds the
        /// page setup and disposes the package. For spreadsheets it builds the workbook, one
        /// worksheet per stored SheetData and the shared string table, then closes. Items still
        /// queued are not flushed here, so the last-page ETextOut must come first.
        /// </summary>
        public void SaveAndClose()
        {
            int i;


            if (_sWordDocName.EndsWith(".docx", System.StringComparison.OrdinalIgnoreCase))
            {

                try
                {

                    // Paragraphs go into the body in the order they were created, which is page
                    // order, with each page break paragraph at the start of its page.
                    for (i = 0; i < _alParagraph.Count; i++)
                    {
                        Paragraph p = (Paragraph)_alParagraph[i];

                        _body.Append(p);
                    }


                    // Page setup in twentieths of a point: 12240 by 15840 is 8.5 by 11 inches, and
                    // the side margins of 720 are half an inch each. Top and bottom margins are 10
                    // and 20, and the header and footer distances are zero.
                    SectionProperties sectionProperties1 = new SectionProperties() { RsidR = "003B0EEA", RsidSect = "00831C52" };
                    PageSize pageSize1 = new PageSize() { Width = (UInt32Value)12240U, Height = (UInt32Value)15840U, Code = (UInt16Value)1U };
                    PageMargin pageMargin1 = new PageMargin() { Top = 10, Right = (UInt32Value)720U, Bottom = (Int32Value)20, Left = (UInt32Value)720U, Header = (UInt32Value)0U, Footer = (UInt32Value)0U, Gutter = (UInt32Value)0U };
                    Columns columns1 = new Columns() { Space = "720" };
                    DocGrid docGrid1 = new DocGrid() { LinePitch = 360 };
                    sectionProperties1.Append(pageSize1);
                    sectionProperties1.Append(pageMargin1);
                    sectionProperties1.Append(columns1);
                    sectionProperties1.Append(docGrid1);
                    _body.Append(sectionProperties1);
                    _document.Append(_body);

                    SetDocxPackageProperties(_worddoc);
                    // The document is attached to the main part only now, after the body is
                    // complete; disposing the package then writes all parts to the file.
                    _MainDocumentPart.Document = _document;
                    _worddoc.Dispose();
                }
                catch (Exception ex)
                {
                    _sStatus = "SaveAndClose exception " + ex.ToString();
                    _AllOk = false;
                    return;
                }
                _sStatus = "SaveAndClose Ok ";
                _AllOk = true;
            }
            else
            {
                // Spreadsheet assembly. It only works from state gathered during the flushes: the
                // stored SheetData list, the tab titles and the shared string items.
                if (_sWordDocName.EndsWith(".xlsx", System.StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        //Create the initial part structure and the workbook. At a minimum, every workbook part must contain a WorkbookPart, a
                        //WorksheetPart, and a Sheets object. The Sheets object contains one or more Sheet objects with attributes including a
                        //relationship ID, a sheet ID, and the sheet name.
                        Workbook workbook = new Workbook();
                        // must have this or the the r:id attribute in sheet for loading will not be recognized as relationship dependent in Excel (Excel opens Ok!) 
                        workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

                        //Create the Sheets object
                        int iSheetDataCount = _SheetDataList.Count;
                        Sheets sheets = new Sheets();
                        // Each sheet gets the next "rId" name, SheetId i + 1, and the same id for
                        // its relationship. Traced: with three sheets and two titles the names are
                        // the two titles and then "rId3".
                        for (i = 0; i < iSheetDataCount; i++)
                        {
                            // add relationship ID base string+indexed increment
                            string rId = sRelationshipIdBaseString + _iRelationshipNumber;
                            _sRelationshipIdList.Add(rId);
                            // A sheet beyond the end of the title list is named after its
                            // relationship id.
                            if (i > (_sTabTitleList.Count - 1))
                            {
                                Sheet sheet = new Sheet() { Name = rId, SheetId = Convert.ToUInt32(i + 1), Id = rId };
                                sheets.Append(sheet);
                            }
                            else
                            {
                                Sheet sheet = new Sheet() { Name = _sTabTitleList[i], SheetId = Convert.ToUInt32(i + 1), Id = rId };
                                sheets.Append(sheet);
                            }
                            _iRelationshipNumber++;
                        }

                        //Create the Workbook
                        FileVersion fileVersion = new FileVersion() { ApplicationName = "xl", LastEdited = "4", LowestEdited = "4", BuildVersion = "4506" };
                        // FileVersion must come before Sheets in the workbook element, so the
                        // order of these appends matters.
                        workbook.Append(fileVersion);
                        workbook.Append(sheets);

                        //Create a WorkbookPart in the SpreadsheetDocument, and insert the Workbook object to it.
                        WorkbookPart workbookPart1 = _xlsPackage.AddWorkbookPart();
                        // The WorkbookPart is created only here, after all pages are known, and
                        // receives the workbook that lists every sheet.
                        workbookPart1.Workbook = workbook;

                        //Create a worksheet for each worsheet part and insert the SheetData
                        for (i = 0; i < iSheetDataCount; i++)
                        {
                            Worksheet wsWorkSheet = new Worksheet();
                            wsWorkSheet.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

                            // Each stored SheetData moves into its own worksheet, in the same
                            // order as the Sheet entries built above.
                            wsWorkSheet.Append(_SheetDataList[i]);

                            //Add a worksheet to each WorksheetPart
                            WorksheetPart worksheetPart = workbookPart1.AddNewPart<WorksheetPart>(_sRelationshipIdList[i]);
                            // The worksheet part is created with the same relationship id as its
                            // Sheet entry, which is how the workbook finds each sheet's data.
                            worksheetPart.Worksheet = wsWorkSheet;

                        }


                        // add sharedstrings support
                        String rIdsharedStrings = sRelationshipIdBaseString + _iRelationshipNumber;
                        // The shared string part takes the next relationship id after the sheets.
                        _sRelationshipIdList.Add(rIdsharedStrings);
                        _iRelationshipNumber++;

                        SharedStringTablePart shareStringPart = workbookPart1.AddNewPart<SharedStringTablePart>(rIdsharedStrings);

                        // Create the SharedStrings object.
                        SharedStringTable sharedStrings1 = new SharedStringTable();
                        // Items are appended in list order, so the indices handed out by
                        // GetAddSharedStringReference match their positions in the table.
                        foreach (SharedStringItem sharedstringitem in _SharedStringItemList)
                        {
                            sharedStrings1.Append(sharedstringitem);
                        }

                        shareStringPart.SharedStringTable = sharedStrings1;
                        // end shared strings

                        //set up any package properties
                        SetXlsxPackageProperties(_xlsPackage);

                        //Close the SpreadsheetDocument, dispose
                        _xlsPackage.Close();
                        // Close, then Dispose, so the workbook is written to disk here; any
                        // exception is reported through status and stops the method.
                        _xlsPackage.Dispose();

                    }
                    catch (Exception ex)
                    {
                        _sStatus = "SaveAndClose exception " + ex.ToString();
                        _AllOk = false;
                        return;
                    }
                    _sStatus = "SaveAndClose Ok ";
                    _AllOk = true;


                }


            }
        }

        /// <summary>
        /// The Word package; it stays null when the output is a spreadsheet.
        /// </summary>
        public WordprocessingDocument WordDoc
        {
            get
            {
                return (_worddoc);
            }
        }

        /// <summary>
        /// Reading gives the outcome of the last step. Assigning any value, even true, sets it to
        /// false.
        /// </summary>
        public Boolean AllOk
        {
            get
            {
                return (_AllOk);
            }
            set
            {
                _AllOk = false;
            }
        }
        /// <summary>
        /// The getter joins the flag and the text, for example "True, Document created Ok". The
        /// setter stores the new text and always sets _AllOk to false.
        /// </summary>
        public string Status
        {
            get
            {
                return (_AllOk + ", " + _sStatus);
            }
            set
            {
                _sStatus = value;
                _AllOk = false;
            }
        }

        public string PathName
        {
            get
            {
                return ( _sPathName );
            }
        }
        public string FileName
        {
            get
            {
                return (_sFileName);
            }
        }
        public string WordDocName
        {
            get
            {
                return ( _sWordDocName );
            }
        }
        public string PropertyCreator
        {
            get
            {
                return (_PropertyCreator);
            }
            set
            {
                _PropertyCreator = value;
            }
        }

        public string PropertyDescription
        {
            get
            {
                return (_PropertyDescription);
            }

            set
            {
                _PropertyDescription = value;
            }
        }

        /// <summary>
        /// Embeds an image file as a floating picture behind the text and adds it to the paragraph
        /// in its own run. The picture is scaled to fit the maximum box while keeping its aspect
        /// ratio, and it is offset by column and row from the margins. Returns false and records
        /// the exception text if reading the file or building the drawing fails.
        /// </summary>
        public bool AddImageFromFileThisParagraphThisRun(UInt32Value ui32ThisUniqueImageId,
                int iCol, int iRow, int  iAlign, string sThisImageFileName,ImagePartType iptType, Paragraph para1, Run run1, int iImageMaxWidthmm, int iImageMaxHeightmm)
        {

           
            bool bToWord = true;  // write the image as an anchored Word drawing
            bool bOk = true;



            try
            {

                Int64Value iavDispWidthMM = 1000;
                Int64Value iavDispHeightMM = 0;
                Int64Value iavDispWidthEmu = 1000;
                Int64Value iavDispHeightEmu = 0;
                // First pass over the file, only to read its pixel size and resolution; the bytes
                // are embedded by a second, separate read below.
                using (FileStream fsImageFile = new FileStream(sThisImageFileName, FileMode.Open, FileAccess.Read))
                using (System.Drawing.Image imageFile = System.Drawing.Image.FromStream(fsImageFile))
                {
                    double dHres = imageFile.HorizontalResolution;
                    double dVres = imageFile.VerticalResolution;

                    int iImageWidthPx = imageFile.Width;
                    int iImageHeightPx = imageFile.Height;


                    // Pixels divided by dots per inch give inches, and times 25.4 gives
                    // millimetres. For example, 600 by 300 pixels at 96 dpi is 158.75 by 79.375
                    // mm.
                    double dImageWidthInch = iImageWidthPx / dHres;
                    double dImageHeightInch = iImageHeightPx / dVres;
                    double dImageWidthmm = dImageWidthInch * 25.4;
                    double dImageHeightmm = dImageHeightInch * 25.4;

                    double dRatioY = dImageHeightmm / iImageMaxHeightmm;
                    double dRatioX = dImageWidthmm / iImageMaxWidthmm;

                    // The larger of the two ratios decides the scale, so the picture fits both
                    // limits. Continuing the example with a 100 by 100 mm box: the ratios are
                    // 0.79375 and 1.5875, giving about 100 by 50 mm. A picture smaller than the
                    // box is enlarged.
                    double dzoom = Math.Max(dRatioY, dRatioX);

                    // The size is truncated to whole millimetres and then converted at 36000 EMU
                    // per millimetre, so 50 mm becomes 1800000.
                    iavDispWidthMM = (long)(dImageWidthmm / dzoom);
                    iavDispWidthEmu = iavDispWidthMM * 36000;

                    iavDispHeightMM = (long)(dImageHeightmm / dzoom);
                    iavDispHeightEmu = iavDispHeightMM * 36000;
                }
                    // The image part type comes from the caller's extension mapping, and its
                    // relationship id is what the picture's Blip references below.
                    ImagePart imagepart = _MainDocumentPart.AddImagePart(iptType);
                    using (FileStream stream = new FileStream(sThisImageFileName, FileMode.Open, FileAccess.Read))
                    {
                        imagepart.FeedData(stream);
                    }

                    // Each column moves the picture 127000 EMU to the right, which is 10 points at
                    // 12700 EMU per point.
                    Int64Value iiMarginCol = iCol; // horizontal shift, positive moves the image to the right
                    iiMarginCol = iiMarginCol * 127000; // shift per column

                    // Each row moves the picture 114300 EMU down, which is 9 points.
                    Int64Value iiMarginRow = iRow;
                    iiMarginRow = iiMarginRow * 114300; // shift per row


                    // Create a RunProperties object for the run holding the image
                    RunProperties newRunProp1 = new RunProperties();

                    Drawing drawingImage = null;
                    if (bToWord)
                    {
                        newRunProp1.Append(new NoProof());
                        run1.RunProperties = newRunProp1;  //  to use word image

                        // Anchored rather than inline: the picture sits behind the text, may
                        // overlap other content, lays out inside table cells, and keeps 114300 EMU
                        // (9 points) clear left and right.
                        DocumentFormat.OpenXml.Drawing.Wordprocessing.Anchor anchor1 = new DocumentFormat.OpenXml.Drawing.Wordprocessing.Anchor()
                        {  // see ECMA-376-1_5th_edition_December_2016
                            DistanceFromTop = (UInt32Value)0U,
                            DistanceFromBottom = (UInt32Value)0U,
                            DistanceFromLeft = (UInt32Value)114300U,
                            DistanceFromRight = (UInt32Value)114300U,
                            SimplePos = false,
                            RelativeHeight = (UInt32Value)251658240U,
                            BehindDoc = true,
                            Locked = false,
                            LayoutInCell = true,
                            AllowOverlap = true
                        };
                        anchor1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.SimplePosition() { X = 0L, Y = 0L });

                        DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalPosition horizontalPosition1;
                        // Right alignment positions the picture from the right margin, shifted
                        // left by its own display width so that it ends where that margin area
                        // begins. The column offset is not used in that case.
                        if (iAlign == TA_RIGHT)
                        {
                            horizontalPosition1 = new DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalPosition() { RelativeFrom = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.RightMargin };
                            horizontalPosition1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.PositionOffset() { Text = (-(long)iavDispWidthEmu).ToString() });
                        }
                        else
                        {
                            // Any other alignment places the picture from the left margin, shifted
                            // by the column offset.
                            horizontalPosition1 = new DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalPosition() { RelativeFrom = DocumentFormat.OpenXml.Drawing.Wordprocessing.HorizontalRelativePositionValues.LeftMargin };
                            horizontalPosition1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.PositionOffset() { Text = (iiMarginCol).ToString() });
                        }
                        anchor1.Append(horizontalPosition1);

                        // The vertical position is always taken from the top margin of the page,
                        // shifted by the row offset, no matter where the paragraph falls.
                        DocumentFormat.OpenXml.Drawing.Wordprocessing.VerticalPosition verticalPosition1 = new DocumentFormat.OpenXml.Drawing.Wordprocessing.VerticalPosition() { RelativeFrom = DocumentFormat.OpenXml.Drawing.Wordprocessing.VerticalRelativePositionValues.TopMargin };
                        verticalPosition1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.PositionOffset() { Text = (iiMarginRow).ToString() });
                        anchor1.Append(verticalPosition1);

                        // Extent and the Transform2D extents below both use the scaled display
                        // size, so the frame and the picture match.
                        anchor1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = iavDispWidthEmu, Cy = iavDispHeightEmu });
                        anchor1.Append(
                            new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                            {
                                LeftEdge = iiMarginCol,
                                TopEdge = 0L,
                                RightEdge = iiMarginRow,
                                BottomEdge = 0L
                            });
                        anchor1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.WrapNone());
                        // The drawing id and name come from the per-image counter and the full
                        // file name; the same pair is repeated in the picture properties.
                        anchor1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties() { Id = ui32ThisUniqueImageId, Name = sThisImageFileName });

                        DocumentFormat.OpenXml.Drawing.GraphicFrameLocks graphicFrameLocks1 = new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true };
                        graphicFrameLocks1.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
                        anchor1.Append(new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(graphicFrameLocks1));

                        // Embed ties the picture to the image part added above, through the main
                        // part's relationship id.
                        DocumentFormat.OpenXml.Drawing.Blip blip1 = new DocumentFormat.OpenXml.Drawing.Blip(
                            new DocumentFormat.OpenXml.Drawing.BlipExtensionList(new DocumentFormat.OpenXml.Drawing.BlipExtension() { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" })
                        )
                        { Embed = _MainDocumentPart.GetIdOfPart(imagepart), CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print };

                        DocumentFormat.OpenXml.Drawing.Pictures.Picture picture1 = new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                            new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties() { Id = ui32ThisUniqueImageId, Name = sThisImageFileName },
                                new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()
                            ),
                            new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                blip1,
                                new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle())
                            ),
                            new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                new DocumentFormat.OpenXml.Drawing.Transform2D(
                                    new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                    new DocumentFormat.OpenXml.Drawing.Extents() { Cx = iavDispWidthEmu, Cy = iavDispHeightEmu }
                                ),
                                new DocumentFormat.OpenXml.Drawing.PresetGeometry(new DocumentFormat.OpenXml.Drawing.AdjustValueList()) { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }
                            )
                        );
                        picture1.AddNamespaceDeclaration("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");

                        DocumentFormat.OpenXml.Drawing.Graphic graphic1 = new DocumentFormat.OpenXml.Drawing.Graphic(
                            new DocumentFormat.OpenXml.Drawing.GraphicData(picture1) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }
                        );
                        graphic1.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
                        anchor1.Append(graphic1);

                        drawingImage = new Drawing(anchor1);
                        // A clone of the drawing goes into the run, and the run is then appended
                        // to the caller's paragraph.
                        run1.AppendChild(drawingImage.CloneNode(true));
                    }

                    para1.Append(run1);

                }//try
                     catch (Exception ex)
                    {
                        // Any failure here is reported through status and makes the method return
                        // false; the paragraph may already hold earlier runs.
                        _sStatus = "AddImageFromFileThisParagraphThisRun exception " + ex.ToString();
                        _AllOk = false;
                        bOk = false;
                        return (bOk);
                    }


                bOk = true;
                _sStatus = "AddImageFromFileThisParagrapgThisRun Ok ";
                _AllOk = true;

                return (bOk);
            }

        // Create StyleDefinitionsPart1Content.
        private void GenerateStyleDefinitionsPart1Content(StyleDefinitionsPart styleDefinitionsPart1)
        {

            // Builds the style part: document defaults of theme fonts at 11 pt with 10 pt after
            // each paragraph and 1.15 line spacing. It also defines the custom ElevateNormal
            // paragraph style that every generated Word paragraph uses.
            Styles styles1 = new Styles();
            styles1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            styles1.AddNamespaceDeclaration("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            DocDefaults docDefaults1 = new DocDefaults();

            RunPropertiesDefault runPropertiesDefault1 = new RunPropertiesDefault();

            RunPropertiesBaseStyle runPropertiesBaseStyle1 = new RunPropertiesBaseStyle();
            RunFonts runFonts1 = new RunFonts() { AsciiTheme = ThemeFontValues.MinorHighAnsi, HighAnsiTheme = ThemeFontValues.MinorHighAnsi, EastAsiaTheme = ThemeFontValues.MinorEastAsia, ComplexScriptTheme = ThemeFontValues.MinorBidi };
            // Font sizes are in half points, so 22 is 11 pt and the complex script size of 16 is 8
            // pt.
            FontSize fontSize1 = new FontSize() { Val = "22" };
            FontSizeComplexScript fontSizeComplexScript1 = new FontSizeComplexScript() { Val = "16" };
            Languages languages1 = new Languages() { Val = "en-US", EastAsia = "en-US", Bidi = "ar-SA" };

            runPropertiesBaseStyle1.Append(runFonts1);
            runPropertiesBaseStyle1.Append(fontSize1);
            runPropertiesBaseStyle1.Append(fontSizeComplexScript1);
            runPropertiesBaseStyle1.Append(languages1);

            runPropertiesDefault1.Append(runPropertiesBaseStyle1);

            ParagraphPropertiesDefault paragraphPropertiesDefault1 = new ParagraphPropertiesDefault();

            ParagraphPropertiesBaseStyle paragraphPropertiesBaseStyle1 = new ParagraphPropertiesBaseStyle();
            SpacingBetweenLines spacingBetweenLines1 = new SpacingBetweenLines() { After = "200", Line = "276", LineRule = LineSpacingRuleValues.Auto };

            paragraphPropertiesBaseStyle1.Append(spacingBetweenLines1);

            paragraphPropertiesDefault1.Append(paragraphPropertiesBaseStyle1);

            docDefaults1.Append(runPropertiesDefault1);
            docDefaults1.Append(paragraphPropertiesDefault1);

            // ElevateNormal turns widow control off and removes the space after each paragraph,
            // with single line spacing, so each report row is a single tight line.
            Style style1 = new Style() { Type = StyleValues.Paragraph, StyleId = "ElevateNormal", CustomStyle = true };
            StyleName styleName1 = new StyleName() { Val = "ElevateNormal" };
            PrimaryStyle primaryStyle1 = new PrimaryStyle();
            Rsid rsid2 = new Rsid() { Val = "003B45B6" };

            StyleParagraphProperties styleParagraphProperties1 = new StyleParagraphProperties();
            WidowControl widowControl1 = new WidowControl() { Val = false };
            SpacingBetweenLines spacingBetweenLines2 = new SpacingBetweenLines() { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto };

            styleParagraphProperties1.Append(widowControl1);
            styleParagraphProperties1.Append(spacingBetweenLines2);

            StyleRunProperties styleRunProperties1 = new StyleRunProperties();
            RunFonts runFonts2 = new RunFonts() { Ascii = "Times New Roman", HighAnsi = "Times New Roman" };
            // 14 half points makes ElevateNormal text Times New Roman at 7 pt, the size the column
            // tab spacing is measured against.
            FontSize fontSize2 = new FontSize() { Val = "14" };

            styleRunProperties1.Append(runFonts2);
            styleRunProperties1.Append(fontSize2);

            style1.Append(styleName1);
            style1.Append(primaryStyle1);
            style1.Append(rsid2);
            style1.Append(styleParagraphProperties1);
            style1.Append(styleRunProperties1);

            styles1.Append(docDefaults1);
            styles1.Append(style1);

            styleDefinitionsPart1.Styles = styles1;
        }

        /// <summary>
        /// Non-generic comparer for Array.Sort. ComparisonMethod must be set before each sort,
        /// because AddPage reuses one instance first by row and then by column.
        /// </summary>
        private class stTextOutComparer : IComparer
        {
            public enum ComparisonType
            {
                Row = 1,
                Col = 2
            }

            public ComparisonType ComparisonMethod
            { get; set; }

            /// <summary>
            /// Both arguments are cast to stTextOut and compared by the field the current
            /// ComparisonMethod selects.
            /// </summary>
            public int Compare(object x, object y)
            {
                stTextOut top = x as stTextOut;
                stTextOut bottom = y as stTextOut;

                return top.CompareTo(bottom, this.ComparisonMethod);
            }
        }

        /// <summary>
        /// Sets the title of the next sheet; "-1" means no explicit page, so the title is appended.
        /// </summary>
        internal void EDocTabTitle(string sTabTitle)
        {
            EDocTabTitle(sTabTitle, "-1");
        }

        /// <summary>
        /// Sets a tab title for a one-based sheet position. Empty titles become "Page N", and
        /// titles longer than 31 characters are shortened. The result is then made unique among the
        /// stored titles and stored at that position, or appended.
        /// </summary>
        internal void EDocTabTitle(string sTabTitle, string sPage)
        {
            const char cSpace = ' ';
            string sNewTabTitle = sTabTitle.Trim();
            string sSheet = sPage.Trim();
            int iSheet = -2;
            try
            {
                // A page text that is not a number leaves iSheet at -2, and like any value below 1
                // it is then replaced by the next free position.
                iSheet = int.Parse(sSheet);
            }
            catch (Exception)
            {  //ignore
            }
            // Count plus one is the next free position; with two titles stored it becomes 3.
            if (iSheet < 1)
            {
                iSheet = _sTabTitleList.Count;
                iSheet++;
            }

            // A blank title becomes "Page N" using the resolved position, for example "Page 3".
            if (sNewTabTitle.Trim().Length < 1)
            {
                sNewTabTitle = "Page " + iSheet;
            }
            // Thirty-one characters is the longest sheet name a spreadsheet accepts. Before
            // cutting, at most one of the three known leading phrases is removed.
            if (sNewTabTitle.Length > 31) // 31 is max
            {

                // some logic to take out the common prefixes
                if (sNewTabTitle.StartsWith("Car ") == true)
                {
                    sNewTabTitle = sNewTabTitle.Substring("Car ".Length);
                }
                else
                {
                    if (sNewTabTitle.StartsWith("Distribution of ") == true)
                    {
                        sNewTabTitle = sNewTabTitle.Substring("Distribution of ".Length);
                    }
                    else
                    {
                        if (sNewTabTitle.StartsWith("Average ") == true)
                        {
                            sNewTabTitle = sNewTabTitle.Substring("Average ".Length);
                        }
                    }
                }

                // Have to chop off end beyond 31 ..last space if exists
                while (sNewTabTitle.Length > 31)
                {
                    // Cuts at the last space while the title is still too long, or at 31
                    // characters when there is no space. Traced: "Average distribution of car
                    // loads over full height" loses "Average ", then goes from 42 to 35 to 30
                    // characters and ends as "distribution of car loads over".
                    int i = sNewTabTitle.LastIndexOf(cSpace);
                    if (i < 0)
                    {
                        i = 31;
                    }
                    sNewTabTitle = sNewTabTitle.Substring(0, i);
                }
            }

            // Uniqueness is checked against every stored title.
            sNewTabTitle = ValidateTabTitle(sNewTabTitle, iSheet);

            // An existing slot is overwritten. A position beyond the end of the list is not
            // padded; the title is appended at the end instead.
            if ((this._sTabTitleList.Count > (iSheet - 1 )))
            {
                this._sTabTitleList[iSheet - 1] = sNewTabTitle;
            }
            else
            {
                this._sTabTitleList.Add(sNewTabTitle);
            }
        }




        /// <summary>
        /// Returns the title unchanged if it already sits at this page's slot. Otherwise it appends
        /// counter digits until the title differs from every stored title, and goes back to its
        /// base, one character shorter each time, if the digits push it past 31 characters.
        /// </summary>
        private string ValidateTabTitle(string sTabTitle, int iPage)
        {
            string sNewTabTitle = sTabTitle;
            bool bExit = false;
            // if this tab title is the title for this sheet already(we are simply updating text, ignore and exit
            if ((this._sTabTitleList.Count > (iPage - 1)) && (this._sTabTitleList[iPage - 1] == sTabTitle))
            {
                // Re-sending the same title for the same page keeps it as is instead of numbering
                // it against itself.
                bExit = true;
            }
            while (bExit == false)
            {
                // is there already a tab name the same in the list?
                int i = 1;
                while (_sTabTitleList.Contains(sNewTabTitle))
                {
                    // The digits accumulate rather than replace each other. Traced: with "Loads"
                    // and "Loads1" stored, "Loads" becomes "Loads1" and then "Loads12".
                    sNewTabTitle = sNewTabTitle + i;
                    i++;
                }
                // if the new added number causes the tab name to exceed 31, chop a character to get below and recheck the contains
                if (sNewTabTitle.Length > 31)
                {
                    sTabTitle = sTabTitle.Substring(0, sTabTitle.Length - 1);
                    sNewTabTitle = sTabTitle;
                }
                else
                {
                    bExit = true;
                }
            }

            return sNewTabTitle;
        }




        /// <summary>
        /// Joins the column letters and the row number into an A1-style reference; row 5, column 3
        /// gives "C5".
        /// </summary>
        private string GetCellReferenceOneIndexed(Int32 iRow, int iCol)
        {
            string scEx = "";
            // convert to returned string for excel
            scEx = GetColumnNameOneIndexed(iCol);
            scEx += iRow.ToString();

            return scEx;

        }

        //https://stackoverflow.com/questions/181596/how-to-convert-a-column-number-eg-127-into-an-excel-column-eg-aa
        private string GetColumnNameOneIndexed(int columnOneIndexed)
        {
            int dividend = 0;
            int modulo = 0;
            string columnName = String.Empty;

            dividend = columnOneIndexed;
            // Base 26 without a zero digit: subtracting one before the modulo makes 26 map to "Z".
            // Traced: 28 gives modulo 1, "B", then dividend 1, "A", so "AB"; 27 gives "AA".
            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }

        // to answer columnName in the above function when only a data is supplied, beware, 
        // this also works if a non char is added too, since in c#  A=65,B...Z+= 90
        public static int ColumnNumberOneBased(string colAddress)
        {
            // Each character's code minus 64 gives its letter value (A is 1, Z is 26), and the
            // values are then weighted by powers of 26 from the right. Traced: "AA" gives 1 * 1 +
            // 1 * 26 = 27.
            var arr = new int[colAddress.Length];
            for (var i = 0; i < colAddress.Length; i++)
            {
                arr[i] = Convert.ToInt32(colAddress[i]) - 64;
            }

            var mul = 1; var res = 0;
            for (var pos = arr.Length - 1; pos >= 0; --pos)
            {
                res += arr[pos] * mul;
                mul *= 26;
            }

            return res;
        }


        /// <summary>
        /// Decides whether a cell is stored as a number. Null and dates are never numeric, boxed
        /// numeric types and booleans always are, and anything else must parse as a double.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            // Variable to collect the Return value of the TryParse method.
            bool isNum;

            // Define variable to collect out parameter of the TryParse method. If the conversion fails, the out parameter is zero.
            double retNum;

            if (Expression == null || Expression is DateTime)
                return false;

            if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
                return true;

            try
            {
                // Only plain invariant numbers count, with a point as the decimal separator and no
                // group separators, as a number cell stores its text as it is.
                if (Expression is string)
                    isNum = Double.TryParse(Expression as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out retNum);
                else
                    isNum = Double.TryParse(Expression.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out retNum);
                return isNum;
            }
            catch { } // just dismiss errors but return false
            return false;

        }


        /// <summary>
        /// Returns the zero-based shared string index for a cell text, adding a new item only when
        /// no existing item has the same text. HTML-style entities are decoded first, so texts that
        /// differ only in entity form share one entry.
        /// </summary>
        private int GetAddSharedStringReference(string sNeedle)
        {
            // strip out chars that have a different rendering for unicode character set we use in output but not theexcel equivalents & strip out rogue excel html syntax
            sNeedle = sNeedle.Replace("&quot;", "\"");  // double quote ~ end of inch string when preceeded by numeral
            // The order of these replacements matters: "&amp;" is decoded after "&lt;", so
            // "&amp;lt;" ends up as the literal "&lt;" rather than "<".
            sNeedle = sNeedle.Replace("&apos;", "'");  // apos..apostrophy ~ end of feet sting when preceeded by numeral
            // "&lt;" is replaced by two spaces followed by "<", not by "<" alone.
            sNeedle = sNeedle.Replace("&lt;", "  <"); // 'less than'
            sNeedle = sNeedle.Replace("&gt;", ">");  // grater then
            sNeedle = sNeedle.Replace("&amp;", "&");   // ampersand
            sNeedle = sNeedle.Replace("&#178;", "²");
            sNeedle = sNeedle.Replace("&#179;", "³");

            int iReturn = -1;
            bool bFound = false;
            // build the item to compare and add
            SharedStringItem sharedStringItemNeedle = new SharedStringItem();
            Text textNeedle = new Text();
            textNeedle.Text = sNeedle;
            sharedStringItemNeedle.Append(textNeedle);
            // cycle through arr list looking for item
            Text textItem;
            // Linear search in list order; iReturn counts the position. Traced: with "Load" and
            // "Speed" stored, "Speed" returns 1, while a new "Mass" is appended and returns 2.
            foreach (SharedStringItem sharedstringitem in this._SharedStringItemList)
            {
                iReturn++;
                textItem = sharedstringitem.Text;
                if (textItem.Text == textNeedle.Text)
                {
                    bFound = true;
                    break;
                }
            }
            // if not found, add it
            if (!bFound)
            {
                // add the sharedstringItem item
                _SharedStringItemList.Add(sharedStringItemNeedle);
                // the reference to item is given below our the item is appended to the list so
                iReturn = _SharedStringItemList.Count - 1;
            }
            return iReturn;
        }

        /// <summary>
        /// Wraps all rows of the current spreadsheet page into one new SheetData, which becomes one
        /// sheet at save time. An exception is swallowed and reported only by returning false.
        /// </summary>
        private bool AddSheetData()
        {
            SheetData sheetData;

            try
            {
                sheetData = new SheetData();
                foreach (Row rowIterator in _RowList)
                {
                    // The Row objects themselves are moved into the SheetData; _RowList is cleared
                    // at the start of the next spreadsheet flush, not here.
                    sheetData.Append(rowIterator);
                }
                _SheetDataList.Add(sheetData);
                return true;

            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Creates a Row with the given one-based index and moves every cell built for it from
        /// _CellList into it. Returns false only if an exception occurs.
        /// </summary>
        private bool AddRow(int iRowIndex)
        {
            try
            {

                _RowList.Add(new Row() { RowIndex = Convert.ToUInt32(iRowIndex) });

                //add each cell in current list to current row

                foreach (Cell cellIterator in _CellList)
                {
                    _RowList[_RowList.Count - 1].Append(cellIterator);

                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Adds one cell for the given row and column. Numeric text is stored trimmed as a number;
        /// anything else is stored as an index into the shared string table, using the untrimmed
        /// text.
        /// </summary>
        private bool AddCell(int iRow, int iCol, string sCellValue)
        {
            try
            {
                // set enum
                CellValues cellValues = CellValues.Number;

                CellValue CellValueObj = new CellValue();
                // The numeric test runs on the trimmed text, so " 12.5 " becomes the number 12.5.
                if (IsNumeric(sCellValue.Trim()))
                {
                    cellValues = CellValues.Number;
                    CellValueObj.Text = sCellValue.Trim();
                }
                else
                {
                    cellValues = CellValues.SharedString;
                    int i = GetAddSharedStringReference(sCellValue);
                    CellValueObj.Text = i.ToString();
                }
                // The reference uses the row and column exactly as given; the spreadsheet expects
                // them to be one-based.
                string sCR = GetCellReferenceOneIndexed(iRow, iCol);
                _CellList.Add(new Cell() { CellReference = sCR, DataType = cellValues, CellValue = CellValueObj });

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }



        /// <summary>
        /// One queued output item, either text or an image, carrying its grid position, alignment,
        /// page number, font code, border flag and, for images, the file, drawing id and maximum
        /// size in millimetres.
        /// </summary>
        private class stTextOut
        {
            int _col;
            int _row;
            string _sText;
            int _align;
            int _PageNumber;
            int _SelectedFont;
            int _Border;
            Boolean _bIsImage;
            string _sImageFullPathName;
            UInt32Value _ui32ImageId;
            int _iImageMaxWidthInmm;
            int _iImageMaxHeightInmm;

            public int Col
            {
                get
                {
                    return _col;
                }
                set
                {
                    _col = value;
                }
            }

            public int Row
            {
                get
                {
                    return _row;
                }
                set
                {
                    _row = value;
                }
            }

            public string Text
            {
                get
                {
                    return (_sText);
                }
                set
                {
                    _sText = value;
                }

            }
            public int Align
            {
                get
                {
                    return _align;
                }
                set
                {
                    _align = value;
                }
            }
            public int PageNumber
            {
                get
                {
                    return _PageNumber;
                }
                set
                {
                    _PageNumber = value;
                }
            }

            public int SelectedFont
            {
                get
                {
                    return _SelectedFont;
                }
                set
                {
                    _SelectedFont = value;
                }
            }


            public int Border
            {
                get
                {
                    return _Border;
                }
                set
                {
                    _Border = value;
                }
            }

            public Boolean bIsImage
            {
                get
                {
                    return _bIsImage;
                }
                set
                {
                    _bIsImage = value;
                }
            }
            public string sImageFullPathName
            {
                get
                {
                    return _sImageFullPathName;
                }
                set
                {
                    _sImageFullPathName = value;
                }
            }
            public UInt32Value ui32ImageId
            {
                get
                {
                    return _ui32ImageId;
                }
                set
                {
                    _ui32ImageId = value;
                }
            }

            public int iImageMaxWidthInmm
            {
                get
                {
                    return _iImageMaxWidthInmm;
                }
                set
                {
                    _iImageMaxWidthInmm = value;
                }
            }
            public int iImageMaxHeightInmm
            {
                get
                {
                    return _iImageMaxHeightInmm;
                }
                set
                {
                    _iImageMaxHeightInmm = value;
                }
            }






            public stTextOut(int iCol, int iRow, string sText, int iAlign, int iPageNumber, int iSelectedFont, int iBorder,Boolean bIsImage,string sImageFullPathName,UInt32Value ui32ImageId,int iImageMaxWidthInmm,int iImageMaxHeightInmm)
            {
                _col = iCol;
                _row = iRow;
                _sText = sText;
                _Border = iBorder;
                _align = iAlign;
                _PageNumber = iPageNumber;
                _SelectedFont = iSelectedFont;
                _bIsImage = bIsImage;
                _sImageFullPathName = sImageFullPathName;
                _ui32ImageId = ui32ImageId;
                _iImageMaxHeightInmm = iImageMaxHeightInmm;
                _iImageMaxWidthInmm = iImageMaxWidthInmm;
            }
            /// <summary>
            /// Compares by row or by column as requested; any other comparison type falls back to
            /// row.
            /// </summary>
            public int CompareTo(stTextOut c2, stTextOutComparer.ComparisonType comparisonType)
            {
                switch (comparisonType)
                {
                    case stTextOutComparer.ComparisonType.Row:
                        return (this.Row.CompareTo(c2.Row));
                    case stTextOutComparer.ComparisonType.Col:
                        return (this.Col.CompareTo(c2.Col));
                    default:
                        return (this.Row.CompareTo(c2.Row));
                }

            }
        }
    }


}
