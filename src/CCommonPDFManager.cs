/*
 * Builds a PDF table report from buffered data and writes it to a file. Callers add column names,
 * cells, rows, group names and groups through the Add methods, which fill nested lists. CreatePDF
 * flushes the open buffers, sets up fonts, metadata, the logo and a coloured bar on the first
 * page, then draws each group's rows. When group names were given, each group's rows follow a
 * blank heading row, and any cell longer than a length budget is carried over into extra rows.
 * Page work is shared with a stTableEvnt instance: it gets the grouping flag and names, records
 * heading row positions and writes the names when each page's table ends. The Add calls come
 * first, then one call to CreatePDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfFileWriter;
using System.Drawing;

  public class CCommonPDFManager
  {
    /// <summary>
    /// Twelve fonts, three families in four styles each, filled in by DefineFontResources;
    /// CreatePDF uses ArialNormal for the table and ArialUnicodeBold to size heading rows.
    /// </summary>
    PdfFont ArialNormal;
    PdfFont ArialBold;
    PdfFont ArialItalic;
    PdfFont ArialBoldItalic;
    PdfFont ArialUnicodeNormal;
    PdfFont ArialUnicodeBold;
    PdfFont ArialUnicodeItalic;
    PdfFont ArialUnicodeBoldItalic;
    PdfFont MSSansNormal;
    PdfFont MSSansBold;
    PdfFont MSSansItalic;
    PdfFont MSSansBoldItalic;
    /// <summary>
    /// One document per instance; the constructor makes the first page and its contents, and the
    /// table adds later pages as rows overflow.
    /// </summary>
    PdfDocument Document;
    PdfPage Page;
    PdfContents Contents;

    Color[] colors;

    //Externed Sturcutre string and lists 
    bool bGroup;
    bool bNewGroup;
    string strReport;
    string strStartDate; 
    string strEndDate;
    string strCreationTime;
    List<String> arrFilterCol;
    List<String> arrFilterVal;
    /// <summary>
    /// Column headings in order; their count sets the table's column count and the cell-length
    /// budget.
    /// </summary>
    List<String> colList;
    /// <summary>
    /// Cells of the row being built; AddRowToList moves them into arrRowlist.
    /// </summary>
    List<String> arrRow;
    /// <summary>
    /// Rows of the group being built; AddGroupData moves them into arrGroup.
    /// </summary>
    List<List<String>> arrRowlist;
    /// <summary>
    /// All groups, each a list of rows, each row a list of cells, drawn in this order.
    /// </summary>
    List<List<List<string>>> arrGroup;
    List<string> arrGrHeader;
    /// <summary>
    /// One list of names per group, read by the same index as arrGroup when grouping is on, so the
    /// nth group takes the nth entry.
    /// </summary>
    List<List<String>> arrRGrHeaderlist;
    stTableEvnt objTableEvnt;

    //Counters
    int count;
    /// <summary>
    /// Index of the group CreatePDF is drawing; count is the row within it.
    /// </summary>
    int gcount;
    int iGrListCount;
    int m_iLastFileCount;
    string m_strLastGroupName;
    uint iTotalBytes;
    uint iMaxBytes;
    List<string> tempGList;
    int iGhcount;
    int iGhcount2;

    //Others
    bool bRowSpit = false;
    /// <summary>
    /// Text left over in each column after the current row is cut, drawn as the next row while
    /// bRowSpit is set.
    /// </summary>
    List<string> strSplit;
    int nCol;

    String m_strGUID;

    //Creates the document of one report with its first page and empty buffers.
    public CCommonPDFManager(string strReportName, string strFileName)
    {
      strReport = strReportName;
      // Page is 11.7 by 16.54 with 72 points per unit, so positions in this class are in inches
      // from the lower left corner.
      Document = new PdfDocument(11.7, 16.54, 72.0, strFileName);
      Page = new PdfPage(Document);
      Contents = new PdfContents(Page);
      colList = new List<String>();
      arrRow = new List<String>();
      arrRowlist = new List<List<String>>();
      arrGroup = new List<List<List<string>>>();
      arrGrHeader = new List<string>();
      arrRGrHeaderlist = new List<List<String>>();
      objTableEvnt = new stTableEvnt();
    }

    //Add the logic for Adding a column name to list.
    public void AddColumn(string strColName)
    {
      colList.Add(strColName);
    }

    //Add the logic for Adding a group name to the group header, which turns grouping on.
    public void AddGroupName(string strGroupName)
    {
      arrGrHeader.Add(strGroupName);
      bGroup = true;
    }

    //Add the logic for Adding a cell value to the row.
    public void AddRowData(string strValue)
    {
      arrRow.Add(strValue);
    }

    //Add the logic for Adding the row to the row list.
    public bool AddRowToList()
    {
      // An empty row is skipped, so a repeat call with nothing added, such as CreatePDF's flush,
      // adds no blank row. Always returns true.
      if (arrRow.Count != 0)
      { arrRowlist.Add(arrRow); arrRow = new List<String>(); }
      return true;
    }

    //Add the logic for Adding group Names to list.
    public bool AddGroupNamesToList()
    {
      // With no names nothing is added, so each group needs at least one name when grouping is on
      // to keep this list in step with arrGroup.
      if (arrGrHeader.Count != 0)
      { arrRGrHeaderlist.Add(arrGrHeader); arrGrHeader = new List<string>(); }
      return true;
    }

    //Add the logic for Adding group data to list.
    public bool AddGroupData()
    {
      // A group with no rows is skipped; the last row must be moved with AddRowToList first or it
      // is not part of this group.
      if (arrRowlist.Count != 0)
      { arrGroup.Add(arrRowlist); arrRowlist = new List<List<String>>(); }
      return true;
    }

    //This function is used to divide a string of long size into small sizes as specified
    public List<string> SplitLegnthyString(string words, int lenght)
    {
      string strChunk = "";
      List<String> arrChunks = new List<string>();
      // An empty separator array makes Split break on white-space characters; adjacent spaces give
      // empty words, which are kept.
      char[] spliter = new char[0];
      var arrWords = words.Split(spliter);

      int iWord = 0;
      if (iWord < arrWords.Length)
      {
        do
        {
          if (strChunk == "")
          {
            // A chunk always takes its first word whole, so a word longer than the limit becomes a
            // chunk of its own that exceeds it.
            strChunk = arrWords[iWord];
          }
          else
          {
            // Adding the word and one space would pass the limit, so the chunk is closed. E.g. "aa
            // bb cc" with limit 5: "aa bb" is 5 and fits, adding "cc" makes 8, giving ["aa bb",
            // "cc"].
            if (strChunk.Length + arrWords[iWord].Length + 1 > lenght)
            {
              arrChunks.Add(strChunk);
              strChunk = arrWords[iWord];
            }
            else
            {
              strChunk = strChunk + " " + arrWords[iWord];
            }
          }
          iWord = iWord + 1;
        } while (iWord < arrWords.Length);
      }
      // Only a non-empty last chunk is added, so empty input gives an empty list; the copy in
      // stTableEvnt always adds it.
      if (strChunk != "")
      {
        arrChunks.Add(strChunk);
      }
      return arrChunks;
    }

    //This function is used to restrict the currently used pdf rows into maximum size possible
    //to fit on the page rather then extedned to form extra page.
    public int GetMaxRowStrLen(double Top)
    {
      // The base budget falls as columns are added, e.g. 4 columns give 3100 and 13 or more give
      // 500. From Top 14.7 up the base is returned as it is.
      int iMaxlen = 0;

      //col+Top
      if (colList.Count <= 2)
        iMaxlen = 6400;
      else if (colList.Count == 3)
        iMaxlen = 4200;
      else if (colList.Count == 4)
        iMaxlen = 3100;
      else if (colList.Count == 5)
        iMaxlen = 2300;
      else if (colList.Count <= 7)
        iMaxlen = 1600;
      else if (colList.Count == 8)
        iMaxlen = 1500;
      else if (colList.Count == 9)
        iMaxlen = 1300;
      else if (colList.Count == 10)
        iMaxlen = 1200;
      else if (colList.Count == 11)
        iMaxlen = 1000;
      else if (colList.Count == 12)
        iMaxlen = 900;
      else
        iMaxlen = 500;

      //strLen calc on the Y-Axis Position
      if (Top < 14.7)
      {
        // Top is the row's top y; lower rows have less page left, so the cut grows as Top falls,
        // and below 2 the budget is 0, which the caller reads as no splitting. E.g. 4 columns at
        // Top 6.5: 3100 - 1200 = 1900.
        if (Top < 2)
          iMaxlen = 0;
        else if (Top <= 3)
        {
          // Up to five columns lose more, as their base is larger. With many columns the result
          // can be negative, e.g. 13 columns at Top 2.5 gives 500 - 1060 = -560, which also turns
          // splitting off at the caller.
          if (colList.Count <= 5)
            iMaxlen -= 1580;
          else
            iMaxlen -= 1060;
        }
        else if (Top <= 4)
        {
          if (colList.Count <= 5)
            iMaxlen -= 1480;
          else
            iMaxlen -= 980;
        }
        else if (Top <= 5)
        {
          if (colList.Count <= 5)
            iMaxlen -= 1360;
          else
            iMaxlen -= 890;
        }
        else if (Top <= 6)
        {
          if (colList.Count <= 5)
            iMaxlen -= 1280;
          else
            iMaxlen -= 780;
        }
        else if (Top <= 7)
        {
          if (colList.Count <= 5)
            iMaxlen -= 1200;
          else
            iMaxlen -= 720;
        }
        else if (Top <= 8)
        {
          if (colList.Count <= 5)
            iMaxlen -= 900;
          else
            iMaxlen -= 660;
        }
        else if (Top <= 10)
        {
          if (colList.Count <= 5)
            iMaxlen -= 800;
          else
            iMaxlen -= 600;
        }
        else if (Top <= 11)
        {
          if (colList.Count <= 5)
            iMaxlen -= 700;
          else
            iMaxlen -= 500;
        }
        else if (Top <= 12)
        {
          if (colList.Count <= 5)
            iMaxlen -= 600;
          else
            iMaxlen -= 400;
        }
        else if (Top <= 13)
        {
          if (colList.Count <= 5)
            iMaxlen -= 400;
          else
            iMaxlen -= 200;
        }
        else if (Top <= 14)
        {
          if (colList.Count <= 5)
            iMaxlen -= 300;
          else
            iMaxlen -= 150;
        }
        else
        {
          if (colList.Count <= 5)
            iMaxlen -= 200;
          else
            iMaxlen -= 100;
        }
      }

      return iMaxlen;
    }  

    /// <summary>
    /// Sets the document's title to the report name and a fixed author.
    /// </summary>
    public void AddPDFInfo()
    {
      PdfInfo Info = PdfInfo.CreatePdfInfo(Document);
      Info.Title(strReport);
      Info.Author("SysazoAuditor Suite");
    }

    /// <summary>
    /// Draws a bar .04 high at YPos from six filled rectangles 1.95 wide in different colours,
    /// which together span 0 to 11.7, the full page width. The fill colour is left as the last one
    /// set.
    /// </summary>
    public void DrawNorvirelLine(double YPos, double linewidth)
    {
      Contents.SetLineWidth(linewidth);

      Color PurpleColor = Color.FromArgb(149, 93, 164);
      Contents.SetColorNonStroking(PurpleColor);
      Contents.DrawRectangle(0, YPos, 1.95, .04, PaintOp.Fill);

      Color GreenColor = Color.FromArgb(47, 179, 104);
      Contents.SetColorNonStroking(GreenColor);
      Contents.DrawRectangle(1.95, YPos, 1.95, .04, PaintOp.Fill);

      Color L_blueColor = Color.FromArgb(44, 153, 212);
      Contents.SetColorNonStroking(L_blueColor);
      Contents.DrawRectangle(3.90, YPos, 1.95, .04, PaintOp.Fill);

      Color TealColor = Color.FromArgb(30, 184, 156);
      Contents.SetColorNonStroking(TealColor);
      Contents.DrawRectangle(5.85, YPos, 1.95, .04, PaintOp.Fill);

      Color YellowColor = Color.FromArgb(250, 202, 91);
      Contents.SetColorNonStroking(YellowColor);
      Contents.DrawRectangle(7.80, YPos, 1.95, .04, PaintOp.Fill);

      Color BrownColor = Color.FromArgb(186, 125, 83);
      Contents.SetColorNonStroking(BrownColor);
      Contents.DrawRectangle(9.75, YPos, 1.95, .04, PaintOp.Fill);
    }
    /// <summary>
    /// Draws the image on the first page, fitted into a 1.2 by 1.2 box with its lower left corner
    /// at (.11, 16.2); stTableEvnt draws it on later pages.
    /// </summary>
    public void SetSysazoLogo(string strImagePath)
    {
      PdfImageControl imageControl = new PdfImageControl();
      imageControl.Resolution = 1000;
      imageControl.ImageQuality = 100;
      PdfImage img = new PdfImage(Document, strImagePath, imageControl);

      PdfRectangle size = img.ImageSizePosition(1.2, 1.2, ContentAlignment.MiddleCenter);
      Contents.DrawImage(img, .11, 16.2, size.Width, size.Height);
    }
    /// <summary>
    /// Must run before the table is built, as CreatePDF does. Only the Arial fonts are created with
    /// embedding set.
    /// </summary>
    public void DefineFontResources()
    {
      string stdFontName = "Arial"; // Standard fonts are guaranteed to be embeddable... 
      string uniFontName = "Arial Unicode MS"; // Non-standard fonts may not be embeddable... 
      string msFontName = "Microsoft Sans Serif";

      ArialNormal = PdfFont.CreatePdfFont(Document, stdFontName, FontStyle.Regular, true);
      ArialBold = PdfFont.CreatePdfFont(Document, stdFontName, FontStyle.Bold, true);
      ArialItalic = PdfFont.CreatePdfFont(Document, stdFontName, FontStyle.Italic, true);
      ArialBoldItalic = PdfFont.CreatePdfFont(Document, stdFontName, FontStyle.Bold | FontStyle.Italic, true);

      ArialUnicodeNormal = PdfFont.CreatePdfFont(Document, uniFontName, FontStyle.Regular, false);
      ArialUnicodeBold = PdfFont.CreatePdfFont(Document, uniFontName, FontStyle.Bold, false);
      ArialUnicodeItalic = PdfFont.CreatePdfFont(Document, uniFontName, FontStyle.Italic, false);
      ArialUnicodeBoldItalic = PdfFont.CreatePdfFont(Document, uniFontName, FontStyle.Bold | FontStyle.Italic, false);

      MSSansNormal = PdfFont.CreatePdfFont(Document, msFontName, FontStyle.Regular, false);
      MSSansBold = PdfFont.CreatePdfFont(Document, msFontName, FontStyle.Bold, false);
      MSSansItalic = PdfFont.CreatePdfFont(Document, msFontName, FontStyle.Italic, false);
      MSSansBoldItalic = PdfFont.CreatePdfFont(Document, msFontName, FontStyle.Bold | FontStyle.Italic, false);
    }

    //Draws the report table under the logo and line, with a heading row before each group's rows,
    //and writes the file.
    public void CreatePDF(string strImagePath)
    {
      // Flushes the open row, names and group in this order, as each step moves the level below it
      // up; with empty buffers nothing is added.
      AddRowToList();
      AddGroupNamesToList();
      AddGroupData();
      DefineFontResources();
      AddPDFInfo();
      // Logo and bar for the first page; DrawReportRow adds them on later pages.
      SetSysazoLogo(strImagePath);
      DrawNorvirelLine(16.1, .01);

      PdfTable Table = new PdfTable(Page, Contents, ArialNormal, 9);
      // The table spans x .03 to 11.65 and y .5 to 16, below the bar at 16.1 and above the footer
      // ListTableEnd writes at .2.
      Table.TableArea = new PdfRectangle(.03, .5, 11.65, 16);
      nCol = colList.Count;
      // Every column gets the same relative width.
      Table.SetColumnWidth(Enumerable.Repeat(1.0, nCol).ToArray());
      for (int i = 0; i < nCol; i++)
        Table.Header[i].Value = colList[i];

      // The handler gets the same list of names, so it must be flushed before this; Initializest
      // resets its group index and coordinate list.
      objTableEvnt.bGroup = bGroup;
      objTableEvnt.arrRGrHeaderlist = arrRGrHeaderlist;
      objTableEvnt.Initializest();
      Table.TableEndEvent += objTableEvnt.ListTableEnd;
      Table.CustomDrawCellEvent += objTableEvnt.CDrawCellEvent;

      // RowStyle is kept so cell 0 can be put back after each heading; HeadingStyle has the custom
      // draw event on, so drawing cell 0 with it makes CDrawCellEvent record that row.
      PdfTableStyle RowStyle = Table.Cell[0].Style;
      PdfTableStyle HeadingStyle = Table.CellStyle;
      HeadingStyle.RaiseCustomDrawCellEvent = true;

      gcount = 0;
      if (gcount < arrGroup.Count)
      {
        do
        {
          //The heading row is as tall as ListTableEnd's lines of this group's names.
          if (bGroup)
          {
            int iLines = 0;
            // E.g. names of 50 and 300 characters count 1 and, if the longer splits in two, 2, so
            // iLines is 3.
            foreach (string strName in arrRGrHeaderlist[gcount])
            {
              string strLine = strName.Replace("\r", "").Replace("\n", "").Replace("\t", "");
              iLines += strLine.Length > 170 ? objTableEvnt.SplitLegnthyString(strLine, 170).Count : 1;
            }
            // Each line takes the font's line spacing plus the .015 line and .05 paragraph extra
            // that ListTableEnd passes to DrawText, as each name ends a paragraph; the leading .05
            // matches its start below the row top.
            HeadingStyle.MinHeight = .05 + iLines * (ArialUnicodeBold.LineSpacing(9) + .015 + .05);
            Table.Cell[0].Style = HeadingStyle;
            // The heading row's cells stay blank; ListTableEnd writes the names over it once the
            // page's table ends.
            for (int i = 0; i < nCol; i++)
              Table.Cell[i].Value = "";
            DrawReportRow(ref Table, strImagePath);
            // Put back so data rows do not raise the event and are not taken for headings.
            Table.Cell[0].Style = RowStyle;
          }

          count = 0;
          if (count < arrGroup[gcount].Count)
          {
            do
            {
              //A cell longer than the budget keeps its first chunk; the rest goes into following rows.
              List<string> arrCells = arrGroup[gcount][count];
              do
              {
                // Recomputed on each pass, so a continuation row lower on the page gets a smaller
                // budget.
                int iMaxLen = GetMaxRowStrLen(Table.RowTopPosition);
                bRowSpit = false;
                strSplit = new List<string>();
                for (int i = 0; i < nCol; i++)
                {
                  // Rows with fewer cells than columns are padded with blanks; extra cells are
                  // ignored.
                  string strCell = i < arrCells.Count ? arrCells[i] : "";
                  strSplit.Add("");
                  // A zero or negative budget turns splitting off and the cell is drawn whole.
                  if (iMaxLen > 0 && strCell.Length > iMaxLen)
                  {
                    List<string> arrChunks = SplitLegnthyString(strCell, iMaxLen);
                    if (arrChunks.Count > 0)
                    {
                      strCell = arrChunks[0];
                      // The rest is joined back with single spaces and cut again on the next pass.
                      // E.g. budget 1900 and a 3000-character cell: up to 1900 characters now, the
                      // rest below. A single word longer than the budget gives one chunk and no
                      // rest.
                      strSplit[i] = String.Join(" ", arrChunks.Skip(1));
                      bRowSpit = bRowSpit || strSplit[i] != "";
                    }
                  }
                  Table.Cell[i].Value = strCell;
                }
                DrawReportRow(ref Table, strImagePath);
                // Leftover texts become the next row's cells; columns with no rest are blank in
                // it.
                arrCells = strSplit;
              } while (bRowSpit);
              count = count + 1;
            } while (count < arrGroup[gcount].Count);
          }
          gcount = gcount + 1;
        } while (gcount < arrGroup.Count);
      }

      // Close ends the table on its last page; CreateFile then writes the document to the file
      // named in the constructor.
      Table.Close();
      Document.CreateFile();
    }

    //Draws the table's row, and the logo and line on each new page it starts.
    void DrawReportRow(ref PdfTable Table, string strImagePath)
    {
      // A higher page count after DrawRow means the row started a new page, so the logo and bar
      // are drawn on it through Table.Contents.
      int iPageCount = Document.PageCount;
      Table.DrawRow();
      if (Document.PageCount != iPageCount)
      {
        objTableEvnt.SetSysazoLogo(ref Table, strImagePath);
        objTableEvnt.DrawNorvirelLine(ref Table, 16.1, .01);
      }
    }
  }
