/*
 * Renders receipts and QR-code label sheets as GDI+ drawing callbacks, which are handed to the
 * base class's Print along with a printer name. The public Print and Print_barcode methods first
 * store the transaction, company and file paths in instance fields. The callbacks read those
 * fields, so the fields must be set before base.Print is called. Print_BILL moves a vertical
 * cursor down the page, adding each drawn row's returned height, and lays out the logo, company
 * header, bill lines, totals, remarks and QR image. A qr_path of "0" means no QR: the tax-invoice
 * title, tax number and QR image are then left out.
 */
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;

namespace Printer
{
    public class ReceiptPrint : PrintBase
    {
        private string tr_id;
        private string comp_id;
        private string qr_path;
        private string folder_path;
        private static float fnt_h1 = 11;
        /// <summary>
        /// Read once when the type is initialised. A missing or non-numeric setting makes
        /// float.Parse throw, and the type then fails to initialise.
        /// </summary>
        private static float fnt_h = float.Parse(System.Configuration.ConfigurationManager.AppSettings["thr_font_h"]);
        private static float fnt_s = float.Parse(System.Configuration.ConfigurationManager.AppSettings["thr_font_s"]);
        private static float fnt_s2 = float.Parse(System.Configuration.ConfigurationManager.AppSettings["thr_font_s2"]);

        /// <summary>
        /// Set by get_line_char to how many copies of a character fit across page_width.
        /// </summary>
        private float no_char;

