using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;

// The iTextSharp 5 members print_pdf and items name, over the served port iTextSharp.LGPLv2.Core, which names them differently or lacks them
public static class iTextSharp5Compat
{
    /// <summary>
    /// Extension blocks add static members, so the upper-case names used by existing callers, such
    /// as BaseColor.BLUE, resolve against the port.
    /// </summary>
    extension(BaseColor)
    {
        public static BaseColor BLUE => BaseColor.Blue;
        public static BaseColor BLACK => BaseColor.Black;
    }

    extension(WebColors)
    {
        public static BaseColor GetRGBColor(string name) => WebColors.GetRgbColor(name);
    }

    extension(PdfPTable table)
    {
        // Gives the index of the table's last row, or -1 when the table has no rows.
        public int getLastCompletedRowIndex() => table.Rows.Count - 1;

        // the port has no padding on a table; a table placed in a cell keeps the cell's own padding
        public float PaddingTop { get => 0; set { } }
    }

    // the port takes no System.Drawing image: hand it the bitmap as PNG bytes (the background colour and black-and-white flag are not used)
    extension(Image)
    {
        // ToArray copies the PNG bytes before the stream is disposed.
        public static Image GetInstance(System.Drawing.Image image, BaseColor color, bool forceBW = false)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return Image.GetInstance(ms.ToArray());
            }
        }
    }

    // the port draws barcodes into a SkiaSharp bitmap: the same picture as a System.Drawing one
    public static System.Drawing.Bitmap ToDrawingBitmap(SkiaSharp.SKBitmap bitmap)
    {
        // Encoded at quality 100. The MemoryStream is left open because the returned Bitmap reads
        // from it for its whole life.
        using (var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
            return new System.Drawing.Bitmap(new MemoryStream(data.ToArray()));
    }
}
