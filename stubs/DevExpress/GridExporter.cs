// Stand-in for DevExpress ASP.NET controls: own code written from the project's callers, not the vendor's.
// ASPxGridViewExporter writes the grid's rows (all pages, visible data columns, their display texts, in XLS and XLSX
// numeric values as numbers, and the totals) to the response as an attachment: PDF (iTextSharp.LGPLv2.Core;
// right-to-left, DejaVu Sans for the Arabic glyphs), XLS and XLSX (NPOI). The title is the file name followed by the captions of the grid's bands.
// Markup: <dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DevExpress.Web
{
    public class ASPxGridViewExporter : Control
    {
        const string FontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        public string GridViewID { get; set; }

        // Title lines, then the header row, the data rows (display texts, or numeric values as numbers) and the totals row.
        List<object[]> Table(string title, bool numbers, out int titleLines)
        {
            var grid = (ASPxGridView)ASPxWebControl.FindNear(this, GridViewID);
            var columns = ASPxGridView.Leaves(grid.Columns).OfType<GridViewDataColumn>().ToList();
            var lines = new[] { title }.Concat(grid.Columns.Where(c => c.Visible && c.Columns.Count > 0).Select(c => c.Caption))
                .Where(s => !string.IsNullOrEmpty(s)).Select(s => new object[] { s }).ToList();
            titleLines = lines.Count;
            lines.Add(columns.Select(c => (object)c.HeaderText).ToArray());
            for (int i = 0; i < grid.DataRows.Count; i++)
            {
                var row = grid.DataRows[i];
                lines.Add(columns.Select(c =>
                {
                    var value = ASPxWebControl.Field(row, c.FieldName);
                    bool number = value is decimal || value is double || value is float || value is int || value is long || value is short;
                    return number && numbers ? value : grid.DisplayText(c, row, i);
                }).ToArray());
            }
            if (grid.TotalSummary.Count > 0) lines.Add(columns.Select(c => (object)string.Join(" ", grid.TotalTexts(c))).ToArray());
            return lines;
        }

        public void WritePdfToResponse(string fileName)
        {
            int titleLines;
            var lines = Table(fileName, false, out titleLines);
            int count = Math.Max(1, lines[titleLines].Length);
            var stream = new MemoryStream();
            // The stub switches to landscape by itself when there are more than six columns,
            // whereas DevExpress's exporter follows its Landscape property, which is portrait
            // unless set.
            var document = new Document(count > 6 ? PageSize.A4.Rotate() : PageSize.A4, 20, 20, 20, 20);
            PdfWriter.GetInstance(document, stream);
            document.Open();
            var baseFont = File.Exists(FontPath) ? BaseFont.CreateFont(FontPath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED)
                : BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            var table = new PdfPTable(count) { RunDirection = PdfWriter.RUN_DIRECTION_RTL, WidthPercentage = 100, HeaderRows = titleLines + 1 };
            for (int i = 0; i < lines.Count; i++)
            {
                bool head = i <= titleLines;
                if (i < titleLines) table.AddCell(new PdfPCell(new Phrase(Text(lines[i][0]), new Font(baseFont, 11, Font.BOLD))) { Colspan = count, Border = 0 });
                else foreach (var cell in lines[i])
                        table.AddCell(new PdfPCell(new Phrase(Text(cell), new Font(baseFont, 8, head ? Font.BOLD : Font.NORMAL))) { BackgroundColor = head ? new BaseColor(230, 230, 230) : null });
            }
            document.Add(table);
            document.Close();
            Send(stream.ToArray(), fileName + ".pdf", "application/pdf");
        }

        public void WriteXlsToResponse(string fileName) { WriteSheet(new HSSFWorkbook(), fileName + ".xls", "application/vnd.ms-excel"); }

        public void WriteXlsxToResponse(string fileName)
        {
            WriteSheet(new XSSFWorkbook(), fileName + ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        void WriteSheet(IWorkbook book, string fileName, string contentType)
        {
            int titleLines;
            var lines = Table(Path.GetFileNameWithoutExtension(fileName), true, out titleLines);
            var sheet = book.CreateSheet("Sheet1");
            sheet.IsRightToLeft = true;
            for (int i = 0; i < lines.Count; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < lines[i].Length; j++)
                {
                    var cell = row.CreateCell(j);
                    if (lines[i][j] is string || lines[i][j] == null) cell.SetCellValue(Text(lines[i][j]));
                    else cell.SetCellValue(Convert.ToDouble(lines[i][j], CultureInfo.InvariantCulture));
                }
            }
            var stream = new MemoryStream();
            book.Write(stream);
            Send(stream.ToArray(), fileName, contentType);
        }

        static string Text(object value) { return ASPxWebControl.Str(value); }

        static void Send(byte[] bytes, string fileName, string contentType)
        {
            var response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(fileName));
            response.BinaryWrite(bytes);
            response.End();
        }
    }
}