        public void Print(string printerName, string tr_id, int tr_type, string comp_id, string qr_path, string folder_path)
        {
            this.tr_id = tr_id;
            this.comp_id = comp_id;
            this.qr_path = qr_path;
            this.folder_path = folder_path;
            // Other transaction types keep the stored fields but print nothing.
            if (tr_type == 1 || tr_type == 2)
                base.Print(printerName, Print_BILL);
        }
        public void Print_barcode(string printerName, string qr_path, string folder_path)
        {
            this.qr_path = qr_path;
            this.folder_path = folder_path;
            base.Print(printerName, Print_BARCODE);
        }
        /// <summary>
        /// Builds a separator from half as many characters as fit across the page: page_width 200
        /// and a character 5 wide give no_char 40 and a line of 20 characters.
        /// </summary>
        string get_line_char(string chr, Graphics g)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, fnt_s, FontStyle.Regular))
                no_char = page_width / g.MeasureString(chr, font).Width;

            string line = "";
            for (int cc = 0; cc < no_char / 2; cc++)
            {
                line += chr;
            }
            return line;
        }

        public Bitmap ByteArrayToImage(byte[] byteArrayIn)
        {
            using (var ms = new MemoryStream(byteArrayIn))
            using (var streamImage = new Bitmap(ms))
            {
                // Copies the bitmap because a Bitmap loaded from a stream needs that stream kept
                // open; the copy outlives the disposed MemoryStream.
                return new Bitmap(streamImage);
            }
        }

        void Print_BILL(Graphics g)
        {
            // Vertical cursor: each DrawTextColumns result is added to it, so the next row starts
            // below the last.
            float curr_h = 0;
            DB.fun db = dortenor.ControlBase.define_db2();
            float thr_empty_line = float.Parse(ConfigurationManager.AppSettings["thr_empty_line"]);

            DataTable htable = db.header_info(this.comp_id);

            if (htable != null && htable.Rows.Count > 0)
            {
                byte[] imageBytes = htable.Rows[0]["logo"] as byte[];
                if (imageBytes != null)
                {
                    var img = ByteArrayToImage(imageBytes);

                    float targetWidth = page_width * 3 / 4; // Example: 3/4 of the page width
                    float targetHeight = page_width * 3 / 4; // Example: 3/4 of the page width

                    // Fits the logo inside a square three quarters of page_width wide, keeping its
                    // aspect ratio. Page_width 280 gives a 210 by 210 square, and a 420 by 210
                    // logo scales by 0.5 to 210 by 105, drawn 52 down to centre it.
                    float scale = Math.Min(targetWidth / img.Width, targetHeight / img.Height);
                    int newWidth = (int)(img.Width * scale);
                    int newHeight = (int)(img.Height * scale);

                    SolidBrush brush = new SolidBrush(Color.Transparent);

                    Bitmap resizedImage = new Bitmap((int)targetWidth, (int)targetHeight);
                    Graphics graphics = Graphics.FromImage(resizedImage);
                    graphics.FillRectangle(brush, new RectangleF(0, 0, targetWidth, targetHeight));
                    graphics.DrawImage(img, ((int)targetWidth - newWidth) / 2, ((int)targetHeight - newHeight) / 2, newWidth, newHeight);
                    graphics.Dispose();
                    brush.Dispose();
                    // The scaled logo is written to folder_path and then drawn from that file, so
                    // folder_path must end with a separator and be writable.
                    resizedImage.Save(folder_path + "logo.jpg");

                    resizedImage.Dispose();
                    img.Dispose();

                    DrawQR_code(g, (int)(width / 8), curr_h, folder_path + "logo.jpg");
                    // Replaces the cursor rather than adding to it, placing the header text below
                    // the logo area.
                    curr_h = width * 3 / 4;
                }

                if (!qr_path.Equals("0"))
                {
                    curr_h += DrawTextColumns(g, curr_h, new TextColumn("فاتورة ضريبية مبسطة", 1, StringAlignment.Center, fnt_h));

                    curr_h += thr_empty_line;
                }
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(htable.Rows[0]["name"].ToString(), 1, StringAlignment.Center, fnt_h));
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(htable.Rows[0]["address"].ToString(), 1, StringAlignment.Center, fnt_h));
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(htable.Rows[0]["gsm"].ToString(), 1, StringAlignment.Center, fnt_h));

                // Shows the tax number only when it has more than one character and a QR code is
                // being printed.
                if (htable.Rows[0]["tax_no"] != null && htable.Rows[0]["tax_no"].ToString().Length > 1 && !qr_path.Equals("0"))
                {
                    curr_h += DrawTextColumns(g, curr_h, new TextColumn(htable.Rows[0]["tax_no"].ToString(), 0.5f, StringAlignment.Far, fnt_s), new TextColumn(":الرقم الضريبي", 0.5f, StringAlignment.Far, fnt_h));
                }
            }
            curr_h += thr_empty_line;
            var bill_data = db.get_bill_info2(tr_id);
            DataTable dataTable = db.get_bill_info(tr_id);
            // Stops after the header if either bill query returns nothing, so no totals are drawn
            // for a missing transaction.
            if (dataTable == null || dataTable.Rows.Count == 0 || bill_data == null || bill_data.Rows.Count == 0)
                return;
            DataRow dataRow = dataTable.Rows[0];

            if (bill_data != null && bill_data.Rows.Count > 0)
            {
                string invoiceNumber = dataRow["f2"].ToString();
                string billDate = dataRow["f3"].ToString();
                string cus_name = dataRow["f4"].ToString();
                string billTime = bill_data.Rows[0]["time_"].ToString();
                // Builds the title from f7 and f11. When f5 is "1" it is prefixed with the Arabic
                // return marker and "#": f5 "1", f7 "12" and f11 "A" give the marker followed by
                // "#12#A".
                string label = (bill_data.Rows[0]["f5"].ToString() == "1" ? "مرتجع" + "#" : "") + bill_data.Rows[0]["f7"].ToString() + "#" + dataRow["f11"].ToString();

                curr_h += DrawTextColumns(g, curr_h, new TextColumn(label, 1, StringAlignment.Center, fnt_s));

                // Wider pages fit the date and invoice number on one row at 0.6 and 0.4 widths.
                // Narrower pages give each its own row with a label column.
                if (width > 49f)
                    curr_h += DrawTextColumns(g, curr_h, new TextColumn(billDate + ": التاريخ", 0.6f, StringAlignment.Far, fnt_s), new TextColumn(invoiceNumber + " :رقم الفاتورة", 0.4f, StringAlignment.Far, fnt_s));
                else
                {
                    curr_h += DrawTextColumns(g, curr_h, new TextColumn(billDate, 0.5f, StringAlignment.Far, fnt_s), new TextColumn(":التاريخ", 0.5f, StringAlignment.Far, fnt_h));

                    curr_h += DrawTextColumns(g, curr_h, new TextColumn(invoiceNumber, 0.5f, StringAlignment.Far, fnt_s), new TextColumn(":رقم الفاتورة", 0.5f, StringAlignment.Far, fnt_h));
                }
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(billTime, 0.5f, StringAlignment.Far, fnt_s), new TextColumn(":الوقت", 0.5f, StringAlignment.Far, fnt_h));
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(cus_name, 1, StringAlignment.Center, fnt_s));

                curr_h += thr_empty_line;
                Draw_line(g, curr_h);
                // The column header widths of 0.25, 0.25, 0.2 and 0.3 match the item rows below,
                // so values line up under their labels.
                curr_h += DrawTextColumns(g, curr_h, new TextColumn("الكمية", 0.25f, StringAlignment.Near, fnt_h), new TextColumn("السعر", 0.25f, StringAlignment.Near, fnt_h), new TextColumn("المجموع", 0.2f, StringAlignment.Near, fnt_h), new TextColumn("الصنف", 0.3f, StringAlignment.Far, fnt_h));
                for (int t = 0; t < dataTable.Rows.Count; t++)
                {
                    // Item text is f13 plus a space, unless f13 is ".", followed by f5 and f15.
                    string item_name = (dataTable.Rows[t]["f13"] == null || dataTable.Rows[t]["f13"].ToString() == "." ? "" : dataTable.Rows[t]["f13"].ToString() + " ") + dataTable.Rows[t]["f5"].ToString() + dataTable.Rows[t]["f15"].ToString();

                    curr_h += DrawTextColumns(g, curr_h, new TextColumn(dataTable.Rows[t]["f7"].ToString(), 0.25F, StringAlignment.Near, fnt_s), new TextColumn(dataTable.Rows[t]["f14"].ToString(), 0.25F, StringAlignment.Near, fnt_s), new TextColumn(dataTable.Rows[t]["f6"].ToString(), 0.2F, StringAlignment.Near, fnt_s), new TextColumn(item_name, 0.3F, StringAlignment.Far, fnt_s));
                }
            }
            curr_h += thr_empty_line;
            curr_h += thr_empty_line;
            Draw_line(g, curr_h);
            curr_h += DrawTextColumns(g, curr_h, new TextColumn(bill_data.Rows[0]["total"].ToString(), 0.7F, StringAlignment.Far, fnt_s), new TextColumn(" :الإجمالي ", 0.3F, StringAlignment.Far, fnt_h));

            // Values are compared as text, so only an exact "0" hides the discount or tax row.
            if (bill_data.Rows[0]["d_amount"].ToString() != "0")
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(bill_data.Rows[0]["d_amount"].ToString(), 0.7F, StringAlignment.Far, fnt_s), new TextColumn(" :الخصم ", 0.3F, StringAlignment.Far, fnt_s));
            if (bill_data.Rows[0]["tax_amount"].ToString() != "0")
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(bill_data.Rows[0]["tax_amount"].ToString(), 0.7F, StringAlignment.Far, fnt_s), new TextColumn(" :الضريبة ", 0.3F, StringAlignment.Far, fnt_s));

            // The net amount row appears only when its text differs from the total's text.
            if (bill_data.Rows[0]["total"].ToString() != bill_data.Rows[0]["amount"].ToString())
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(bill_data.Rows[0]["amount"].ToString(), 0.7F, StringAlignment.Far, fnt_s), new TextColumn(" :الصافي ", 0.3F, StringAlignment.Far, fnt_h));

            curr_h += thr_empty_line;
            curr_h += thr_empty_line;


            // Remarks come from the db object. When non-empty they are printed, and they also
            // trigger the trailing escape row at the end.
            string remarks = db.thermal_remarks;

            if (remarks != null && remarks.Length > 0)
                curr_h += DrawTextColumns(g, curr_h, new TextColumn(remarks, 1, StringAlignment.Center, fnt_s2));

            curr_h += thr_empty_line;
            curr_h += thr_empty_line;

            if (!qr_path.Equals("0"))
            {

                // The QR image is scaled into the same three-quarter-width square as the logo. It
                // is saved beside the source with "_.png" replacing ".png", then drawn from that
                // new file.
                var image = new Bitmap(qr_path);

                float targetWidth = page_width * 3 / 4; // Example: 3/4 of the page width
                float targetHeight = page_width * 3 / 4; // Example: 3/4 of the page width

                float scale = Math.Min(targetWidth / image.Width, targetHeight / image.Height);
                int newWidth = (int)(image.Width * scale);
                int newHeight = (int)(image.Height * scale);

                SolidBrush brush = new SolidBrush(Color.Transparent);

                Bitmap resizedImage = new Bitmap((int)targetWidth, (int)targetHeight);
                Graphics graphics = Graphics.FromImage(resizedImage);
                graphics.FillRectangle(brush, new RectangleF(0, 0, targetWidth, targetHeight));
                graphics.DrawImage(image, ((int)targetWidth - newWidth) / 2, ((int)targetHeight - newHeight) / 2, newWidth, newHeight);
                graphics.Dispose();
                brush.Dispose();
                resizedImage.Save(qr_path.Replace(".png", "_.png"));
                resizedImage.Dispose();

                image.Dispose();
                DrawQR_code(g, (int)(width / 8), curr_h, qr_path.Replace(".png", "_.png"));
            }

            curr_h += thr_empty_line;

            curr_h += thr_empty_line;
            // Draws a text row holding the escape character followed by "i", only when remarks
            // were printed.
            if (remarks != null && remarks.Length > 0)
                curr_h += DrawTextColumns(g, curr_h, new TextColumn("\x1bi", 1, StringAlignment.Center, fnt_s2));
        }
        /// <summary>
        /// Tiles copies of the QR image across the page row by row, each scaled into one configured
        /// cell, thr_cells_cnt copies in all. It then ends with the same escape row as the bill.
        /// </summary>
        void Print_BARCODE(Graphics g)
        {
            float curr_h = 0;
            DB.fun db = dortenor.ControlBase.define_db2();
            float thr_each_row = float.Parse(ConfigurationManager.AppSettings["thr_each_row"]);
            float thr_cells_cnt = float.Parse(ConfigurationManager.AppSettings["thr_cells_cnt"]);
            float thr_cell_w = float.Parse(ConfigurationManager.AppSettings["thr_cell_w"]);
            float thr_cell_h = float.Parse(ConfigurationManager.AppSettings["thr_cell_h"]);
            float thr_cell_padding = float.Parse(ConfigurationManager.AppSettings["thr_cell_padding"]);

            // Padding is halved, and the cell size and padding are then rescaled by the same
            // factor: a width setting of 25 becomes 25 / 2.539993 * 10, about 98.43.
            thr_cell_padding = thr_cell_padding / 2;

            thr_cell_w = thr_cell_w / 2.539993f * 10;
            thr_cell_h = thr_cell_h / 2.539993f * 10;

            thr_cell_padding = thr_cell_padding / 2.539993f * 10;

            // Both the first row and the first column start one padding in from the edges.
            float curr_top = thr_cell_padding;

            float next_left = thr_cell_padding;

            if (!qr_path.Equals("0"))
            {
                var image = new Bitmap(qr_path);
                float resized_w = thr_cell_w;
                float resized_h = thr_cell_h;

                float scale = Math.Min(resized_w / image.Width, resized_h / image.Height);
                int newWidth = (int)(image.Width * scale);
                int newHeight = (int)(image.Height * scale);

                SolidBrush brush = new SolidBrush(Color.Transparent);

                // Logs the target and scaled sizes and page_width through the db object for each
                // sheet.
                db.insert_log("w=" + resized_w + ":" + newWidth + ":" + scale + ":" + image.Width + ":" + image.Height + ",h=" + resized_h + ":" + newHeight + "#" + page_width);

                Bitmap resizedImage = new Bitmap((int)resized_w, (int)resized_h);
                Graphics graphics = Graphics.FromImage(resizedImage);
                graphics.FillRectangle(brush, new RectangleF(0, 0, resized_w, resized_h));
                graphics.DrawImage(image, ((int)resized_w - newWidth) / 2, ((int)resized_h - newHeight) / 2, newWidth, newHeight);
                graphics.Dispose();
                brush.Dispose();
                resizedImage.Save(qr_path.Replace(".png", "_.png"));
                resizedImage.Dispose();

                image.Dispose();
                for (int t = 0; t < thr_cells_cnt; t++)
                {
                    // Whatever DrawQR_code_ returns becomes curr_top for the next cell and for the
                    // final text row.
                    curr_top = DrawQR_code_(g, next_left, curr_top, qr_path.Replace(".png", "_.png"));
                    db.insert_log("y=" + curr_top);

                    next_left += resized_w + thr_cell_padding;
                    if (t >= thr_cells_cnt && t % thr_cells_cnt == 0)
                    {
                        next_left = thr_cell_padding;
                        curr_top += thr_cell_padding;
                    }

                    // Wraps to a new row once the next left edge passes page_width. With cells
                    // 98.43 wide and padding 7.87, next_left goes 7.87, 114.17, 220.47, then
                    // 326.77, which on a 280-wide page resets it and moves down by one padding.
                    if (next_left > page_width)
                    {
                        next_left = thr_cell_padding;
                        curr_top += thr_cell_padding;
                    }
                }
            }
            // The escape row is drawn below the last cell position.
            curr_h = curr_top;

            curr_h += DrawTextColumns(g, curr_h, new TextColumn("\x1bi", 1, StringAlignment.Center, fnt_s2));
        }
    }
}
