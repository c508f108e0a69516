// Stand-in for the PdfFileWriter library, which no registry here serves: only the members that this
// project calls, handing the PDF writing on to PDFsharp. Positions are in user units of ScaleFactor
// points, from the page's bottom left with y upwards. Every font family is Liberation Sans (Debian's
// fonts-liberation) and PDFsharp embeds it whatever Embed says. PdfImageControl's Resolution and
// ImageQuality are kept as set: PDFsharp embeds the image file as it is. A TextBox breaks lines at
// spaces only (LineBreakFactor is not used) and FitToWidth is drawn left-aligned.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace PdfFileWriter
{
  public enum PaintOp { Fill }

  public enum TextBoxJustify { FitToWidth }

  public class PdfDocument
  {
    internal PdfSharp.Pdf.PdfDocument objPdf = new PdfSharp.Pdf.PdfDocument();
    internal List<XGraphics> arrGfx = new List<XGraphics>();
    internal double dWidth;
    internal double dHeight;
    internal double dScale;
    string strFileName;

    public PdfDocument(double Width, double Height, double ScaleFactor, string FileName)
    {
      dWidth = Width;
      dHeight = Height;
      dScale = ScaleFactor;
      strFileName = FileName;
    }

    public int PageCount { get { return objPdf.PageCount; } }

    public void CreateFile()
    {
      foreach (XGraphics objGfx in arrGfx)
        objGfx.Dispose();
      objPdf.Save(strFileName);
    }
  }

  public class PdfPage
  {
    internal PdfDocument Document;
    internal PdfSharp.Pdf.PdfPage objPage;

    public PdfPage(PdfDocument Document)
    {
      this.Document = Document;
      objPage = Document.objPdf.AddPage();
      objPage.Width = XUnit.FromPoint(Document.dWidth * Document.dScale);
      objPage.Height = XUnit.FromPoint(Document.dHeight * Document.dScale);
    }
  }

  public class PdfInfo
  {
    PdfSharp.Pdf.PdfDocumentInformation objInfo;

    public static PdfInfo CreatePdfInfo(PdfDocument Document)
    {
      return new PdfInfo { objInfo = Document.objPdf.Info };
    }

    public void Title(string Title) { objInfo.Title = Title; }

    public void Author(string Author) { objInfo.Author = Author; }
  }

  public class PdfRectangle
  {
    public double Left;
    public double Bottom;
    public double Right;
    public double Top;

    public PdfRectangle(double Left, double Bottom, double Right, double Top)
    {
      this.Left = Left;
      this.Bottom = Bottom;
      this.Right = Right;
      this.Top = Top;
    }

    public double Width { get { return Right - Left; } }

    public double Height { get { return Top - Bottom; } }
  }

  //Maps every family the reports name to the Liberation Sans face of the asked weight and slant.
  class LiberationFontResolver : IFontResolver
  {
    public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
    {
      string strFace = (isBold ? "Bold" : "") + (isItalic ? "Italic" : "");
      return new FontResolverInfo("LiberationSans-" + (strFace == "" ? "Regular" : strFace));
    }

    public byte[] GetFont(string faceName)
    {
      return File.ReadAllBytes("/usr/share/fonts/truetype/liberation/" + faceName + ".ttf");
    }
  }

  public class PdfFont
  {
    static XGraphics objMeasure;
    PdfDocument Document;
    string strFamily;
    XFontStyleEx eStyle;

    static PdfFont()
    {
      GlobalFontSettings.FontResolver = new LiberationFontResolver();
      objMeasure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
    }

    public static PdfFont CreatePdfFont(PdfDocument Document, string FamilyName, FontStyle Style, bool Embed)
    {
      return new PdfFont { Document = Document, strFamily = FamilyName, eStyle = (XFontStyleEx)(Style & (FontStyle.Bold | FontStyle.Italic)) };
    }

    internal XFont XFont(double FontSize) { return new XFont(strFamily, FontSize, eStyle); }

    public double LineSpacing(double FontSize) { return XFont(FontSize).GetHeight() / Document.dScale; }

    internal double Ascent(double FontSize)
    {
      XFont objFont = XFont(FontSize);
      return objFont.Metrics.Ascent * FontSize / objFont.Metrics.UnitsPerEm / Document.dScale;
    }

    internal double TextWidth(double FontSize, string Text)
    {
      return objMeasure.MeasureString(Text, XFont(FontSize)).Width / Document.dScale;
    }
  }

  public class PdfImageControl
  {
    public double Resolution { get; set; }
    public int ImageQuality { get; set; }
  }

  public class PdfImage
  {
    internal XImage objImage;

    public PdfImage(PdfDocument Document, string FileName, PdfImageControl ImageControl)
    {
      objImage = XImage.FromFile(FileName);
    }

    //Fits the image's aspect ratio into the box; ContentAlignment's bits run left to right in
    //steps of one and top to bottom in steps of four.
    public PdfRectangle ImageSizePosition(double Width, double Height, ContentAlignment Alignment)
    {
      double dRatio = Math.Min(Width / objImage.PixelWidth, Height / objImage.PixelHeight);
      double dWidth = objImage.PixelWidth * dRatio;
      double dHeight = objImage.PixelHeight * dRatio;
      int iBit = BitOperations.Log2((uint)Alignment);
      double dLeft = (Width - dWidth) * (iBit % 4) / 2;
      double dBottom = (Height - dHeight) * (2 - iBit / 4) / 2;
      return new PdfRectangle(dLeft, dBottom, dLeft + dWidth, dBottom + dHeight);
    }
  }

  record TextBoxRun(PdfFont Font, double FontSize, Color Color, string Text, double PosX);

  class TextBoxLine
  {
    internal List<TextBoxRun> arrRuns = new List<TextBoxRun>();
    internal double dWidth;
    internal double dHeight;
    internal bool bParagraphEnd;
  }

  public class TextBox
  {
    internal List<TextBoxLine> arrLines = new List<TextBoxLine>();
    TextBoxLine objLine = new TextBoxLine();
    double dBoxWidth;

    public TextBox(double BoxWidth, double FirstLineIndent, double LineBreakFactor)
    {
      dBoxWidth = BoxWidth;
      objLine.dWidth = FirstLineIndent;
    }

    //Appends a run; "\n" ends a line, and a word that passes the box width starts a new one.
    public void AddText(PdfFont Font, double FontSize, Color Color, string Text)
    {
      string[] arrParagraph = Text.Split('\n');
      for (int iParagraph = 0; iParagraph < arrParagraph.Length; iParagraph++)
      {
        if (iParagraph > 0)
          EndLine(true);
        objLine.dHeight = Math.Max(objLine.dHeight, Font.LineSpacing(FontSize));
        foreach (string strWord in Regex.Split(arrParagraph[iParagraph], "(?<= )").Where(s => s != ""))
        {
          if (objLine.arrRuns.Count > 0 && objLine.dWidth + Font.TextWidth(FontSize, strWord.TrimEnd()) > dBoxWidth)
            EndLine(false);
          objLine.dHeight = Math.Max(objLine.dHeight, Font.LineSpacing(FontSize));
          objLine.arrRuns.Add(new TextBoxRun(Font, FontSize, Color, strWord, objLine.dWidth));
          objLine.dWidth += Font.TextWidth(FontSize, strWord);
        }
      }
    }

    void EndLine(bool bParagraphEnd)
    {
      objLine.bParagraphEnd = bParagraphEnd;
      arrLines.Add(objLine);
      objLine = new TextBoxLine();
    }

    public void Terminate()
    {
      if (objLine.arrRuns.Count > 0)
        EndLine(true);
    }
  }

  public class PdfContents
  {
    internal XGraphics objGfx;
    XColor objFill = XColors.Black;
    Stack<XColor> arrFillStack = new Stack<XColor>();
    double dLineWidth;
    double dScale;
    double dPageHeight;

    public PdfContents(PdfPage Page)
    {
      objGfx = XGraphics.FromPdfPage(Page.objPage);
      Page.Document.arrGfx.Add(objGfx);
      dScale = Page.Document.dScale;
      dPageHeight = Page.Document.dHeight;
    }

    double PosY(double Y) { return (dPageHeight - Y) * dScale; }

    public void SetLineWidth(double Width) { dLineWidth = Width; }

    public void SetColorNonStroking(Color NonStrokingColor)
    {
      objFill = XColor.FromArgb(NonStrokingColor.A, NonStrokingColor.R, NonStrokingColor.G, NonStrokingColor.B);
    }

    //The fill colour is part of the saved state, as in a PDF's q/Q.
    public void SaveGraphicsState() { objGfx.Save(); arrFillStack.Push(objFill); }

    public void RestoreGraphicsState() { objGfx.Restore(); objFill = arrFillStack.Pop(); }

    public void DrawRectangle(double OriginX, double OriginY, double Width, double Height, PaintOp PP)
    {
      objGfx.DrawRectangle(new XSolidBrush(objFill), OriginX * dScale, PosY(OriginY + Height), Width * dScale, Height * dScale);
    }

    internal void StrokeRectangle(double OriginX, double OriginY, double Width, double Height)
    {
      objGfx.DrawRectangle(new XPen(XColors.Black, dLineWidth * dScale), OriginX * dScale, PosY(OriginY + Height), Width * dScale, Height * dScale);
    }

    public void DrawImage(PdfImage Image, double OriginX, double OriginY, double Width, double Height)
    {
      objGfx.DrawImage(Image.objImage, OriginX * dScale, PosY(OriginY + Height), Width * dScale, Height * dScale);
    }

    public void DrawText(PdfFont Font, double FontSize, double PosX, double PosY, Color TextColor, string Text)
    {
      XColor objColor = XColor.FromArgb(TextColor.A, TextColor.R, TextColor.G, TextColor.B);
      objGfx.DrawString(Text, Font.XFont(FontSize), new XSolidBrush(objColor), PosX * dScale, this.PosY(PosY), XStringFormats.BaseLineLeft);
    }

    //Draws the box's lines from LineNo down while they fit above PosYBottom; returns the next line.
    public int DrawText(double PosX, ref double PosYTop, double PosYBottom, int LineNo, double LineExtraSpace, double ParagraphExtraSpace, TextBoxJustify Justify, TextBox Box, PdfPage Page)
    {
      Box.Terminate();
      for (; LineNo < Box.arrLines.Count; LineNo++)
      {
        TextBoxLine objLine = Box.arrLines[LineNo];
        if (PosYTop - objLine.dHeight < PosYBottom)
          break;
        foreach (TextBoxRun objRun in objLine.arrRuns)
          DrawText(objRun.Font, objRun.FontSize, PosX + objRun.PosX, PosYTop - objRun.Font.Ascent(objRun.FontSize), objRun.Color, objRun.Text);
        PosYTop -= objLine.dHeight + LineExtraSpace + (objLine.bParagraphEnd ? ParagraphExtraSpace : 0);
      }
      return LineNo;
    }
  }

  public class PdfTableStyle
  {
    public bool RaiseCustomDrawCellEvent;
    public double MinHeight;
  }

  public class PdfTableCell
  {
    public string Value;
    public PdfTableStyle Style = new PdfTableStyle();
  }

  public class PdfTable
  {
    const double dPadding = .04;
    public PdfDocument Document;
    public PdfPage Page;
    public PdfContents Contents;
    public PdfRectangle TableArea;
    public PdfTableCell[] Header;
    public PdfTableCell[] Cell;
    public double RowTopPosition;
    public double RowBottomPosition;
    public double RowHeight;
    public event Func<PdfTable, PdfTableCell, bool> CustomDrawCellEvent;
    public event Action<PdfTable, double> TableEndEvent;
    PdfFont Font;
    double dFontSize;
    double[] arrColumnX;
    bool bActive;

    public PdfTable(PdfPage Page, PdfContents Contents, PdfFont Font, double FontSize)
    {
      Document = Page.Document;
      this.Page = Page;
      this.Contents = Contents;
      this.Font = Font;
      dFontSize = FontSize;
    }

    //A new style with the default cell style's settings.
    public PdfTableStyle CellStyle { get { return new PdfTableStyle(); } }

    //Scales the widths to fill the table area and makes the header and row cells.
    public void SetColumnWidth(params double[] Width)
    {
      double dFactor = TableArea.Width / Width.Sum();
      arrColumnX = new double[Width.Length + 1];
      arrColumnX[0] = TableArea.Left;
      Header = new PdfTableCell[Width.Length];
      Cell = new PdfTableCell[Width.Length];
      for (int i = 0; i < Width.Length; i++)
      {
        arrColumnX[i + 1] = arrColumnX[i] + Width[i] * dFactor;
        Header[i] = new PdfTableCell();
        Cell[i] = new PdfTableCell();
      }
      RowTopPosition = TableArea.Top;
      RowBottomPosition = TableArea.Top;
    }

    //Draws the row below the last one, or at the top of a new page with the header when it doesn't fit.
    public void DrawRow()
    {
      if (!bActive)
        DrawCells(Header);
      if (RowBottomPosition - RowBoxes(Cell, out TextBox[] _) < TableArea.Bottom)
      {
        TableEndEvent?.Invoke(this, RowBottomPosition);
        Page = new PdfPage(Document);
        Contents = new PdfContents(Page);
        RowBottomPosition = TableArea.Top;
        DrawCells(Header);
      }
      DrawCells(Cell);
    }

    public void Close()
    {
      if (!bActive)
        DrawCells(Header);
      TableEndEvent?.Invoke(this, RowBottomPosition);
    }

    //Wraps each cell's text to its column; the row is as tall as its tallest cell or minimum height.
    double RowBoxes(PdfTableCell[] arrCells, out TextBox[] arrBoxes)
    {
      double dHeight = 0;
      arrBoxes = new TextBox[arrCells.Length];
      for (int i = 0; i < arrCells.Length; i++)
      {
        arrBoxes[i] = new TextBox(arrColumnX[i + 1] - arrColumnX[i] - 2 * dPadding, 0, 0.5);
        arrBoxes[i].AddText(Font, dFontSize, Color.Black, arrCells[i].Value ?? "");
        arrBoxes[i].Terminate();
        dHeight = Math.Max(dHeight, Math.Max(arrBoxes[i].arrLines.Sum(l => l.dHeight) + 2 * dPadding, arrCells[i].Style.MinHeight));
      }
      return dHeight;
    }

    void DrawCells(PdfTableCell[] arrCells)
    {
      bActive = true;
      RowHeight = RowBoxes(arrCells, out TextBox[] arrBoxes);
      RowTopPosition = RowBottomPosition;
      RowBottomPosition = RowTopPosition - RowHeight;
      Contents.SetLineWidth(.01);
      for (int i = 0; i < arrCells.Length; i++)
      {
        double dTop = RowTopPosition - dPadding;
        if (!(arrCells[i].Style.RaiseCustomDrawCellEvent && CustomDrawCellEvent?.Invoke(this, arrCells[i]) == true))
          Contents.DrawText(arrColumnX[i] + dPadding, ref dTop, RowBottomPosition, 0, 0, 0, TextBoxJustify.FitToWidth, arrBoxes[i], Page);
        // Every cell gets a black frame 0.01 units wide in this stub; the library instead draws
        // borders according to the table's Borders settings.
        Contents.StrokeRectangle(arrColumnX[i], RowBottomPosition, arrColumnX[i + 1] - arrColumnX[i], RowHeight);
      }
    }
  }
}
