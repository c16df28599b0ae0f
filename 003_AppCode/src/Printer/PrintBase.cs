using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Printer
{
    // Prints one page on the named printer through System.Drawing.Printing. The callers place rows and the logo in
    // millimetres and barcode labels in hundredths of an inch; an image is drawn one pixel to the hundredth of an inch.
    // Everything is drawn in points (libgdiplus places text wrongly under GraphicsUnit.Millimeter).
    public class PrintBase
    {
        protected float width;      // paper width in mm
        protected float page_width; // paper width in hundredths of an inch (Mono leaves PrintableArea empty)

        const float mm = 72 / 25.4f, inch100 = 0.72f;

        protected void Print(string printerName, Action<Graphics> draw)
        {
            PrintDocument doc = new PrintDocument();
            doc.PrinterSettings.PrinterName = printerName;
            doc.PrintPage += (s, e) =>
            {
                page_width = e.PageBounds.Width;
                width = page_width * 0.254f;
                e.Graphics.PageUnit = GraphicsUnit.Point;
                draw(e.Graphics);
            };
            doc.Print();
        }

        // one row of columns laid left to right across the width; returns the row's height in mm
        protected float DrawTextColumns(Graphics g, float y, params TextColumn[] cols)
        {
            float x = 0, h = 0;
            foreach (TextColumn c in cols)
            {
                float w = width * c.RelativeWidth * mm;
                using (Font font = new Font(FontFamily.GenericSansSerif, c.FontSize))
                using (StringFormat format = new StringFormat { Alignment = c.Alignment })
                {
                    g.DrawString(c.Text, font, Brushes.Black, new RectangleF(x, y * mm, w, 1000), format);
                    h = Math.Max(h, g.MeasureString(c.Text, font, (int)w, format).Height);
                }
                x += w;
            }
            return h / mm;
        }

        protected void Draw_line(Graphics g, float y)
        {
            g.DrawLine(Pens.Black, 0, y * mm, width * mm, y * mm);
        }

        // an image file at x, y in mm
        protected void DrawQR_code(Graphics g, int x, float y, string path)
        {
            using (Image img = Image.FromFile(path))
                g.DrawImage(img, x * mm, y * mm, img.Width * inch100, img.Height * inch100);
        }

        // an image file at x, y in hundredths of an inch; returns the y below it
        protected float DrawQR_code_(Graphics g, float x, float y, string path)
        {
            using (Image img = Image.FromFile(path))
            {
                g.DrawImage(img, x * inch100, y * inch100, img.Width * inch100, img.Height * inch100);
                return y + img.Height;
            }
        }
    }
}
