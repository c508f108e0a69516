/*
 * Builds small reports through CCommonPDFManager, writes them to a temporary PDF, reopens the file
 * with PdfPig and checks its text, word positions, page count, images and metadata. NewReport adds
 * items in a fixed order: columns, then for each group its names, AddGroupNamesToList, each row's
 * cells closed by AddRowToList, and finally AddGroupData. WritePages is the only step that writes
 * the file. Two tests call the string-splitting helpers directly, and one checks GetMaxRowStrLen
 * against fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

  public class CCommonPDFManagerTests : IDisposable
  {
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own GUID-named file in
    /// the temp folder, and Dispose deletes it afterwards.
    /// </summary>
    string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

    public void Dispose()
    {
      File.Delete(strFile);
    }

    //Builds a report as a caller does: columns, then each group's names and rows.
    CCommonPDFManager NewReport(int iColumns, params (string[] arrNames, string[][] arrRows)[] arrGroups)
    {
      CCommonPDFManager objPDF = new CCommonPDFManager("Test Report", strFile);
      for (int i = 0; i < iColumns; i++)
        objPDF.AddColumn("Col" + i);
      foreach (var objGroup in arrGroups)
      {
        foreach (string strName in objGroup.arrNames)
          objPDF.AddGroupName(strName);
        objPDF.AddGroupNamesToList();
        foreach (string[] arrRow in objGroup.arrRows)
        {
          foreach (string strCell in arrRow)
            objPDF.AddRowData(strCell);
          objPDF.AddRowToList();
        }
        objPDF.AddGroupData();
      }
      return objPDF;
    }

    List<Page> WritePages(CCommonPDFManager objPDF)
    {
      objPDF.CreatePDF(Path.Combine(AppContext.BaseDirectory, "logo.png"));
      // The pages are copied into a list inside the using block so that they are read before the
      // document is closed.
      using (PdfDocument objDoc = PdfDocument.Open(strFile))
        return objDoc.GetPages().ToList();
    }

    static string[][] Rows(string strPrefix, int iCount)
    {
      // Rows("x", 2) gives {xa1, xb1, xc1} and {xa2, xb2, xc2}: three cells per row, matching a
      // three-column report.
      return Enumerable.Range(1, iCount).Select(i => new[] { strPrefix + "a" + i, strPrefix + "b" + i, strPrefix + "c" + i }).ToArray();
    }

    [Fact]
    public void SplitLegnthyStringOfManagerBreaksAtSpacesAndDropsEmptyChunk()
    {
      CCommonPDFManager objPDF = new CCommonPDFManager("Split", strFile);
      // With a limit of 5, chunks are cut at spaces, and "dddddddd" (8 characters) stays whole as
      // its own chunk instead of being cut inside the word.
      Assert.Equal(new[] { "aa bb", "cc", "dddddddd" }, objPDF.SplitLegnthyString("aa bb cc dddddddd", 5));
      Assert.Empty(objPDF.SplitLegnthyString("", 5));
      // For this helper, empty input and input made only of spaces both give no chunks.
      Assert.Empty(objPDF.SplitLegnthyString("   ", 5));
    }

    [Fact]
    public void SplitLegnthyStringOfTableEventKeepsLastChunkEvenEmpty()
    {
      stTableEvnt objEvnt = new stTableEvnt();
      Assert.Equal(new[] { "aa bb", "cc", "dddddddd" }, objEvnt.SplitLegnthyString("aa bb cc dddddddd", 5));
      // On empty input this helper differs from the manager's version: it returns one empty chunk,
      // not none.
      Assert.Equal(new[] { "" }, objEvnt.SplitLegnthyString("", 5));
    }

    [Fact]
    public void GetMaxRowStrLenFollowsColumnAndTopBands()
    {
      CCommonPDFManager objPDF = NewReport(2);
      // With two columns, a top value of 14.7 gives 6400, 14.5 gives 6200 and 3 gives 4820; 1.9
      // gives 0.
      Assert.Equal(6400, objPDF.GetMaxRowStrLen(14.7));
      Assert.Equal(6200, objPDF.GetMaxRowStrLen(14.5));
      Assert.Equal(4820, objPDF.GetMaxRowStrLen(3));
      Assert.Equal(0, objPDF.GetMaxRowStrLen(1.9));
      objPDF.AddColumn("Col2");
      objPDF.AddColumn("Col3");
      objPDF.AddColumn("Col4");
      objPDF.AddColumn("Col5");
      Assert.Equal(1200, objPDF.GetMaxRowStrLen(12));
      for (int i = 6; i < 13; i++)
        objPDF.AddColumn("Col" + i);
      // With thirteen columns the result can fall below zero: -560 at 3.
      Assert.Equal(-560, objPDF.GetMaxRowStrLen(3));
    }

    [Fact]
    public void GroupedReportOnOnePageHoldsInfoHeaderHeadingsRowsAndFooter()
    {
      List<Page> arrPages = WritePages(NewReport(3, (new[] { "Alpha1", "Alpha2" }, Rows("x", 2)), (new[] { "Bravo1", "Bravo2" }, Rows("y", 2))));

      Assert.Single(arrPages);
      string strText = arrPages[0].Text;
      // "Page: 1" and the site text are the footer, and "Col0" to "Col2" are the column headings.
      foreach (string strPart in new[] { "Col0", "Col1", "Col2", "Alpha1", "Alpha2", "Bravo1", "Bravo2", "xa1", "xc2", "yb1", "yc2", "Page: 1", "www.sysazo.example" })
        Assert.Contains(strPart, strText);
      using (PdfDocument objDoc = PdfDocument.Open(strFile))
      {
        Assert.Equal("Test Report", objDoc.Information.Title);
        Assert.Equal("SysazoAuditor Suite", objDoc.Information.Author);
      }
    }

    [Fact]
    public void RepeatedMovesWithEmptyBuffersKeepEachGroupsHeadingAboveItsRows()
    {
      CCommonPDFManager objPDF = NewReport(3, (new[] { "Alpha1" }, Rows("x", 2)));
      // The extra AddGroupNamesToList and AddGroupData calls run with nothing buffered, and they
      // must not move the next group's heading away from its own rows.
      objPDF.AddGroupNamesToList();
      objPDF.AddGroupData();
      objPDF.AddGroupName("Bravo1");
      objPDF.AddGroupNamesToList();
      objPDF.AddRowData("ya1");
      objPDF.AddRowToList();
      objPDF.AddGroupData();

      List<Word> arrWords = WritePages(objPDF)[0].GetWords().ToList();
      // Single throws if a word appears twice, so each checked word must be drawn exactly once;
      // PdfPig's y grows upwards, so a heading's bottom lies above the bottom of its row.
      Func<string, double> Bottom = strWord => arrWords.Single(w => w.Text == strWord).BoundingBox.Bottom;
      Assert.InRange(Bottom("Alpha1") - Bottom("xa1"), 5, 30);
      Assert.InRange(Bottom("Bravo1") - Bottom("ya1"), 5, 30);
      // xa2 above Bravo1 means that all of the first group's rows come before the second group's
      // heading.
      Assert.True(Bottom("xa2") > Bottom("Bravo1"));
    }

    [Fact]
    public void LongReportRepeatsLogoHeaderAndFooterOnSecondPageAndPaintsEachNameOnce()
    {
      string strLongName = String.Join(" ", Enumerable.Range(1, 40).Select(i => "part" + i));
      // 90 rows plus 20 rows spill onto a second page, and the 40-word name has to wrap.
      List<Page> arrPages = WritePages(NewReport(3, (new[] { "Alpha1", strLongName }, Rows("x", 90)), (new[] { "Bravo1", "Bravo2" }, Rows("y", 20))));

      Assert.Equal(2, arrPages.Count);
      foreach (string strPart in new[] { "Col0", "Col2", "Page: 2", "www.sysazo.example" })
        Assert.Contains(strPart, arrPages[1].Text);
      // The only image on the second page is the logo, redrawn for the new page.
      Assert.Single(arrPages[1].GetImages());
      List<string> arrWords = arrPages.SelectMany(p => p.GetWords()).Select(w => w.Text).ToList();
      // Each part of the wrapped name, and each group name, must appear once across all pages, so
      // a heading is never repainted on a later page.
      foreach (string strName in strLongName.Split(' ').Concat(new[] { "Alpha1", "Bravo1", "Bravo2" }))
        Assert.Single(arrWords, strName);
    }

    [Fact]
    public void CellLongerThanTheBudgetContinuesWholeInFollowingRowsWithinThePages()
    {
      string[] arrParts = Enumerable.Range(1, 2500).Select(i => "w" + i).ToArray();
      List<Page> arrPages = WritePages(NewReport(4, (new string[0], new[] { new[] { "a", "b", "c", String.Join(" ", arrParts) } })));

      List<Word> arrWords = arrPages.SelectMany(p => p.GetWords()).Where(w => w.Text.StartsWith("w") && !w.Text.Contains('.')).ToList();
      // The words, read in page order, must equal the original 2500 in sequence, so none are lost,
      // repeated or reordered across the continued rows.
      Assert.Equal(arrParts, arrWords.Select(w => w.Text));
      // A bottom above 36 points keeps every continued word clear of the footer band at the foot
      // of the page.
      Assert.All(arrWords, w => Assert.True(w.BoundingBox.Bottom > 36));
      Assert.True(arrPages.Count > 1);
    }
  }
