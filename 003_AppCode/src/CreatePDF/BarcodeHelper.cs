/*
 * Builds Code 39 and Code 128 barcodes as iTextSharp images drawn through the given content byte,
 * ready to be placed in a PDF.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CreatePDF
{
    public class BarcodeHelper
    {
        public static Image GetBarcode39(PdfContentByte pdfContentByte, string code, bool extended)
        {
            // Turning off StartStopText keeps the start/stop asterisks out of the printed text.
            // Extended lets Code 39 encode full ASCII.
            Barcode39 barcode = new Barcode39
            {
                Code = code,
                StartStopText = false,
                Extended = extended
            };
            return barcode.CreateImageWithBarcode(pdfContentByte, null, null);
        }
        public static Image GetBarcode128(PdfContentByte pdfContentByte, string code, bool extended, int codeType)
        {

            Barcode128 barcode = new Barcode128
            {
                Code = code,
                Extended = extended,
                CodeType = codeType
            };
            // Passing null for both colors leaves the bars and text in iTextSharp's default black.
            return barcode.CreateImageWithBarcode(pdfContentByte, null, null);
        }
    }
}
