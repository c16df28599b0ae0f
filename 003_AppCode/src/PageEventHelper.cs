using iTextSharp.text;
using iTextSharp.text.pdf;

// The page events of print_pdf's A4 prints: the page number at the foot of each page
public class PageEventHelper : PdfPageEventHelper
{
    public override void OnEndPage(PdfWriter writer, Document document)
    {
        ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, new Phrase(writer.PageNumber.ToString(), FontFactory.GetFont(FontFactory.HELVETICA, 8)), document.PageSize.Width / 2, 10, 0);
    }
}
