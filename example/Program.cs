using System;
using System.IO;
using System.Linq;

  /// <summary>
  /// Writes a grouped report with the library, as its caller does: columns, then each group's
  /// names and rows, then the drawing.
  /// </summary>
  class Program
  {
    static void Main(string[] args)
    {
      string strFileName = args.Length > 0 ? args[0] : "report.pdf";
      CCommonPDFManager objPDF = new CCommonPDFManager("Audit Report", strFileName);
      objPDF.AddColumn("Time");
      objPDF.AddColumn("User");
      objPDF.AddColumn("Event");
      objPDF.AddColumn("Details");

      //First group: a name longer than 170 characters is wrapped over two lines.
      objPDF.AddGroupName("Server: FILESRV01");
      objPDF.AddGroupName("Path: " + String.Join(" ", Enumerable.Range(1, 30).Select(i => "folder" + i)));
      objPDF.AddGroupNamesToList();
      AddRow(objPDF, "09:12", "alice", "Read", "Opened the quarterly budget");
      AddRow(objPDF, "09:40", "bob", "Write", String.Join(" ", Enumerable.Repeat("Changed the access list of the shared folder.", 160)));
      AddRow(objPDF, "10:05", "carol", "Delete", "Removed an old draft");
      objPDF.AddGroupData();

      //Second group.
      objPDF.AddGroupName("Server: MAILSRV02");
      objPDF.AddGroupName("Mailbox: accounts");
      objPDF.AddGroupNamesToList();
      AddRow(objPDF, "11:30", "dave", "Login", "Signed in from the office");
      AddRow(objPDF, "11:42", "erin", "Send", "Sent the invoices");
      objPDF.AddGroupData();

      objPDF.CreatePDF(Path.Combine(AppContext.BaseDirectory, "logo.png"));
      Console.WriteLine(Path.GetFullPath(strFileName));
    }

    static void AddRow(CCommonPDFManager objPDF, params string[] arrValues)
    {
      foreach (string strValue in arrValues)
        objPDF.AddRowData(strValue);
      objPDF.AddRowToList();
    }
  }
