/*
 * Reads an XML command file and replays its Data elements as calls on an ElevateDocX writer,
 * choosing each action by the value of the element's first attribute. The first Data element must
 * carry the CElevateDocX marker followed by TempDirPath and FileName, which name the output file;
 * any existing file there is deleted before the writer is created. Later elements add tab titles,
 * named fields, text or images, and a second CElevateDocX marker saves and closes the document.
 * Within text and image elements the attribute order matters, since one attribute triggers the
 * writer call and ends the scan.
 */
using System;
using System.IO;
using System.Xml;

namespace OpenXmlClass
{
    /// <summary>
    /// Holds no state; its single member is static, so callers use it without creating an instance.
    /// </summary>
    public class ProcessTextFile
    {
        #region Methods

        /// <summary>
        /// Returns false for a missing source file, a rejected header, a read failure inside the
        /// loop or any caught exception, and true otherwise; exceptions are traced rather than
        /// rethrown.
        /// </summary>
        public static bool ProcessaTextFile(string sSourceFile)
        {
            // Starts true so that running out of Data elements without a closing marker still
            // counts as success.
            bool OkStatus = true;
            if (File.Exists(sSourceFile))
            {
                try
                {
                    // The using block disposes the reader on every exit path, including the early
                    // false returns in the header checks below.
                    using (XmlReader textReader = XmlReader.Create(sSourceFile))
                    {
                        string sTempDirPath = "";
                        string sFileName = "";
                        bool EDocDataOK = true;
                        // Neither result is checked: if the file has no Data element, the reader
                        // ends up with an empty value and the marker test below returns false.
                        textReader.Read();
                        textReader.ReadToFollowing("Data");
                        textReader.MoveToFirstAttribute();
                        string elementName = "";
                        string anAttribute = "";

                        // elementName holds the value, not the name, of the first attribute, and
                        // dispatch here and in the loop keys on that value whatever the attribute
                        // is called; the name read into anAttribute is not checked.
                        anAttribute = textReader.Name;
                        elementName = textReader.Value;

                        // Check whether "CElevateDocX" is the first item in the file
                        if (elementName == "CElevateDocX")
                        {
                            // Check if the next 2 attributes are "TempDirPath" and "FileName" //
                            textReader.MoveToNextAttribute();
                            // Attributes are matched by position: TempDirPath must be exactly the
                            // second attribute and FileName the third, otherwise the header is
                            // rejected.
                            if (textReader.Name == "TempDirPath")
                            {
                                sTempDirPath = textReader.Value;
                            }
                            else
                            {
                                // error return
                                return false;
                            }
                            textReader.MoveToNextAttribute();
                            if (textReader.Name == "FileName")
                            {
                                sFileName = textReader.Value;
                            }
                            else
                            {
                                // error return
                                return false;
                            }
                        }
                        else
                        {
                            // error return
                            return false;
                        }

                        // Delete the target file if it already exists ! //
                        if (System.IO.File.Exists(sTempDirPath + sFileName))
                        {
                            // The path is plain string concatenation, so TempDirPath needs a
                            // trailing separator: "/tmp/" and "out.docx" give "/tmp/out.docx",
                            // while "/tmp" would give "/tmpout.docx". Deleting here means no
                            // earlier file of that name remains when the writer is created.
                            System.IO.File.Delete(sTempDirPath + sFileName);
                        }
                        ElevateDocX edoc = new ElevateDocX(sTempDirPath, sFileName);
                        // AllOk is read once; when it is false the loop body never runs and
                        // OkStatus keeps its initial value.
                        EDocDataOK = edoc.AllOk;

                        string aValue = "";
                        // EDocDataOK is cleared only by the closing marker, so otherwise the loop
                        // ends when no further Data element is found or a read throws.
                        while (EDocDataOK)
                        {
                            try
                            {
                                // Reaching the end of input without the closing marker leaves
                                // OkStatus true, and on that path SaveAndClose is not called here.
                                if (!textReader.ReadToFollowing("Data"))
                                    break;

                                textReader.MoveToFirstAttribute();
                            }
                            catch (Exception)
                            {
                                // A read error, such as malformed XML after the header, ends
                                // processing with a false result and without saving.
                                OkStatus = false;
                                break;
                            }
                            // Same dispatch rule as the header: the first attribute's value, not
                            // the element name, selects the case below.
                            elementName = textReader.Value;
                            switch (elementName)
                            {
                                // A second CElevateDocX marker ends the transmission; continue
                                // re-tests the loop condition, now false, so the loop exits right
                                // after saving.
                                case "CElevateDocX":
                                    {
                                        // End of Transmission
                                        EDocDataOK = false;
                                        OkStatus = true;
                                        edoc.SaveAndClose();
                                        continue;
                                    }
                                case "CETabTitle":
                                    {
                                        // Retrieve Attributes
                                        string sTabName = "";
                                        string sPage = "";
                                        // The remaining attributes may come in any order; only
                                        // non-blank TabTitle and Page values are kept, trimmed,
                                        // and a repeated attribute keeps its last non-blank value.
                                        while (textReader.MoveToNextAttribute()) // Returns false when there are no more attributes to view.
                                        {
                                            anAttribute = textReader.Name;
                                            aValue = textReader.Value;
                                            if ((anAttribute == "TabTitle") && (aValue.Trim().Length > 0))
                                            {
                                                sTabName = aValue.Trim();
                                                continue;
                                            }
                                            if ((anAttribute == "Page") && (aValue.Trim().Length > 0))
                                            {
                                                sPage = aValue.Trim();
                                            }
                                        }
                                        // A missing or blank Page is passed as "-1", while a
                                        // missing TabTitle is passed as an empty string.
                                        if (sPage.Length < 1)
                                        {
                                            sPage = "-1";
                                        }
                                        edoc.EDocTabTitle(sTabName, sPage);
                                        break;
                                    }
                                case "CEDataOut":
                                    {
                                        Int32 nAttrs = 0;
                                        string aAttribute = "";
                                        string fieldName = "";
                                        string fieldValue = "";
                                        while (textReader.MoveToNextAttribute()) // Returns false when there are no more attributes to view.
                                        {
                                            aAttribute = textReader.Name;
                                            aValue = textReader.Value;
                                            // nAttrs counts every attribute after the first,
                                            // including ones neither case below matches.
                                            nAttrs += 1;
                                            switch (aAttribute)
                                            {
                                                case "FieldName":
                                                    {
                                                        fieldName = aValue;
                                                        break;
                                                    }
                                                case "FieldValue":
                                                    {
                                                        fieldValue = aValue;
                                                        break;
                                                    }
                                            }
                                        }
                                        // EDocData is called only when both FieldName and
                                        // FieldValue are non-empty; values are not trimmed, so a
                                        // single space counts as non-empty.
                                        if ((nAttrs > 0) && (fieldName.Length > 0) && (fieldValue.Length > 0))
                                        {
                                            edoc.EDocData(fieldName, fieldValue);
                                        }
                                        break;
                                    }
                                // Both element kinds share one attribute parser: attributes are
                                // read in document order into the locals below, and the writer
                                // call fires when a trigger attribute is met, StartOnANewPage for
                                // CEImageOut and LastPage for text output. Attributes after the
                                // trigger are ignored, so every setting must come before it.
                                case "CETextOut":
                                case "CEImageOut":
                                    {
                                        // Every numeric setting stays 0 when its attribute is
                                        // absent.
                                        UInt16 iColumn = 0, iRow = 0;
                                        string sText = "", sImage = "";
                                        UInt16 iAlign = 0, iBorder = 0,
                                        iStartOnANewPage = 0;
                                        UInt16 iMaxWidthMM = 0, iMaxHeightMM = 0,
                                        iSelectedFont = 0, iLastPage = 0;
                                        string aAttribute = "";

                                        Boolean bStartNew = false;
                                        Boolean endSession = false;
                                        Boolean nextAttribute = true;
                                        // nextAttribute is cleared by a trigger; the break below
                                        // covers running out of attributes first, in which case
                                        // nothing is written for this element.
                                        while (nextAttribute)
                                        {
                                            if (!textReader.MoveToNextAttribute())
                                                break;
                                            aAttribute = textReader.Name;
                                            aValue = textReader.Value;

                                            switch (aAttribute)
                                            {
                                                case "Col":
                                                    {
                                                        try
                                                        {
                                                            // Convert.ToUInt16 turns "12" into 12 but throws for
                                                            // text such as "abc", a negative number or anything
                                                            // above 65535, such as "70000"; the exception is
                                                            // traced and the setting falls back to 0. The other
                                                            // numeric attributes below follow the same pattern.
                                                            iColumn = System.Convert.ToUInt16(aValue);
                                                        }
                                                        catch (Exception Exc)
                                                        {
                                                            string sExcMsg = Exc.ToString();
                                                            System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                            iColumn = 0;
                                                        }
                                                        break;
                                                    }
                                                case "Row":
                                                    {
                                                        try
                                                        {
                                                            iRow = System.Convert.ToUInt16(aValue);
                                                        }
                                                        catch (Exception Exc)
                                                        {
                                                            string sExcMsg = Exc.ToString();
                                                            System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                            iRow = 0;
                                                        }
                                                        break;
                                                    }
                                                case "Text":
                                                    {
                                                        // Text is stored as given, without trimming; for
                                                        // images it reaches EImageOut only if it appears
                                                        // before StartOnANewPage.
                                                        sText = aValue;
                                                        break;
                                                    }
                                                case "Image":
                                                    {
                                                        // The image value likewise has to precede
                                                        // StartOnANewPage to be passed on.
                                                        sImage = aValue;
                                                        break;
                                                    }
                                                case "MaxWidthMM":
                                                    {
                                                        try
                                                        {
                                                            iMaxWidthMM = System.Convert.ToUInt16(aValue);
                                                        }
                                                        catch (Exception Exc)
                                                        {
                                                            string sExcMsg = Exc.ToString();
                                                            System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                            iMaxWidthMM = 0;
                                                        }
                                                        break;
                                                    }
                                                case "MaxHeightMM":
                                                    {
                                                        try
                                                        {
                                                            iMaxHeightMM = System.Convert.ToUInt16(aValue);
                                                        }
                                                        catch (Exception Exc)
                                                        {
                                                            string sExcMsg = Exc.ToString();
                                                            System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                            iMaxHeightMM = 0;
                                                        }
                                                        break;
                                                    }
                                                case "Align":
                                                    try
                                                    {
                                                        iAlign = System.Convert.ToUInt16(aValue);
                                                    }
                                                    catch (Exception Exc)
                                                    {
                                                        string sExcMsg = Exc.ToString();
                                                        System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                        iAlign = 0;
                                                    }
                                                    break;
                                                case "Border":
                                                    try
                                                    {
                                                        iBorder = System.Convert.ToUInt16(aValue);
                                                    }
                                                    catch (Exception Exc)
                                                    {
                                                        string sExcMsg = Exc.ToString();
                                                        System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                        iBorder = 0;
                                                    }
                                                    break;
                                                case "StartOnANewPage":
                                                    try
                                                    {
                                                        iStartOnANewPage = System.Convert.ToUInt16(aValue);
                                                    }
                                                    catch (Exception Exc)
                                                    {
                                                        string sExcMsg = Exc.ToString();
                                                        System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                        iStartOnANewPage = 0;
                                                    }
                                                    // Any non-zero value, such as "2", sets bStartNew;
                                                    // "0" or an unparsable value clears it.
                                                    if (iStartOnANewPage != 0)
                                                    {
                                                        bStartNew = true;
                                                    }
                                                    else
                                                    {
                                                        bStartNew = false;
                                                    }
                                                    // For CEImageOut this attribute is the trigger; for
                                                    // CETextOut it only records bStartNew for the later
                                                    // LastPage call.
                                                    if (elementName == "CEImageOut")
                                                    {
                                                        // The overload with the extra text argument is used
                                                        // only when the output name ends in ".xlsx", matched
                                                        // case-sensitively, and Text is non-empty:
                                                        // "report.xlsx" with Text "Logo" takes this branch,
                                                        // while "report.docx" or "report.XLSX" take the
                                                        // other.
                                                        if ((sFileName.EndsWith(".xlsx")) && (sText.Length > 0))
                                                        {
                                                            edoc.EImageOut(iColumn, iRow, iAlign, sImage, bStartNew, iMaxWidthMM,
                                                                iMaxHeightMM, sText);
                                                        }
                                                        else
                                                        {
                                                            edoc.EImageOut(iColumn, iRow, iAlign, sImage, bStartNew, iMaxWidthMM,
                                                                iMaxHeightMM);
                                                        }
                                                        // Ends the attribute scan for this image element.
                                                        nextAttribute = false;
                                                    }
                                                    break;
                                                case "SelectedFont":
                                                    try
                                                    {
                                                        iSelectedFont = System.Convert.ToUInt16(aValue);
                                                    }
                                                    catch (Exception Exc)
                                                    {
                                                        string sExcMsg = Exc.ToString();
                                                        System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                        iSelectedFont = 0;
                                                    }
                                                    break;
                                                case "LastPage":
                                                    {
                                                        // End of the Report !.
                                                        try
                                                        {
                                                            // LastPage is the trigger for text output: the
                                                            // accumulated column, row, text, border, align,
                                                            // start-new and font values read before it are
                                                            // passed to ETextOut.
                                                            iLastPage = System.Convert.ToUInt16(aValue);
                                                        }
                                                        catch (Exception Exc)
                                                        {
                                                            string sExcMsg = Exc.ToString();
                                                            System.Diagnostics.Trace.WriteLine(sExcMsg);
                                                            iLastPage = 0;
                                                        }
                                                        // A non-zero LastPage marks the end of the session
                                                        // and saves and closes the document straight after
                                                        // the text; EDocDataOK stays true, so the outer loop
                                                        // goes on searching for further Data elements.
                                                        if (iLastPage != 0)
                                                        {
                                                            endSession = true;
                                                            nextAttribute = false;
                                                            edoc.ETextOut(iColumn, iRow, sText, iBorder, iAlign, bStartNew,
                                                                iSelectedFont, endSession);
                                                            edoc.SaveAndClose();
                                                        }
                                                        else
                                                        {
                                                            // With 0, or an unparsable value, the text is
                                                            // written and the document stays open for more
                                                            // elements.
                                                            endSession = false;
                                                            edoc.ETextOut(iColumn, iRow, sText, iBorder, iAlign, bStartNew,
                                                                iSelectedFont, endSession);
                                                        }
                                                        nextAttribute = false;
                                                        break;
                                                    }
                                                default:
                                                    break;
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Unrecognised selector values move the reader from the
                                        // attribute back to its element before the next search;
                                        // the element is otherwise ignored.
                                        textReader.MoveToElement();
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch (Exception Exc)
                {
                    // Any exception from reading or from the writer calls lands here and gives a
                    // false result; the reader has already been disposed by the using block by the
                    // time this runs.
                    string sExcMsg = Exc.ToString();
                    System.Diagnostics.Trace.WriteLine(sExcMsg);
                    OkStatus = false;
                }
            }
            else
            {
                // A missing source file gives false without touching any output file or creating a
                // writer.
                OkStatus = false;
            }
            return OkStatus;
        }
        #endregion
    }
}
