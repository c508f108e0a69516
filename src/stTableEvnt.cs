/*
 * Handles the per-page work of the report table through PdfTable events. CDrawCellEvent records
 * the bottom, top and height of each row whose cell raises the custom draw event. ListTableEnd,
 * run when the table ends on a page, writes the page number and web address at the foot, then
 * whites out each recorded row and writes the matching group's names into it. gcount carries
 * across pages so the nth recorded row gets the nth entry of arrRGrHeaderlist, while the
 * coordinate list is cleared per page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfFileWriter;
using System.Drawing;

  public class stTableEvnt
  {
    /// <summary>
    /// Set from CCommonPDFManager; when false ListTableEnd writes only the footer.
    /// </summary>
    public bool bGroup;
    public String strReport;
    public String strStartDate;
    public String strEndDate;
    public String strCreationTime;
    public List<string> arrFilterCol;
    public List<string> arrFilterVal;
    /// <summary>
    /// One [bottom, top, height] entry per recorded row on the current page.
    /// </summary>
    public List<double[]> arrCoardinates;
    public List<string> arrGrHeader;
    public List<List<string>> arrRGrHeaderlist;
    /// <summary>
    /// Index of the next group whose names are written; kept across pages, unlike arrCoardinates.
    /// </summary>
    public int gcount;

    //Initializing Buffers
    public void Initializest()
    {
      // Must run before the table draws, as both event handlers use these.
      gcount = 0;
      arrCoardinates = new List<double[]>();
    }

    //This event will fired at the last of the page when printing production wise data.
    public void ListTableEnd(PdfTable Table, double TableEndPos)
    {
      //Defining Fonts 
      PdfFont ArialUnicodeNormal = PdfFont.CreatePdfFont(Table.Document, "Arial unicode MS", FontStyle.Regular, false);
      PdfFont ArialUnicodeBold = PdfFont.CreatePdfFont(Table.Document, "Arial unicode MS", FontStyle.Bold, false);
      PdfFont MSSansNormal = PdfFont.CreatePdfFont(Table.Document, "Microsoft Sans Serif", FontStyle.Regular, false);
      PdfFont MSSansBold = PdfFont.CreatePdfFont(Table.Document, "Microsoft Sans Serif", FontStyle.Bold, false);

      //Adding Footer - When printing Page wise
      Color GrayColor = Color.FromArgb(178, 194, 217);
      // Footer at y .2, below the table area's bottom of .5.
      Table.Contents.DrawText(ArialUnicodeNormal, 8, 10.5, .2, GrayColor, "Page: " + Convert.ToString(Table.Document.PageCount));

      //Adding Url
      Color urlColor = Color.FromArgb(44, 153, 212);
      Table.Contents.DrawText(ArialUnicodeNormal, 9, .2, .2, urlColor, "www.sysazo.example");

      // Outer save, matched by the restore at the end, so the line width and white fill set below
      // do not carry into the table's later drawing.
      Table.Contents.SaveGraphicsState();

      if (bGroup)
      {
        var count = 0;
        // Each recorded row is taken as one heading, in draw order, and paired with the next
        // group's names.
        if (count < arrCoardinates.Count)
        {
          do
          {
            double[] pointcoards = arrCoardinates[count];

            TextBox textBox = new TextBox(11.6, 0, 0.5);
            Table.Contents.SetLineWidth(.1);
            Color bgColour = Color.White;

            Table.Contents.SetColorNonStroking(bgColour);
            Table.Contents.SaveGraphicsState();
            // White fill over the row across the table's width, inset .005 from its bottom and top
            // lines.
            Table.Contents.DrawRectangle(.03, pointcoards[0] + .005, 11.62, (pointcoards[2] - .01), PaintOp.Fill);

            int iName = 0;
            string[] arrNames = arrRGrHeaderlist[gcount].ToArray();
            if (iName < arrRGrHeaderlist[gcount].Count)
            {
              do
              {
                string strName = arrNames[iName];
                // Carriage returns, new lines and tabs are removed so only the added new line
                // breaks lines; CreatePDF cleans names the same way before counting.
                strName = strName.Replace("\r", "");
                strName = strName.Replace("\n", "");
                strName = strName.Replace("\t", "");
                // Long names are word-wrapped into one line per chunk, the same count CreatePDF
                // used for the row height.
                if (strName.Length > 170)
                {
                  List<string> splitgroup = SplitLegnthyString(strName, 170);
                  int iLine = 0;
                  if (iLine < splitgroup.Count)
                  {
                    do
                    {
                      Color HeadingColor = Color.FromArgb(51, 51, 51);
                      textBox.AddText(ArialUnicodeBold, 9, HeadingColor, splitgroup[iLine] + "\n");
                      iLine = iLine + 1;
                    } while (iLine < splitgroup.Count);
                  }
                }
                else
                {
                  Color HeadingColor = Color.FromArgb(51, 51, 51);
                  textBox.AddText(ArialUnicodeBold, 9, HeadingColor, strName + "\n");
                }
                iName = iName + 1;
              } while (iName < arrRGrHeaderlist[gcount].Count);
            }

            // Text starts 0.05 below the row top. dPosYTop is passed by ref, so DrawText updates
            // it to where the text stopped.
            double dPosYTop = pointcoards[1] - .05;
            Table.Contents.DrawText(.12, ref dPosYTop, pointcoards[0], 0, .015, 0.05, TextBoxJustify.FitToWidth, textBox, Table.Page);

            textBox.Terminate();
            Table.Contents.RestoreGraphicsState();

            count = count + 1;
            // Advanced with count, so the next heading on this or a later page takes the following
            // group's names.
            gcount = gcount + 1;
          } while (count < arrCoardinates.Count);
        }

        // Cleared so the next page's headings start at index 0.
        arrCoardinates = new List<double[]>();
      }
      Table.Contents.RestoreGraphicsState();
    }


    /// <summary>
    /// To Draw the actual cell event
    /// </summary>
    /// <param name="Table">Pdf Table</param>
    /// <param name="Cell">Table cell reference</param>
    /// <returns>Always false</returns>
    public bool CDrawCellEvent(PdfTable Table, PdfTableCell Cell)
    {
      // Layout [bottom, top, height] is what ListTableEnd reads as pointcoards[0], [1] and [2].
      double[] arrCoordinates = new double[3];
      arrCoordinates[0] = Table.RowBottomPosition;
      arrCoordinates[1] = Table.RowTopPosition;
      arrCoordinates[2] = Table.RowHeight;

      arrCoardinates.Add(arrCoordinates);
      return false;
    }

    /// <summary>
    /// Same bar as CCommonPDFManager's, drawn on the table's current contents so it lands on a page
    /// the table started.
    /// </summary>
    public void DrawNorvirelLine(ref PdfTable Table, double YPos, double linewidth)
    {
      Table.Contents.SetLineWidth(linewidth);

      Color PurpleColor = Color.FromArgb(149, 93, 164);
      Table.Contents.SetColorNonStroking(PurpleColor);
      Table.Contents.DrawRectangle(0, YPos, 1.95, .04, PaintOp.Fill);

      Color GreenColor = Color.FromArgb(47, 179, 104);
      Table.Contents.SetColorNonStroking(GreenColor);
      Table.Contents.DrawRectangle(1.95, YPos, 1.95, .04, PaintOp.Fill);

      Color L_blueColor = Color.FromArgb(44, 153, 212);
      Table.Contents.SetColorNonStroking(L_blueColor);
      Table.Contents.DrawRectangle(3.90, YPos, 1.95, .04, PaintOp.Fill);

      Color TealColor = Color.FromArgb(30, 184, 156);
      Table.Contents.SetColorNonStroking(TealColor);
      Table.Contents.DrawRectangle(5.85, YPos, 1.95, .04, PaintOp.Fill);

      Color YellowColor = Color.FromArgb(250, 202, 91);
      Table.Contents.SetColorNonStroking(YellowColor);
      Table.Contents.DrawRectangle(7.80, YPos, 1.95, .04, PaintOp.Fill);

      Color BrownColor = Color.FromArgb(186, 125, 83);
      Table.Contents.SetColorNonStroking(BrownColor);
      Table.Contents.DrawRectangle(9.75, YPos, 1.95, .04, PaintOp.Fill);
    }

    /// <summary>
    /// Draws the logo on the table's current page, fitted into a 1 by 1 box with the same lower
    /// left corner as on the first page.
    /// </summary>
    public void SetSysazoLogo(ref PdfTable Table, string strImagePath)
    {
      PdfImageControl imageControl = new PdfImageControl();
      imageControl.Resolution = 500;
      imageControl.ImageQuality = 100;
      PdfImage img = new PdfImage(Table.Document, strImagePath, imageControl);

      PdfRectangle size = img.ImageSizePosition(1, 1, ContentAlignment.MiddleCenter);
      Table.Contents.DrawImage(img, .11, 16.2, size.Width, size.Height);
    }

    //This function is used to divide a string of long size into small sizes as specified
    public List<string> SplitLegnthyString(string words, int lenght)
    {
      string strChunk = "";
      List<String> arrChunks = new List<string>();
      char[] spliter = new char[0];
      var arrWords = words.Split(spliter);

      int iWord = 0;
      if (iWord < arrWords.Length)
      {
        do
        {
          if (strChunk == "")
          {
            strChunk = arrWords[iWord];
          }
          else
          {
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
      // The last chunk is always added, so empty input gives one empty chunk; callers here pass
      // only names over 170 characters.
      arrChunks.Add(strChunk);
      return arrChunks;
    }
  }
