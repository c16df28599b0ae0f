/*
 * Builds right-to-left Arabic PDF documents with iTextSharp and streams them to the current HTTP
 * response. The three Generate methods follow the same path. Each opens an A4 document on a
 * MemoryStream and stacks three tables inside one outer single-column table: a company header, a
 * document-specific header and a details table. It then draws footer text and a rule on the
 * writer's direct content, closes the document and hands the bytes to DownloadPDF. Every builder
 * creates its own database helper through define_db, passes ids into its SQL through sql_num,
 * sql_text or sql_name, and returns null when the query gives back no DataTable. Header builders
 * also return their queried rows through an out DataTable, so the details and footer steps can
 * read totals, flags and remarks from the same row.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Web;
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;

/// <summary>
/// The class has no fields, so every call is independent. Each method builds its own fonts, colours
/// and database helper, so methods can be called in any order on any instance. The table builders
/// only return PdfPTable objects; nothing reaches the client until a Generate method closes its
/// Document and calls DownloadPDF.
/// </summary>
public class print_pdf
{
    /// <summary>
    /// Parses with double.Parse, formats with two decimals and group separators under the current
    /// culture, then removes every ".00". Under an en-US style culture, "1234" becomes "1,234.00"
    /// and then "1,234", while "1234.5" stays "1,234.50". A non-numeric string makes double.Parse
    /// throw.
    /// </summary>
    public string num_format(string num)
    {
        string num_h = string.Format("{0:N2}", double.Parse(num));
        num_h = num_h.Replace(".00", "");

        return num_h;
    }

    /// <summary>
    /// Same formatting as num_format, but a result of exactly "0" becomes an empty string. This
    /// lets ledger columns leave zero amounts blank. For example, "0.001" rounds to "0.00", the
    /// strip leaves "0", and the method returns "".
    /// </summary>
    public string num_format2(string num)
    {
        string num_h = string.Format("{0:N2}", double.Parse(num));
        num_h = num_h.Replace(".00", "");

        if (num_h == "0")
        {
            return "";
        }

        return num_h;
    }

    /// <summary>
    /// Returns a fresh helper whose connection string always starts with exactly one "Dsn=" prefix.
    /// Any "Dsn=" already in the configured value is removed first, so both "Dsn=acc" and "acc" end
    /// up as "Dsn=acc". The assignment from the first lookup is replaced by the second one before
    /// the helper is returned.
    /// </summary>
    public DB.fun define_db()
    {

        DB.fun f_ = new DB.fun();
        f_.conn_string = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        string new_conn1 = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=", "");
        f_.conn_string = "Dsn=" + new_conn1;

        return f_;


    }

    /// <summary>
    /// Builds the company banner as a three-column table from one row of the companies table. The
    /// name, mobile number and address go in the first column, the logo in the middle and the two
    /// parameter lines in the last column. When the row has a tax_no, a second full-width row is
    /// added for it. The bottom borders are placed so that the box closes under whichever row comes
    /// last.
    /// </summary>
    public PdfPTable print_header(string comp_id)
    {
        DB.fun fd = define_db();

        // The COALESCE aliases turn missing text columns into empty strings, so the concatenations
        // below never print DBNull. A comp_id that is not an integer becomes NULL through sql_num,
        // which matches no row. Every dt.Rows[0] access below expects at least one row.
        string s2 = string.Format("select a.*,COALESCE(a.param1,'') param1_,COALESCE(a.param2,'') param2_,COALESCE(a.name,'') name_,COALESCE(a.gsm,'') gsm_,COALESCE(a.address,'') address_ from companies a where id={0}", sql_num(comp_id));

        DataTable dt = fd.Get_Data(s2);

        if (dt == null) { return null; }

        float cbww = .1f;
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);
        // The TrueType file is loaded from the Windows fonts folder under SystemRoot. IDENTITY_H
        // encoding is needed so that Arabic glyphs outside a single-byte code page can be written;
        // EMBEDDED puts the font into the PDF.
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;

        string cc, cc1;
        cbww = .1f;

        // The company lines are joined with newlines so that each value takes its own line inside
        // a single cell.
        cc = dt.Rows[0]["param1_"] + "\n" + dt.Rows[0]["param2_"];
        cc1 = dt.Rows[0]["name_"] + "\n" + dt.Rows[0]["gsm_"] + "\n" + dt.Rows[0]["address_"];


        // With RTL run direction, the first cell added is drawn in the rightmost column. The
        // column widths split the page 40/20/40, with the narrow middle column holding the logo.
        PdfPTable headerTbl1 = new PdfPTable(3);
        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.SetWidths(new float[] { 40f, 20f, 40f });
        headerTbl1.DefaultCell.Border = 0;

        PdfPCell test_cell = new PdfPCell(new Phrase("" + cc1, chunk.Font));
        test_cell.PaddingLeft = 10;
        test_cell.PaddingRight = 10;
        test_cell.Border = 0;
        test_cell.BorderColor = gr_color1;
        // Each of the three cells draws a bottom border only when there is no tax number row.
        // Otherwise the full-width tax row below closes the box instead.
        if (dt.Rows[0]["tax_no"].ToString().Length == 0)
        {
            test_cell.BorderWidthBottom = cbww;
        }

        test_cell.BorderWidthTop = cbww;
        test_cell.BorderWidthRight = cbww;
        test_cell.HorizontalAlignment = Element.ALIGN_LEFT;
        test_cell.VerticalAlignment = Element.ALIGN_MIDDLE;
        headerTbl1.AddCell(test_cell);


        // The logo is read from the "logo" column as raw image bytes and decoded with
        // System.Drawing. If any step fails, the catch block puts a placeholder in the middle cell
        // so that the first row still has exactly three cells.
        try
        {
            iTextSharp.text.Image gif = null;
            // When the column holds DBNull or anything other than a byte array, this cast throws
            // and control passes to the catch block.
            byte[] itemLogoData = (byte[])dt.Rows[0]["logo"];
            using (var itemLogoStream = new MemoryStream(itemLogoData))
            {
                using (var itemLogo = System.Drawing.Image.FromStream(itemLogoStream))
                    gif = iTextSharp.text.Image.GetInstance(itemLogo, head_color);
            }



            // ScaleToFit keeps the aspect ratio, so a 600x200 logo becomes 150x50, inside the
            // 150x75 box.
            gif.ScaleToFit(150f, 75f);
            PdfPCell head2 = new PdfPCell(gif);
            head2.PaddingTop = 5;
            head2.Border = 0;
            head2.BorderColor = gr_color1;
            if (dt.Rows[0]["tax_no"].ToString().Length == 0)
            {
                head2.PaddingBottom = 5;
                head2.BorderWidthBottom = cbww;
            }

            head2.BorderWidthTop = cbww;
            head2.HorizontalAlignment = 1;
            headerTbl1.AddCell(head2);

        }
        catch (Exception)
        {
            // A 1x1 white bitmap fills the middle column. Without it, the right-hand text cell
            // would shift into the middle column and the first row would be left incomplete.
            iTextSharp.text.Image gif_3 = null;
            var bm = new Bitmap(1, 1);
            bm.SetPixel(0, 0, Color.White);
            gif_3 = iTextSharp.text.Image.GetInstance(bm,
            head_color);

            gif_3.ScaleToFit(90f, 45f);
            PdfPCell head3 = new PdfPCell(gif_3);
            head3.PaddingTop = 5;
            head3.Border = 0;
            head3.BorderColor = gr_color1;
            if (dt.Rows[0]["tax_no"].ToString().Length == 0)
            {
                head3.PaddingBottom = 5;
                head3.BorderWidthBottom = cbww;
            }

            head3.BorderWidthTop = cbww;
            head3.HorizontalAlignment = 1;
            headerTbl1.AddCell(head3);
        }


        PdfPCell test_cell2 = new PdfPCell(new Phrase("" + cc, chunk.Font));
        test_cell2.PaddingLeft = 10;
        test_cell2.PaddingRight = 10;
        test_cell2.Border = 0;
        test_cell2.BorderColor = gr_color1;
        if (dt.Rows[0]["tax_no"].ToString().Length == 0)
        {
            test_cell2.BorderWidthBottom = cbww;
        }

        test_cell2.BorderWidthTop = cbww;
        test_cell2.BorderWidthLeft = cbww;
        test_cell2.HorizontalAlignment = Element.ALIGN_RIGHT;
        test_cell2.VerticalAlignment = Element.ALIGN_MIDDLE;
        headerTbl1.AddCell(test_cell2);

        // The tax number row spans all three columns and carries the side and bottom borders. The
        // three cells above leave their bottom borders off in this case.
        if (dt.Rows[0]["tax_no"].ToString().Length > 0)
        {
            string _tax_no = " الرقم الضريبي : " + dt.Rows[0]["tax_no"].ToString();
            // Second row
            PdfPCell test_cell3 = new PdfPCell(new Phrase("" + _tax_no, chunk.Font));
            test_cell3.Colspan = 3;
            test_cell3.PaddingLeft = 10;
            test_cell3.PaddingRight = 10;
            test_cell3.PaddingBottom = 5;
            test_cell3.Border = 0;
            test_cell3.BorderColor = gr_color1;
            test_cell3.BorderWidthBottom = cbww;
            test_cell3.BorderWidthLeft = cbww;
            test_cell3.BorderWidthRight = cbww;
            test_cell3.HorizontalAlignment = Element.ALIGN_CENTER;
            test_cell3.VerticalAlignment = Element.ALIGN_MIDDLE;
            headerTbl1.AddCell(test_cell3);
        }


        return headerTbl1;
    }

    /// <summary>
    /// Builds the title block for a bill-like document and returns the queried rows through dt for
    /// print_bill_details and GenerateInvoice. offer_flag chooses both the SQL and the labels. The
    /// main cases are 0 for normal bills, 8 for offers from bills2, 7 without ext_params for
    /// inventory counts, 4 for adjustments and 3 for branch transfers. When ext_params is present,
    /// the method builds an inventory comparison from the table named in it.
    /// </summary>
    public PdfPTable print_bill_header(string p_tr_id, string comp_id, string user_id, int offer_flag, Dictionary<string, string> ext_params, out DataTable dt)
    {
        DB.fun fd = define_db();

        // Default query for normal bills. It joins the bill to its type, branch, currency and
        // transaction type. The customer name comes from customers when there is a match,
        // otherwise from a.param2. It also pulls two sys_conf values: qr_flag, which later enables
        // the QR code and tax labels, and def_remarks, which is the footer text. check_user
        // filters by the requesting user.
        string s2 = string.Format(@"select b.name bill_type_name,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
 cus_name,
(select vat_no from customers where id = a.cus_id and comp_id = a.comp_id) vat_no,
d.name br_name, e.name curr_name, f.name tr_name, a.*,a.date_::text bill_date
,(select value_ from sys_conf where id = 18) qr_flag
,(select value_ from sys_conf where id = 8) def_remarks
from bills a, bill_type b,branches d, currency e,
tran_type f
where a.bill_type = b.id
and a.br_id = d.id and a.curr_id = e.id
and a.tr_type = f.id

		 and a.comp_id ={0}
		and check_user(a.r_user_id,{1}) 
and a.id ={2}
		order by a.date_ desc", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id));
        //-----------start service offer
        if (offer_flag == 8 || (offer_flag == 7 && ext_params == null))
        {
            // Offers (flag 8) and inventory counts (flag 7 with no ext_params) read from bills2
            // and require the transaction type id to equal offer_flag itself. The checks run in
            // this order, so flag 7 reaches the inventory comparison branch below only when
            // ext_params is supplied.
            s2 = string.Format(@"select b.name bill_type_name,COALESCE((select name from customers where id=a.cus_id and comp_id=a.comp_id),a.param2)
 cus_name,
(select vat_no from customers where id = a.cus_id and comp_id = a.comp_id) vat_no,
d.name br_name, e.name curr_name, f.name tr_name, a.*,a.date_::text bill_date
,(select value_ from sys_conf where id = 18) qr_flag
,(select value_ from sys_conf where id = 8) def_remarks
from bills2 a, bill_type b,branches d, currency e,
tran_type f
where a.bill_type = b.id 
and a.br_id = d.id and a.curr_id = e.id
and a.tr_type = f.id and f.id={3}

		 and a.comp_id ={0}
		and check_user(a.r_user_id,{1}) 
and a.id ={2}
		order by a.date_ desc", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id), offer_flag);
        }
        //-----------end service offer
        //-----------start rest_adj
        else if (offer_flag == 4)
        {
            // Adjustments join adj_type and alias its name as cus_name. That lets the later code
            // print the adjustment type where other documents print the customer. The sys_conf
            // columns, vat_no and def_remarks are not selected here.
            s2 = string.Format(@"select b.name bill_type_name,c.name cus_name,
d.name br_name,e.name curr_name,f.name tr_name, a.*,a.date_::text bill_date
from bills a,bill_type b,adj_type c,branches d,currency e,
tran_type f
where a.bill_type=b.id and a.adj_id=c.id
and a.br_id=d.id and a.curr_id=e.id
and a.tr_type=f.id
and a.tr_type={3}
         and  a.comp_id={0} 
 and check_user(a.r_user_id,{1}) 
and a.id={2}
order by a.date_ desc", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id), offer_flag);

        }
        //-----------end rest_adj
        //-----------start TR_HIST
        else if (offer_flag == 3)
        {
            // Transfers join branches twice: once for the source branch (br_name) and once for the
            // destination branch (to_br_name), which the right-hand block prints.
            s2 = string.Format(@"select b.name bill_type_name,c.name to_br_name,
d.name br_name,e.name curr_name,f.name tr_name, a.*,a.date_::text bill_date
from bills a,bill_type b, branches c,branches d,currency e,
tran_type f
where a.bill_type=b.id and a.to_br_id=c.id
and a.br_id=d.id and a.curr_id=e.id
and a.tr_type=f.id
and a.tr_type={3}
         and  a.comp_id={0} 
 and check_user(a.r_user_id,{1}) 
and a.id={2}
order by a.date_ desc", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id), offer_flag);

        }
        else if (ext_params != null)
        {
            // The table name from ext_params goes through sql_name, and the branch id goes through
            // sql_num. Only rows whose difference quantity is non-zero after rounding to seven
            // decimals are kept, so each returned row is a line item of the comparison. get_param
            // throws if p_table or p_br_id is missing.
            s2 = string.Format(@"select a.*,a.e_date::text item_date from {0} a
where round(diff_qty::numeric,7)<>0 
and br_id={1}", sql_name(get_param(ext_params, "p_table")), sql_num(get_param(ext_params, "p_br_id")));
        }
//-----------end TR_HIST


        dt = fd.Get_Data(s2);

        // A null result stops the build and returns null to the caller. An empty result still
        // reaches the Rows[0] reads below, which expect a row.
        if (dt == null) { return null; }

        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 11, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var my_font2_1 = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;

        // The outer table has three columns: a stack of number, date and currency lines; the
        // document title in the middle; and a stack of party or branch lines. Because of RTL, the
        // first stack appears on the right.
        PdfPTable headerTbl1 = new PdfPTable(3);
        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.SpacingBefore = 10;

        headerTbl1.SetWidths(new float[] { 40f, 20f, 40f });
        headerTbl1.DefaultCell.Border = 0;

        PdfPTable tbl1_1 = new PdfPTable(1);
        tbl1_1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        tbl1_1.DefaultCell.Border = 0;

        //row1

        Phrase p_no = new Phrase();
        // The label of the first line depends on offer_flag: an invoice-number label for flags 0
        // and 4, a branch label for the inventory comparison, and a plain number label otherwise.
        if (offer_flag == 0 || offer_flag == 4)
        {
            p_no.Add(new Chunk("رقم الفاتورة: ", my_font_title));
        }
        else if (offer_flag == 7 && ext_params != null)
        {
            p_no.Add(new Chunk("الفرع: ", my_font_title));
        }
        else
        {
            p_no.Add(new Chunk("الرقم: ", my_font_title));
        }

        // The inventory comparison shows the branch name from its rows in the first line. Every
        // other mode shows bill_no2 from the bill row.
        if (offer_flag == 7 && ext_params != null)
        {
            p_no.Add(new Chunk(dt.Rows[0]["br_name"].ToString(), chunk.Font));
        }
        else
        {
            p_no.Add(new Chunk(dt.Rows[0]["bill_no2"].ToString(), chunk.Font));
        }


        PdfPCell cell_no = new PdfPCell(p_no);
        cell_no.Border = 0;
        tbl1_1.AddCell(cell_no);

        // The second line is the date for most modes. In the inventory comparison it is the
        // starting count number, read from ext_params f_bill_no. In transfers it is the source
        // branch.
        p_no = new Phrase();
        if (offer_flag == 0)
        {
            p_no.Add(new Chunk("تاريخ الفاتورة: ", my_font_title));
        }
        else if (offer_flag == 7 && ext_params != null)
        {
            p_no.Add(new Chunk("من رقم الجرد: ", my_font_title));
        }
        else if (offer_flag == 3)
        {
            p_no.Add(new Chunk("من الفرع: ", my_font_title));
        }

        else
        {
            p_no.Add(new Chunk("التاريخ: ", my_font_title));
        }

        if (offer_flag == 7 && ext_params != null)
        {
            p_no.Add(new Chunk(get_param(ext_params, "f_bill_no"), chunk.Font));
        }
        else if (offer_flag == 3)
        {
            p_no.Add(new Chunk(dt.Rows[0]["br_name"].ToString(), chunk.Font));
        }
        else
        {
            p_no.Add(new Chunk(dt.Rows[0]["bill_date"].ToString(), chunk.Font));
        }


        PdfPCell cell_no_1 = new PdfPCell(p_no);
        cell_no_1.Border = 0;
        tbl1_1.AddCell(cell_no_1);

        // The third line is added only outside inventory and transfer modes. Adjustments show the
        // adjustment type, which was aliased to cus_name; all other modes show the currency name.
        if (offer_flag != 7 && offer_flag != 3)
        {
            p_no = new Phrase();
            if (offer_flag == 4)
            {
                p_no.Add(new Chunk("نوع التسوية: ", my_font_title));
                p_no.Add(new Chunk(dt.Rows[0]["cus_name"].ToString(), my_font2_1));
            }
            else
            {
                p_no.Add(new Chunk("العملة: ", my_font_title));
                p_no.Add(new Chunk(dt.Rows[0]["curr_name"].ToString(), my_font2_1));
            }

            PdfPCell cell_no_2 = new PdfPCell(p_no);
            cell_no_2.Border = 0;
            tbl1_1.AddCell(cell_no_2);
        }

        PdfPCell cell_no_0 = new PdfPCell(tbl1_1);
        cell_no_0.Border = 0;
        headerTbl1.AddCell(cell_no_0);

        // The title starts as the transaction type name whenever bill rows were queried. It is
        // then replaced for inventory modes, or for transaction types 1 and 2. For other types it
        // stays as tr_name.
        string header_string = "";
        if (ext_params == null)
        {
            header_string = dt.Rows[0]["tr_name"].ToString();
        }
        if (offer_flag == 7 && ext_params == null)
        {
            header_string = "جرد مخزني";
        }
        else if (offer_flag == 7 && ext_params != null)
        {
            header_string = "مطابقة مخزنية";
        }
        else if (dt.Rows[0]["tr_type"].ToString() == "1" || dt.Rows[0]["tr_type"].ToString() == "2")
        {
            // For types 1 and 2 the title is picked from three things: qr_flag, is_back (a return
            // flag), and whether the customer has a vat_no. With qr_flag "1" and no vat_no, the
            // simplified-tax title is used. With qr_flag "1" and a vat_no, the full-tax title is
            // used. With qr_flag "0", the plain title is used. Each of these gets a return suffix
            // when is_back is "1". Any other combination leaves the title as tr_name.
            if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "0" && dt.Rows[0]["vat_no"] == DBNull.Value)
            {
                header_string = "فاتورة ضريبية مبسطة - " + dt.Rows[0]["tr_name"];
            }
            else if (dt.Rows[0]["qr_flag"].ToString() == "0" && dt.Rows[0]["is_back"].ToString() == "0")
            {
                header_string = "فاتورة  " + dt.Rows[0]["tr_name"];
            }
            else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "1" && dt.Rows[0]["vat_no"] == DBNull.Value)
            {
                header_string = "فاتورة ضريبية مبسطة - " + dt.Rows[0]["tr_name"] + " مرتجع";
            }
            else if (dt.Rows[0]["qr_flag"].ToString() == "0" && dt.Rows[0]["is_back"].ToString() == "1")
            {
                header_string = "فاتورة  " + dt.Rows[0]["tr_name"] + " مرتجع";
            }
            else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "0" && dt.Rows[0]["vat_no"] != DBNull.Value)
            {
                header_string = "فاتورة ضريبية  - " + dt.Rows[0]["tr_name"];
            }
            else if (dt.Rows[0]["qr_flag"].ToString() == "1" && dt.Rows[0]["is_back"].ToString() == "1" && dt.Rows[0]["vat_no"] != DBNull.Value)
            {
                header_string = "فاتورة ضريبية  - " + dt.Rows[0]["tr_name"] + " مرتجع";
            }
            // The bill type name is appended only when qr_flag is not "1", so tax-labelled titles
            // never carry it.
            if (dt.Rows[0]["qr_flag"].ToString() != "1")
            {
                header_string = header_string + "  " + dt.Rows[0]["bill_type_name"];
            }
        }
        PdfPCell cell_no_2_1 = new PdfPCell(new Phrase(header_string, my_font_title));
        cell_no_2_1.Border = 0;
        cell_no_2_1.HorizontalAlignment = 1;
        cell_no_2_1.VerticalAlignment = Element.ALIGN_MIDDLE;
        headerTbl1.AddCell(cell_no_2_1);

        PdfPTable tbl1_2 = new PdfPTable(1);
        tbl1_2.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        tbl1_2.DefaultCell.Border = 0;
        tbl1_2.HorizontalAlignment = Element.ALIGN_LEFT;

        //row1

        string header_name = "";

        // The left block shows a party caption and a name for bill-based modes. Flags 4 and 7 use
        // the branch caption and br_name. A type-1 bill, or any flag other than 0, uses the
        // customer caption. Otherwise a type-2 bill uses the supplier caption, and any remaining
        // case leaves the caption empty. Because of the order, a type-2 record under a non-zero
        // flag still gets the customer caption.
        if (ext_params == null && offer_flag != 3)
        {
            if (offer_flag == 4 || offer_flag == 7)
            {
                header_name = "الفرع: ";
            }
            else if (dt.Rows[0]["tr_type"].ToString() == "1" || offer_flag != 0)
            {
                header_name = "العميل: ";
            }
            else if (dt.Rows[0]["tr_type"].ToString() == "2")
            {
                header_name = "المورد: ";
            }
            PdfPCell cell_no_3 = new PdfPCell(new Phrase(header_name, chunk.Font));
            cell_no_3.Border = 0;
            cell_no_3.HorizontalAlignment = 2;
            tbl1_2.AddCell(cell_no_3);

            Phrase p_no_1 = new Phrase("", my_font_title);

            if (offer_flag == 4 || offer_flag == 7)
            {
                p_no_1 = new Phrase(dt.Rows[0]["br_name"].ToString(), my_font_title);
            }
            else
            {
                p_no_1 = new Phrase(dt.Rows[0]["cus_name"].ToString(), my_font_title);
            }


            PdfPCell cell_no_4 = new PdfPCell(p_no_1);
            cell_no_4.Border = 0;
            cell_no_4.HorizontalAlignment = 2;
            tbl1_2.AddCell(cell_no_4);

            // The customer VAT number gets its own line only on normal bills (flag 0) where the
            // customer has one.
            if (offer_flag == 0 && dt.Rows[0]["vat_no"].ToString().Length > 0)
            {
                PdfPCell cell_no_5 = new PdfPCell(new Phrase(dt.Rows[0]["vat_no"].ToString(), chunk.Font));
                cell_no_5.Border = 0;
                cell_no_5.HorizontalAlignment = 2;
                tbl1_2.AddCell(cell_no_5);
            }
        }
        else
        {
            // Transfers and the inventory comparison show a date line and a destination line. The
            // date comes from ext_params p_date in the comparison and from the bill date in
            // transfers. The destination is the ending count number or the destination branch.
            p_no = new Phrase();
            p_no.Add(new Chunk("التاريخ: ", my_font_title));
            if (offer_flag == 7 && ext_params != null)
            {
                p_no.Add(new Chunk(get_param(ext_params, "p_date"), chunk.Font));
            }
            else if (offer_flag == 3)
            {
                p_no.Add(new Chunk(dt.Rows[0]["bill_date"].ToString(), chunk.Font));
            }

            PdfPCell cell_no__ = new PdfPCell(p_no);
            cell_no__.Border = 0;
            cell_no__.HorizontalAlignment = 2;
            tbl1_2.AddCell(cell_no__);

            p_no = new Phrase();

            if (offer_flag == 7 && ext_params != null)
            {
                p_no.Add(new Chunk("إلى رقم الجرد: ", my_font_title));
                p_no.Add(new Chunk(get_param(ext_params, "t_bill_no"), chunk.Font));
            }
            else if (offer_flag == 3)
            {
                p_no.Add(new Chunk("إلى الفرع: ", my_font_title));
                p_no.Add(new Chunk(dt.Rows[0]["to_br_name"].ToString(), chunk.Font));
            }

            PdfPCell cell_no_3_1 = new PdfPCell(p_no);
            cell_no_3_1.Border = 0;
            cell_no_3_1.HorizontalAlignment = 2;
            tbl1_2.AddCell(cell_no_3_1);
        }


        PdfPCell cell_no_2_2 = new PdfPCell(tbl1_2);
        cell_no_2_2.Border = 0;
        cell_no_2_2.PaddingBottom = 10;
        cell_no_2_2.HorizontalAlignment = 0;
        headerTbl1.AddCell(cell_no_2_2);


        return headerTbl1;
    }

    /// <summary>
    /// Builds the line-item table and the totals footer. Column count, titles and value columns all
    /// follow offer_flag and ext_params, and the same conditions guard the header cells and each
    /// data row, so rows stay aligned. The footer adds discount, tax, net amount and an optional QR
    /// code, reading the header row passed in as dt_bill_hdr. That row has to come from
    /// print_bill_header for the same id and flag.
    /// </summary>
    public PdfPTable print_bill_details(string p_tr_id, int offer_flag, Dictionary<string, string> ext_params, DataTable dt_bill_hdr)
    {
        DB.fun fd = define_db();

        // The unit price is (cost_price + sls_u_price) * u_val. The line total adds t_val only
        // when tax_type_id is 1. For example, qty 2, cost 0, sale price 10, u_val 1, tax type 1
        // and t_val 3 give an item_price of 10 and an item_total of 2*10+3 = 23.
        string s2 = string.Format(@"select a.*,b.name item_name,c.name unit_name,(a.cost_price+a.sls_u_price)*a.u_val item_price
,a.qty*(a.cost_price+a.sls_u_price)*a.u_val 
+(case when a.tax_type_id=1 then a.t_val else 0 end)
item_total,a.e_date::text item_date
from bill_transactions a,items b,units c
where a.bill_id={0}
and a.item_id=b.id and a.unit_id=c.id
 ", sql_num(p_tr_id));
        if (offer_flag == 8 || (offer_flag == 7 && ext_params == null))
        {
            // Offers and inventory counts read bills2 lines and price from sls_u_price alone, with
            // no tax added to the line total.
            s2 = string.Format(@"select a.*,b.name item_name,c.name unit_name,(a.sls_u_price)*a.u_val item_price
,a.qty*(a.sls_u_price)*a.u_val item_total,a.e_date::text item_date
from bill_transactions2 a,items b,units c
where a.bill_id={0}
and a.item_id=b.id and a.unit_id=c.id
 ", sql_num(p_tr_id));
        }
        DataTable dt = fd.Get_Data(s2);

        if (dt == null) { return null; }

        float cbww = .1f;
        float padd_ = 5;
        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 11, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        var my_font_title_1 = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);
        var my_font_title_1_1 = new Font(arialBase1, 8, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;

        PdfPCell cell_h;
        string[] bill_title = { "الصنف", "الوحدة", "الكمية", "سعر الوحدة", "الضريبة", "المجموع" };

        // The count is six columns by default, five for adjustments and for the inventory
        // comparison, and three for inventory counts and transfers. The widths set below must list
        // the same number of entries.
        PdfPTable headerTbl1 = new PdfPTable(6);

        if (offer_flag == 4 || (ext_params != null))
        {
            headerTbl1 = new PdfPTable(5);
        }
        else if (offer_flag == 7 && ext_params == null)
        {
            headerTbl1 = new PdfPTable(3);
        }
        else if (offer_flag == 3)
        {
            headerTbl1 = new PdfPTable(3);
        }

        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.SpacingBefore = 10;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.HeaderRows = 1;



        // Adjustments reuse the six-entry title array with a cost label, but fill only five
        // columns, because the header code below skips index 4 for flag 4. The comparison titles
        // have exactly five entries.
        if (offer_flag == 4 || (ext_params != null))
        {
            headerTbl1.SetWidths(new float[] { 15f, 15f, 15f, 15f, 40f });
            if (offer_flag == 4)
            {
                bill_title = new string[] { "الصنف", "الوحدة", "الكمية", "تكلفة الوحدة", "الضريبة", "المجموع" };
            }
            else if (ext_params != null)
            {
                bill_title = new string[] { "الصنف", "الوحدة", "كمية الجرد", "كمية المخزن", "الفارق" };
            }
        }
        else if (offer_flag == 7 && ext_params == null)
        {
            headerTbl1.SetWidths(new float[] { 30f, 30f, 40f });
        }
        else if (offer_flag == 3)
        {
            headerTbl1.SetWidths(new float[] { 30f, 30f, 40f });

        }
        else
        {
            headerTbl1.SetWidths(new float[] { 12f, 12f, 12f, 12f, 12f, 40f });
        }
        headerTbl1.SpacingAfter = 40f;
        headerTbl1.DefaultCell.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
        cell_h = new PdfPCell(new Phrase(bill_title[0], my_font_title));
        cell_h.HorizontalAlignment = Element.ALIGN_LEFT;
        cell_h.BackgroundColor = head_color;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase(bill_title[1], my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase(bill_title[2], my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        // Three-column modes stop after quantity. Adjustments skip the tax column, and flag 7
        // skips the total column. That gives 6, 5, 5 and 3 header cells for the default,
        // adjustment, comparison and three-column cases, which matches the table widths.
        if ((offer_flag != 7 && offer_flag != 3) || (ext_params != null))
        {
            cell_h = new PdfPCell(new Phrase(bill_title[3], my_font_title));
            cell_h.BackgroundColor = head_color;
            cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_h);

            if (offer_flag != 4)
            {
                cell_h = new PdfPCell(new Phrase(bill_title[4], my_font_title));
                cell_h.BackgroundColor = head_color;
                cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
                headerTbl1.AddCell(cell_h);
            }

            if (offer_flag != 7)
            {
                cell_h = new PdfPCell(new Phrase(bill_title[5], my_font_title));
                cell_h.BackgroundColor = head_color;
                cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
                headerTbl1.AddCell(cell_h);
            }
        }

        // Once the header row is complete, its stored cells are restyled with a thin grey border,
        // padding and the grey background. set_cell_stype_1 sets these on every cell, on top of
        // the per-cell settings made above.
        foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
        {
            set_cell_stype_1(cell, cbww, gr_color1, padd_, head_color);
        }
        //end header

        //start details
        double total_diff;
        total_diff = 0;
        // In the inventory comparison, the lines come from the header query's rows in dt_bill_hdr,
        // which already hold the differing items. In every other mode they come from the details
        // query.
        foreach (DataRow pro in ext_params == null ? dt.Rows : dt_bill_hdr.Rows)
        {
            Phrase la = new Phrase();
            la.Add(new Chunk(pro["item_name"].ToString(), my_font));
            // The expiry date line is added only when the row has an item_date column with a
            // non-empty value. It prints under the item name in a smaller font.
            if (pro.Table.Columns.Contains("item_date") && pro["item_date"] != null && pro["item_date"].ToString().Length > 0)
            {
                la.Add(new Chunk("\n(" + pro["item_date"] + ")", my_font_title_1_1));
            }


            PdfPCell cell_la = new PdfPCell(la);
            cell_la.HorizontalAlignment = 0;
            cell_la.PaddingLeft = 10;
            headerTbl1.AddCell(cell_la);

            // The column names differ by source: bill lines use unit_name, qty_pr, item_price and
            // t_val. Comparison rows use unit_item, inv_qty, br_qty and diff_qty in the same
            // positions.
            PdfPCell la1 = new PdfPCell(new Phrase(pro[ext_params == null ? "unit_name" : "unit_item"].ToString(), my_font));
            la1.HorizontalAlignment = Element.ALIGN_CENTER;
            la1.PaddingLeft = 10;
            headerTbl1.AddCell(la1);

            // The comparison total is the plain sum of diff_qty across the rows shown. It is
            // printed in the footer in place of a bill amount.
            if (ext_params != null)
            {
                total_diff = total_diff + double.Parse(pro["diff_qty"].ToString());
            }

            PdfPCell la2 = new PdfPCell(new Phrase(num_format(pro[ext_params == null ? "qty_pr" : "inv_qty"].ToString()), my_font));
            la2.HorizontalAlignment = Element.ALIGN_CENTER;
            la2.PaddingLeft = 10;
            headerTbl1.AddCell(la2);

            // This guard matches the header guard above, so each data row gets the same number of
            // cells as the header row.
            if (((offer_flag != 7 && offer_flag != 3) || (ext_params != null)))
            {
                PdfPCell la3 = new PdfPCell(new Phrase(num_format(pro[ext_params == null ? "item_price" : "br_qty"].ToString()), my_font));
                la3.HorizontalAlignment = Element.ALIGN_CENTER;
                la3.PaddingLeft = 10;
                headerTbl1.AddCell(la3);

                if (offer_flag != 4)
                {
                    PdfPCell la4 = new PdfPCell(new Phrase(num_format(pro[ext_params == null ? "t_val" : "diff_qty"].ToString()), my_font));
                    la4.HorizontalAlignment = Element.ALIGN_CENTER;
                    la4.PaddingLeft = 10;
                    la4.BorderWidth = cbww;
                    la4.BorderColor = gr_color1;
                    headerTbl1.AddCell(la4);
                }

                if (offer_flag != 7)
                {
                    PdfPCell la5 = new PdfPCell(new Phrase(num_format(pro["item_total"].ToString()), my_font));
                    la5.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la5);
                }
            }
            foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
            {
                set_cell_stype_1(cell, cbww, gr_color1, padd_, null);
            }
        }

        // A non-empty bill remark is printed once below the lines, prefixed with asterisks,
        // spanning six columns, with no border and no padding.
        if (ext_params == null && dt_bill_hdr.Rows[0]["remarks"].ToString().Length > 0)
        {
            PdfPCell cell_bill_rem = new PdfPCell(new Phrase("*** " + dt_bill_hdr.Rows[0]["remarks"].ToString(), my_font_title_1));
            cell_bill_rem.Colspan = 6;
            cell_bill_rem.HorizontalAlignment = Element.ALIGN_LEFT;
            set_cell_stype_1(cell_bill_rem, 0, gr_color1, 0, null);
            headerTbl1.AddCell(cell_bill_rem);
        }
        if (ext_params == null)
        {
            empty_rows(headerTbl1, 2);
        }

        // These padding cells push the total block to the left edge. The padding is 3 empty
        // columns for six- and five-column tables and 1 for three-column tables. The total cell
        // spans the rest: 3 of 6, 2 of 5, or 2 of 3.
        if (((offer_flag != 7 && offer_flag != 3) || (ext_params != null)))
        {
            empty_cells(headerTbl1, 3);
        }
        else
        {
            empty_cells(headerTbl1, 1);
        }
        //end details

        PdfPTable tbl1 = new PdfPTable(2);
        tbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        tbl1.DefaultCell.Border = 0;
        tbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        //row1

        string header_name = "الإجمالي : ";
        if (offer_flag == 4)
        {
            header_name = "إجمالي التكلفة :";
        }

        else if (offer_flag == 7 && ext_params == null)
        {
            header_name = "إجمالي الكمية :";
        }
        else if (offer_flag == 3)
        {
            header_name = "إجمالي الكمية :";
        }

        else if (offer_flag == 7 && ext_params != null)
        {
            header_name = "إجمالي الفارق :";
        }

        PdfPCell cell_no_3 = new PdfPCell(new Phrase(header_name, my_font_title));
        cell_no_3.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
        cell_no_3.HorizontalAlignment = Element.ALIGN_CENTER;
        set_cell_stype_1(cell_no_3, cbww, gr_color1, padd_, head_color);
        tbl1.AddCell(cell_no_3);

        // The footer total is the header amount for inventory counts and transfers, and the summed
        // difference for the comparison. Otherwise it is amount plus discount minus tax, which is
        // the value before discount and tax.
        double amount = 0;
        if (offer_flag == 7)
        {
            if (ext_params == null)
            {
                amount = double.Parse(dt_bill_hdr.Rows[0]["amount"].ToString());
            }
            else
            {
                amount = total_diff;
            }
        }
        else if (offer_flag == 3)
        {
            amount = double.Parse(dt_bill_hdr.Rows[0]["amount"].ToString());
        }

        else
        {
            // For example, an amount of 115, a discount of 10 and a tax of 15 give 115 + 10 - 15 =
            // 110 in the total row.
            amount = double.Parse(dt_bill_hdr.Rows[0]["amount"].ToString()) + double.Parse(dt_bill_hdr.Rows[0]["d_amount"].ToString()) - double.Parse(dt_bill_hdr.Rows[0]["tax_amount"].ToString());
        }

        PdfPCell cell_no_3_1 = new PdfPCell(new Phrase(num_format(amount.ToString()), my_font_title));
        cell_no_3_1.HorizontalAlignment = Element.ALIGN_CENTER;
        cell_no_3_1.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
        set_cell_stype_1(cell_no_3_1, cbww, gr_color1, padd_, null);
        tbl1.AddCell(cell_no_3_1);

        PdfPCell cell_no_2_2 = new PdfPCell(tbl1);

        // The nested two-cell table spans the columns left after the padding. In three-column
        // modes that is fixed at 2. Otherwise it is the column count minus 3: 3 for six columns
        // and 2 for five.
        if (offer_flag == 7 || offer_flag == 3)
        {
            cell_no_2_2.Colspan = 2;
        }
        else if (headerTbl1.NumberOfColumns - 3 > 1)
        {
            cell_no_2_2.Colspan = headerTbl1.NumberOfColumns - 3;
        }

        headerTbl1.AddCell(cell_no_2_2);

        //footer

        switch (offer_flag)
        {
            // Adjustments and inventory modes end after the total row. The default branch adds
            // discount, tax, net amount and QR rows, except for transfers. Each of these rows uses
            // 3 empty cells plus a block spanning 3 columns, which fills a six-column table.
            case 4:
                break;
            case 7:
                break;
            default:
                if (offer_flag != 3)
                {
                    empty_cells(headerTbl1, 3);
                    PdfPTable tbl11 = new PdfPTable(2);
                    tbl11.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
                    tbl11.DefaultCell.Border = 0;
                    tbl11.HorizontalAlignment = Element.ALIGN_LEFT;
                    //row1

                    PdfPCell cell_no_10 = new PdfPCell(new Phrase("الخصم : ", my_font_title));
                    cell_no_10.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    cell_no_10.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell_no_10.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    set_cell_stype_1(cell_no_10, cbww, gr_color1, padd_, head_color);
                    tbl11.AddCell(cell_no_10);

                    PdfPCell cell_no_11 = new PdfPCell(new Phrase(num_format(dt_bill_hdr.Rows[0]["d_amount"].ToString()), my_font_title));
                    cell_no_11.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell_no_11.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    set_cell_stype_1(cell_no_11, cbww, gr_color1, padd_, null);
                    tbl11.AddCell(cell_no_11);

                    PdfPCell cell_no_12 = new PdfPCell(tbl11);
                    cell_no_12.Colspan = 3;

                    headerTbl1.AddCell(cell_no_12);
                    //end discount

                    //tax
                    if ((double.Parse(dt_bill_hdr.Rows[0]["tax_amount"].ToString()) > 0))
                    {
                        // The tax row appears only when the bill's tax_amount is positive.
                        empty_cells(headerTbl1, 3);
                        PdfPTable tbl12 = new PdfPTable(2);
                        tbl12.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
                        tbl12.DefaultCell.Border = 0;
                        tbl12.HorizontalAlignment = Element.ALIGN_LEFT;
                        //row1

                        PdfPCell cell_no_101 = new PdfPCell(new Phrase("الضريبة : ", my_font_title));
                        cell_no_101.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                        cell_no_101.HorizontalAlignment = Element.ALIGN_CENTER;
                        set_cell_stype_1(cell_no_101, cbww, gr_color1, padd_, head_color);
                        tbl12.AddCell(cell_no_101);

                        PdfPCell cell_no_111 = new PdfPCell(new Phrase(num_format(dt_bill_hdr.Rows[0]["tax_amount"].ToString()), my_font_title));
                        cell_no_111.HorizontalAlignment = Element.ALIGN_CENTER;
                        cell_no_111.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                        set_cell_stype_1(cell_no_111, cbww, gr_color1, padd_, null);
                        tbl12.AddCell(cell_no_111);

                        PdfPCell cell_no_121 = new PdfPCell(tbl12);
                        cell_no_121.Colspan = 3;

                        headerTbl1.AddCell(cell_no_121);
                        //end tax
                    }
                    //net amount
                    empty_cells(headerTbl1, 3);
                    PdfPTable tbl13 = new PdfPTable(2);
                    tbl13.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
                    tbl13.DefaultCell.Border = 0;
                    tbl13.HorizontalAlignment = Element.ALIGN_LEFT;
                    //row1
                    string _txt_net_amount;
                    // _amount is the pre-discount, pre-tax value, worked out the same way as the
                    // total row.
                    double _amount = double.Parse(dt_bill_hdr.Rows[0]["amount"].ToString()) + double.Parse(dt_bill_hdr.Rows[0]["d_amount"].ToString()) - double.Parse(dt_bill_hdr.Rows[0]["tax_amount"].ToString());
                    _txt_net_amount = "";
                    // Adding tax and discount back to _amount gives amount plus twice the
                    // discount, so this equality holds only when the discount is zero. For
                    // example, amount 115, discount 0 and tax 15 give 100 + 15 + 0 = 115, so the
                    // tax-inclusive label is used. With a discount of 10 the sum is 135, so the
                    // net label is used.
                    if (double.Parse(dt_bill_hdr.Rows[0]["amount"].ToString()) == (_amount + double.Parse(dt_bill_hdr.Rows[0]["tax_amount"].ToString()) + double.Parse(dt_bill_hdr.Rows[0]["d_amount"].ToString()))
                        && (double.Parse(dt_bill_hdr.Rows[0]["tax_amount"].ToString()) != 0))
                    {
                        _txt_net_amount = "الإجمالي شامل الضريبة: ";
                    }
                    else
                    {
                        _txt_net_amount = "الصافي: ";
                    }
                    PdfPCell cell_no_13 = new PdfPCell(new Phrase(_txt_net_amount, my_font_title));
                    cell_no_13.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    cell_no_13.HorizontalAlignment = Element.ALIGN_CENTER;
                    set_cell_stype_1(cell_no_13, cbww, gr_color1, padd_, head_color);
                    tbl13.AddCell(cell_no_13);

                    // The net row always prints the bill's stored amount; only its label changes.
                    PdfPCell cell_no_14 = new PdfPCell(new Phrase(num_format(dt_bill_hdr.Rows[0]["amount"].ToString()), my_font_title));
                    cell_no_14.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell_no_14.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
                    set_cell_stype_1(cell_no_14, cbww, gr_color1, padd_, null);
                    tbl13.AddCell(cell_no_14);

                    PdfPCell cell_no_15 = new PdfPCell(tbl13);
                    cell_no_15.Colspan = 3;

                    headerTbl1.AddCell(cell_no_15);
                    //end net amount

                    //QR begin
                    if ((dt_bill_hdr.Rows[0]["qr_flag"].ToString() == "1" && offer_flag == 0))
                    {
                        // A QR code is added only for normal bills when qr_flag is "1". The
                        // payload bytes come from the database helper for this company, bill and
                        // transaction type. They are Base64-encoded and then encoded as a QR
                        // symbol at error-correction level Q.
                        byte[] qr_code = fd.generate_qr(dt_bill_hdr.Rows[0]["comp_id"].ToString(), dt_bill_hdr.Rows[0]["id"].ToString(), dt_bill_hdr.Rows[0]["tr_type"].ToString());
                        string qr_code_only = Convert.ToBase64String(qr_code);
                        QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
                        QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(qr_code_only, QRCoder.QRCodeGenerator.ECCLevel.Q, false, false, QRCoder.QRCodeGenerator.EciMode.Default);
                        QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                        // GetGraphic(20) draws 20 pixels per module. The bitmap is disposed right
                        // after being turned into an iText image, then scaled to fit 100x100
                        // points. The QR cell is placed after one blank full-width row and 3 empty
                        // cells, spanning the last three columns.
                        System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(20);
                        empty_rows(headerTbl1, 1);
                        empty_cells(headerTbl1, 3);
                        iTextSharp.text.Image gif_qr = null;
                        gif_qr = iTextSharp.text.Image.GetInstance(qrCodeImage, head_color, false);
                        qrCodeImage.Dispose();

                        gif_qr.ScaleToFit(100, 100f);
                        PdfPCell qr_head = new PdfPCell(gif_qr);
                        qr_head.PaddingTop = 5;
                        qr_head.Border = 0;
                        qr_head.BorderColor = gr_color1;
                        qr_head.Colspan = 3;
                        qr_head.HorizontalAlignment = 2;
                        headerTbl1.AddCell(qr_head);
                    }

                    //QR end
                }
                break;
        }
        return headerTbl1;
    }

    /// <summary>
    /// Builds the title block for vouchers and, with bill_id "0", a bare title row for account
    /// statements. With bill_id "0" the side blocks become empty cells, and title_ can replace the
    /// default title. print_title false leaves out the middle title cell. The voucher row is
    /// returned through dt for the footer checks in GenerateDoc.
    /// </summary>
    public PdfPTable print_doc_header(string p_tr_id, string comp_id, string user_id, string bill_id, out DataTable dt, string title_ = "", bool print_title = true)
    {
        DB.fun fd = define_db();

        // The voucher amount adds up in * out * curr_price / p_curr_price for the voucher's
        // incoming rows, and any zero rate counts as 1. For example, out 100 at curr_price 3.75
        // with p_curr_price 1 gives 375. The grouping makes one row per voucher id. d_title picks
        // its text by whether tr_type is 5.
        string s2 = string.Format(@"SELECT distinct a.p_id as _id ,a.p_date::text p_date  ,
            (case when a.in=1 then sum((a.in*out 
            *(case when curr_price=0 then 1 else curr_price end ) 
            /(case when p_curr_price=0 then 1 else p_curr_price end ) 
            )) 
             else 0 end ) 
             p_amount 
            , a.p_remarks p_remarks , 
            (select h.code_name from currency h where h.id=a.p_curr_id)
curr_name, 
(select h.name from customers h where h.id=a.cash_id and h.comp_id=a.comp_id ) cash_name, 
(select h.name from tran_type h where h.id=a.tr_type) doc_type, 
            a.p_ref_no p_ref_no ,
(case when a.tr_type=5 then 'ويقيد إلى حسابات:-' else 'ويقيد من حسابات:-' end) d_title,a.tr_type

             from transactions_v a   
             where  a.bill_id={3} and a.in=1 
	 and a.comp_id={0}
	 and check_user(a.r_user_id,{1})
	 and a.p_id={2}
          
     group by
a.p_id,a.comp_id,a.p_date,a.p_remarks,a.p_curr_id,a.p_ref_no,a.in ,a.cash_id,a.tr_type 
            order by p_date
desc,a.p_id desc ", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id), sql_num(bill_id));


        dt = fd.Get_Data(s2);

        if (dt == null) { return null; }



        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 11, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var my_font2_1 = new Font(arialBase1, 8, chunk.Font.Style, chunk.Font.Color);
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;

        PdfPTable headerTbl1 = new PdfPTable(3);
        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;

        headerTbl1.SetWidths(new float[] { 35f, 30f, 35f });
        headerTbl1.DefaultCell.Border = 0;

        headerTbl1.SpacingBefore = 5;
        // Only real vouchers (bill_id other than "0") show the reference number and the account.
        // Otherwise one empty cell keeps the middle title in its column.
        if (bill_id != "0")
        {
            PdfPTable tbl1_1 = new PdfPTable(1);
            tbl1_1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            tbl1_1.DefaultCell.Border = 0;

            //row1

            Phrase p_no = new Phrase();
            p_no.Add(new Chunk("رقم السند: ", my_font_title));
            p_no.Add(new Chunk(dt.Rows[0]["p_ref_no"].ToString(), my_font));


            PdfPCell cell_no = new PdfPCell(p_no);
            cell_no.Border = 0;
            tbl1_1.AddCell(cell_no);

            p_no = new Phrase();
            p_no.Add(new Chunk("الحساب: ", my_font_title));
            p_no.Add(new Chunk(dt.Rows[0]["cash_name"].ToString(), my_font));


            PdfPCell cell_no_1 = new PdfPCell(p_no);
            cell_no_1.Border = 0;
            tbl1_1.AddCell(cell_no_1);

            PdfPCell cell_no_0 = new PdfPCell(tbl1_1);
            cell_no_0.Border = 0;
            cell_no_0.PaddingBottom = 10;
            headerTbl1.AddCell(cell_no_0);
        }
        else
        {
            empty_cells(headerTbl1, 1);
        }

        // The title defaults to the daily-entry label. Vouchers of type 5 and type 6 get their own
        // labels.
        string header_string = "قيد يومي";
        if (bill_id != "0")
        {
            if (dt.Rows[0]["tr_type"].ToString() == "5")
            {
                header_string = "سند قبض";
            }
            else if (dt.Rows[0]["tr_type"].ToString() == "6")
            {
                header_string = "سند صرف";
            }
        }

        // A caller-supplied title is used only for bill_id "0", which is how GenerateAccount
        // passes its statement title.
        if (title_.Length > 0 && bill_id == "0")
        {
            header_string = title_;
        }

        if (print_title)
        {
            PdfPCell cell_no_2_1 = new PdfPCell(new Phrase(header_string, my_font_title));
            cell_no_2_1.Border = 0;
            cell_no_2_1.HorizontalAlignment = 1;
            cell_no_2_1.VerticalAlignment = Element.ALIGN_MIDDLE;
            headerTbl1.AddCell(cell_no_2_1);
        }

        if (bill_id != "0")
        {
            PdfPTable tbl1_2 = new PdfPTable(1);
            tbl1_2.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            tbl1_2.DefaultCell.Border = 0;
            tbl1_2.HorizontalAlignment = Element.ALIGN_LEFT;

            //row1


            Phrase p_no = new Phrase();
            p_no.Add(new Chunk("التاريخ: ", my_font_title));
            p_no.Add(new Chunk(dt.Rows[0]["p_date"].ToString(), my_font));


            PdfPCell cell_no__ = new PdfPCell(p_no);
            cell_no__.Border = 0;
            cell_no__.HorizontalAlignment = 1;
            tbl1_2.AddCell(cell_no__);

            p_no = new Phrase();
            p_no.Add(new Chunk("المبلغ: ", my_font_title));
            // The amount is formatted with num_format and padded with spaces, so that the smaller
            // currency code after it does not run into the number.
            p_no.Add(new Chunk("  " + num_format(dt.Rows[0]["p_amount"].ToString()) + "    ", my_font_title));
            p_no.Add(new Chunk(dt.Rows[0]["curr_name"].ToString(), my_font2_1));





            PdfPCell cell_no_3_1 = new PdfPCell(p_no);
            cell_no_3_1.Border = 0;
            cell_no_3_1.HorizontalAlignment = 1;
            tbl1_2.AddCell(cell_no_3_1);

            PdfPCell cell_no_2_2 = new PdfPCell(tbl1_2);
            cell_no_2_2.Border = 0;
            cell_no_2_2.PaddingBottom = 10;
            cell_no_2_2.HorizontalAlignment = 0;
            cell_no_2_2.VerticalAlignment = Element.ALIGN_MIDDLE;
            headerTbl1.AddCell(cell_no_2_2);
        }
        else
        {
            empty_cells(headerTbl1, 1);
        }


        return headerTbl1;
    }

    /// <summary>
    /// Lists the lines of one voucher (bill_id -3) with account, description, amount and currency.
    /// The voucher's own cash account line is left out by cus_id != cash_id. Each line is joined to
    /// a customer by either cus_id or t_cus_id.
    /// </summary>
    public PdfPTable print_doc_details(string p_tr_id, string comp_id, string user_id, DataTable dt_bill_hdr)
    {
        DB.fun fd = define_db();

        // When pay_id is non-zero, the cheque number and date are appended to the remark with
        // their labels. If either value is NULL, its concatenation is NULL, and COALESCE turns
        // that piece into an empty string instead of dropping the whole remark.
        string s2 = string.Format(@"select a.id id,a.p_id, b.id b_id,b.name::text cus_name,a.date_,a.out amount
,(case when a.pay_id=0 then a.remarks else a.remarks|| COALESCE(nullif(' رقم الشيك:'||a.cheque_no,null),'')
  ||COALESCE(nullif(' تاريخ الشيك:'||a.cheque_date,null),'')
  end) remarks ,c.code_name curr_name,a.p_ref_no,a.tr_type
from transactions_v a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.comp_id=d.id and a.comp_id=d.id
and a.bill_id=-3 and a.cus_id!=a.cash_id
and a.curr_id=c.id
and a.comp_id={0}
and check_user(a.r_user_id,{1})
and a.p_id={2}
 order by a.id", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id));

        DataTable dt = fd.Get_Data(s2);

        if (dt == null) { return null; }

        float cbww = .1f;
        float padd_ = 5;
        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 11, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;



        PdfPCell cell_h;


        // Four columns, with the first header row repeated on every page. Each data row is
        // completed with exactly four cells before it is restyled.
        PdfPTable headerTbl1 = new PdfPTable(4);
        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.SetWidths(new float[] { 10f, 20f, 35f, 35f });
        headerTbl1.HeaderRows = 1;
        headerTbl1.DefaultCell.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
        cell_h = new PdfPCell(new Phrase("إسم الحساب", my_font_title));
        cell_h.HorizontalAlignment = Element.ALIGN_LEFT;
        cell_h.BackgroundColor = head_color;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("البيان", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("المبلغ", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("العملة", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
        {
            set_cell_stype_1(cell, cbww, gr_color1, padd_, head_color);
        }
        //end header



        foreach (DataRow pro in dt.Rows)
        {
            Phrase la = new Phrase();
            la.Add(new Chunk(pro["cus_name"].ToString(), my_font));

            PdfPCell cell_la = new PdfPCell(la);
            cell_la.HorizontalAlignment = 0;
            cell_la.PaddingLeft = 10;
            headerTbl1.AddCell(cell_la);

            PdfPCell la2 = new PdfPCell(new Phrase(pro["remarks"].ToString(), my_font));
            la2.HorizontalAlignment = Element.ALIGN_CENTER;
            la2.PaddingLeft = 10;
            headerTbl1.AddCell(la2);

            PdfPCell la3 = new PdfPCell(new Phrase(num_format(pro["amount"].ToString()), my_font));
            la3.HorizontalAlignment = Element.ALIGN_CENTER;
            la3.PaddingLeft = 10;
            headerTbl1.AddCell(la3);

            PdfPCell la4 = new PdfPCell(new Phrase(pro["curr_name"].ToString(), my_font));
            la4.HorizontalAlignment = Element.ALIGN_CENTER;
            la4.PaddingLeft = 10;
            headerTbl1.AddCell(la4);

            foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
            {
                set_cell_stype_1(cell, cbww, gr_color1, padd_, null);
            }
        }

        // Two blank full-width rows leave space between the lines and anything that follows in the
        // outer table.
        empty_rows(headerTbl1, 2);

        return headerTbl1;
    }

    /// <summary>
    /// Collects the distinct curr_name values of the statement rows. print_account_details builds
    /// one sub-table for each value. Field&lt;string&gt; returns null for a DBNull cell, so a row
    /// without a currency adds a null entry, and that entry matches no row's text in the filter
    /// that follows.
    /// </summary>
    public List<string> get_curr_list(DataTable dt)
    {
        List<string> curr_list = new List<string>();
        IEnumerable<string> enum1 = dt.AsEnumerable().Select(row => row.Field<string>("curr_name")).Distinct();

        foreach (string s in enum1)
        {
            curr_list.Add(s);
        }

        return curr_list;
    }

    /// <summary>
    /// Builds an account statement (or a cost-centre statement when cc is true) as one seven-column
    /// sub-table per currency, nested in a single-column outer table. Each sub-table lists the
    /// movements in that currency, then an operations total and a balance line. padd_ is 0 here, so
    /// set_cell_stype_1 leaves the default cell padding.
    /// </summary>
    public PdfPTable print_account_details(string p_cus_id, string comp_id, string f_date, string t_date, DataTable dt_bill_hdr, bool cc = false)
    {
        DB.fun fd = define_db();

        // The statement rows come from a database function given the account id, company id and
        // two date strings. The dates are quote-escaped through sql_text and placed inside quotes.
        // GenerateAccount passes "%" for an open end.
        string s2 = string.Format(@"select  a.* from 
get_account_det({0}, {1}, '{2}', '{3}') a;", sql_num(p_cus_id), sql_num(comp_id), sql_text(f_date), sql_text(t_date));

        if (cc)
        {
            s2 = string.Format(@"select  a.* from 
get_cc_account_det({0}, {1}, '{2}', '{3}') a;", sql_num(p_cus_id), sql_num(comp_id), sql_text(f_date), sql_text(t_date));

        }


        DataTable dt = fd.Get_Data(s2);

        if (dt == null) { return null; }

        float cbww = .1f;
        float padd_ = 0;
        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;

        // The outer table uses the default get_main_table settings, with no repeated header rows
        // and SplitLate true.
        PdfPTable headerTbl1_main = get_main_table();
        string org_curr_name = "";
        double total_cr = 0;
        double total_db = 0;
        PdfPTable headerTbl1 = new PdfPTable(7);

        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.SetWidths(new float[] { 15f, 10f, 10f, 20f, 15f, 10f, 15f });
        headerTbl1.SplitLate = false;



        // Each pass builds a fresh sub-table for one currency and scans all rows, keeping those
        // whose curr_name matches. The totals reset at the end of each pass, so figures never mix
        // currencies.
        List<string> curr_list = get_curr_list(dt);
        for (int test_i = 0; test_i < curr_list.Count; test_i++)
        {
            org_curr_name = curr_list[test_i].ToString();
            headerTbl1 = new PdfPTable(7);
            headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
            headerTbl1.WidthPercentage = 100;
            headerTbl1.SetWidths(new float[] { 15f, 10f, 10f, 20f, 15f, 10f, 15f });
            // Two header rows repeat on each page: the currency caption and the column titles.
            // That keeps long statements readable across page breaks.
            headerTbl1.HeaderRows = 2;
            headerTbl1.SplitLate = false;
            Phrase p_no = new Phrase();
            p_no.Add(new Chunk("العملة: ", my_font_title));
            p_no.Add(new Chunk(org_curr_name, my_font));
            PdfPCell cell_no = new PdfPCell(p_no);
            cell_no.Border = 0;
            cell_no.HorizontalAlignment = 1;
            cell_no.Colspan = 7;
            headerTbl1.AddCell(cell_no);
            headerTbl1.DefaultCell.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
            //title
            cell_no = new PdfPCell(new Phrase("التاريخ", my_font_title));
            cell_no.HorizontalAlignment = Element.ALIGN_LEFT;
            cell_no.BackgroundColor = head_color;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("رقم المستند", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("نوع المستند", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("التفاصيل", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("مدين", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("دائن", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);

            cell_no = new PdfPCell(new Phrase("الرصيد", my_font_title));
            cell_no.BackgroundColor = head_color;
            cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
            headerTbl1.AddCell(cell_no);
            foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
            {
                set_cell_stype_1(cell, cbww, gr_color1, padd_, head_color);
            }
            //end header
            foreach (DataRow pro in dt.Rows)
            {
                if (org_curr_name == pro["curr_name"].ToString())
                {

                    Phrase la = new Phrase();
                    la.Add(new Chunk(Convert.ToDateTime(pro["date_"]).ToString("yyyy-MM-dd"), my_font));

                    PdfPCell cell_la = new PdfPCell(la);
                    cell_la.HorizontalAlignment = 0;
                    headerTbl1.AddCell(cell_la);

                    PdfPCell la1 = new PdfPCell(new Phrase(pro["p_id"].ToString(), my_font));
                    la1.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la1);

                    PdfPCell la2 = new PdfPCell(new Phrase(pro["doc_type"].ToString(), my_font));
                    la2.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la2);

                    PdfPCell la4 = new PdfPCell(new Phrase(pro["org_remarks"].ToString(), my_font));
                    la4.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la4);

                    // cr and db are summed as doubles while the rows are printed. The fifth column
                    // shows cr and the sixth shows db, both blank when zero through num_format2.
                    // The last column prints the running balance from the function unchanged.
                    total_cr = total_cr + double.Parse(pro["cr"].ToString());
                    total_db = total_db + double.Parse(pro["db"].ToString());

                    PdfPCell la5 = new PdfPCell(new Phrase(num_format2(pro["cr"].ToString()), my_font));
                    la5.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la5);

                    la5 = new PdfPCell(new Phrase(num_format2(pro["db"].ToString()), my_font));
                    la5.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la5);

                    la5 = new PdfPCell(new Phrase(num_format(pro["bal"].ToString()), my_font));
                    la5.HorizontalAlignment = Element.ALIGN_CENTER;
                    headerTbl1.AddCell(la5);
                    foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
                    {
                        set_cell_stype_1(cell, cbww, gr_color1, padd_, null);
                    }
                }
            }
            //end details
            empty_cells(headerTbl1, 3);

            // The totals row uses 3 empty cells, the label, the cr total, the db total and 1 empty
            // cell, which fills all seven columns.
            string header_name = "إجمالي العمليات :";


            PdfPCell cell_no_3 = new PdfPCell(new Phrase(header_name, my_font_title));
            cell_no_3.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
            cell_no_3.HorizontalAlignment = Element.ALIGN_CENTER;
            set_cell_stype_1(cell_no_3, cbww, gr_color1, padd_, head_color);
            headerTbl1.AddCell(cell_no_3);


            PdfPCell cell_no_3_1 = new PdfPCell(new Phrase(num_format(total_cr.ToString()), my_font_title));
            cell_no_3_1.HorizontalAlignment = Element.ALIGN_CENTER;
            cell_no_3_1.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
            set_cell_stype_1(cell_no_3_1, cbww, gr_color1, padd_, null);
            headerTbl1.AddCell(cell_no_3_1);

            cell_no_3_1 = new PdfPCell(new Phrase(num_format(total_db.ToString()), my_font_title));
            cell_no_3_1.HorizontalAlignment = Element.ALIGN_CENTER;
            cell_no_3_1.Border = Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
            set_cell_stype_1(cell_no_3_1, cbww, gr_color1, padd_, null);
            headerTbl1.AddCell(cell_no_3_1);


            empty_cells(headerTbl1, 1);

            string acc_state = "";
            // A positive cr minus db gets the first label. Zero and negative results get the
            // second label. The signed number is printed as it is, so a negative balance keeps its
            // minus sign.
            double total_bal = total_cr - total_db;


            if (total_bal > 0)
            {
                acc_state = "مدين";
            }
            else
            {
                acc_state = "دائن";
            }

            empty_cells(headerTbl1, 3);

            // The balance line is 3 empty cells, a three-column summary of label, amount and
            // currency, and 1 empty cell, which again fills seven columns.
            PdfPCell cell_no_101 = new PdfPCell(new Phrase(acc_state + " " + num_format(total_bal.ToString()) + " " + org_curr_name, my_font_title));
            set_cell_stype_1(cell_no_101, cbww, gr_color1, padd_, head_color);
            cell_no_101.HorizontalAlignment = Element.ALIGN_CENTER;
            cell_no_101.Colspan = 3;

            headerTbl1.AddCell(cell_no_101);

            empty_cells(headerTbl1, 1);

            total_cr = 0;
            total_db = 0;

            headerTbl1_main.AddCell(headerTbl1);
            empty_rows(headerTbl1, 1);
        }
        return headerTbl1_main;
    }

    /// <summary>
    /// Lists the lines of one daily entry (bill_id -2) with debit and credit split into separate
    /// columns. Unlike print_doc_details, the cash account line is not excluded.
    /// </summary>
    public PdfPTable print_daily_details(string p_tr_id, string comp_id, string user_id, DataTable dt_bill_hdr)
    {
        DB.fun fd = define_db();

        // The in flag decides the column: 1 puts out into cr_amount, -1 puts it into db_amount.
        // For example, in -1 with out 50 gives cr_amount 0 and db_amount 50. Any other in value
        // leaves both at 0.
        string s2 = string.Format(@"select a.id id,a.p_id, b.id b_id,b.name::text cus_name,a.date_,a.out amount,
(case when a.in=1 then a.out else 0 end) cr_amount,
(case when a.in=-1 then a.out else 0 end) db_amount
,a.remarks ,c.code_name curr_name,a.p_ref_no,a.tr_type
from transactions_v a,customers b,currency c,companies d 
where (a.cus_id=b.id or a.t_cus_id=b.id)
and b.comp_id=d.id
and a.bill_id=-2 
and a.curr_id=c.id
and a.comp_id={0}
and check_user(a.r_user_id,{1})
and a.p_id={2}
 order by a.id", sql_num(comp_id), sql_num(user_id), sql_num(p_tr_id));

        DataTable dt = fd.Get_Data(s2);

        if (dt == null) { return null; }

        float cbww = .1f;
        float padd_ = 5;
        var bf1 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", BaseFont.IDENTITY_H, 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);
        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 11, chunk.Font.Style, chunk.Font.Color);
        chunk.Font = my_font;
        var chunk_title = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        chunk_title.Font = my_font_title;

        PdfPCell cell_h;


        // Five columns, with the first header row repeated on each page. The cr_amount column goes
        // under the first amount title and db_amount under the second.
        PdfPTable headerTbl1 = new PdfPTable(5);
        headerTbl1.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        headerTbl1.HorizontalAlignment = Element.ALIGN_LEFT;
        headerTbl1.WidthPercentage = 100;
        headerTbl1.SetWidths(new float[] { 25f, 15f, 15f, 15f, 30f });
        headerTbl1.HeaderRows = 1;
        headerTbl1.DefaultCell.Border = Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER | Rectangle.LEFT_BORDER | Rectangle.RIGHT_BORDER;
        cell_h = new PdfPCell(new Phrase("إسم الحساب", my_font_title));
        cell_h.HorizontalAlignment = Element.ALIGN_LEFT;
        cell_h.BackgroundColor = head_color;
        headerTbl1.AddCell(cell_h);



        cell_h = new PdfPCell(new Phrase("مدين", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("دائن", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("العملة", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        cell_h = new PdfPCell(new Phrase("التفاصيل", my_font_title));
        cell_h.BackgroundColor = head_color;
        cell_h.HorizontalAlignment = Element.ALIGN_CENTER;
        headerTbl1.AddCell(cell_h);

        foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
        {
            set_cell_stype_1(cell, cbww, gr_color1, padd_, head_color);
        }
        //end header



        foreach (DataRow pro in dt.Rows)
        {
            Phrase la = new Phrase();
            la.Add(new Chunk(pro["cus_name"].ToString(), my_font));

            PdfPCell cell_la = new PdfPCell(la);
            cell_la.HorizontalAlignment = 0;
            cell_la.PaddingLeft = 10;
            headerTbl1.AddCell(cell_la);

            PdfPCell la3 = new PdfPCell(new Phrase(num_format(pro["cr_amount"].ToString()), my_font));
            la3.HorizontalAlignment = Element.ALIGN_CENTER;
            la3.PaddingLeft = 10;
            headerTbl1.AddCell(la3);

            PdfPCell la3_1 = new PdfPCell(new Phrase(num_format(pro["db_amount"].ToString()), my_font));
            la3_1.HorizontalAlignment = Element.ALIGN_CENTER;
            la3_1.PaddingLeft = 10;
            headerTbl1.AddCell(la3_1);

            PdfPCell la4 = new PdfPCell(new Phrase(pro["curr_name"].ToString(), my_font));
            la4.HorizontalAlignment = Element.ALIGN_CENTER;
            la4.PaddingLeft = 10;
            headerTbl1.AddCell(la4);

            PdfPCell la5 = new PdfPCell(new Phrase(pro["remarks"].ToString(), my_font));
            la5.HorizontalAlignment = Element.ALIGN_CENTER;
            la5.PaddingLeft = 10;
            headerTbl1.AddCell(la5);

            foreach (var cell in headerTbl1.GetRow(headerTbl1.getLastCompletedRowIndex()).GetCells())
            {
                set_cell_stype_1(cell, cbww, gr_color1, padd_, null);
            }
        }

        empty_rows(headerTbl1, 2);

        return headerTbl1;
    }





    /// <summary>
    /// Adds one borderless blank cell spanning colspan columns. Builders use it to push the next
    /// cell to a given column so that every row still adds up to the table's column count.
    /// </summary>
    public void empty_cells(PdfPTable itemTable, int colspan)
    {
        PdfPCell empty_row = new PdfPCell(new Phrase(""));
        empty_row.Border = 0;
        empty_row.Colspan = colspan;

        itemTable.AddCell(empty_row);
    }

    /// <summary>
    /// Adds rowspan full-width borderless rows. The text is a single space so each row keeps a
    /// line's height; an empty phrase would give a blank row with almost no height.
    /// </summary>
    public void empty_rows(PdfPTable itemTable, int rowspan)
    {
        for (int i = 0; i < rowspan; i++)
        {

            PdfPCell empty_row = new PdfPCell(new Phrase(" "));
            empty_row.Border = 0;
            empty_row.Colspan = itemTable.NumberOfColumns;

            itemTable.AddCell(empty_row);
        }
    }

    /// <summary>
    /// Applies the shared grid look to one cell: border width and colour always, padding only when
    /// padd_ is positive, and background only when a colour is given. Passing null or 0 keeps what
    /// the cell already has.
    /// </summary>
    public void set_cell_stype_1(PdfPCell cell, float border_w, BaseColor border_color, float padd_, BaseColor bk_color)
    {
        cell.BorderWidth = border_w;
        cell.BorderColor = border_color;

        if (padd_ > 0)
        {
            cell.Padding = padd_;
        }
        if (bk_color != null)
        {
            cell.BackgroundColor = bk_color;
        }
    }

    /// <summary>
    /// Returns the value stored under key_name. Filtering to the matching pair and taking First
    /// throws InvalidOperationException when the key is absent, and a missing key throws the same
    /// way as a null dictionary would.
    /// </summary>
    public string get_param(Dictionary<string, string> dictionary, string key_name)
    {


        return dictionary.Where(w => w.Key.Equals(key_name))
            .ToDictionary(k => k.Key, v => v.Value).First().Value.ToString();
    }

    /// <summary>
    /// Returns the canonical integer text for anything long.TryParse accepts, and otherwise the
    /// literal NULL. " 42 " gives "42", while "4a", null and "" give "NULL". In a comparison such
    /// as id=NULL, SQL matches no row, so a bad id yields an empty result rather than malformed
    /// SQL.
    /// </summary>
    public string sql_num(string value)
    {
        long num;
        if (long.TryParse(value, out num))
        {
            return num.ToString();
        }

        return "NULL";
    }

    /// <summary>
    /// Doubles every single quote, so "O'Neil" becomes "O''Neil". The caller supplies the
    /// surrounding quotes, and null becomes an empty string.
    /// </summary>
    public string sql_text(string value)
    {
        if (value == null)
        {
            return "";
        }

        return value.Replace("'", "''");
    }

    /// <summary>
    /// Keeps only letters, digits, underscores and dots, so "stock-tbl 1" becomes "stocktbl1", and
    /// null becomes an empty string. The result is used as a table name in print_bill_header.
    /// </summary>
    public string sql_name(string value)
    {
        if (value == null)
        {
            return "";
        }

        return new string(value.Where(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.').ToArray());
    }

    /// <summary>
    /// Produces a bill PDF and writes it to the response. The company banner, the bill header and
    /// the line table go into an outer table whose first two rows repeat on each page. After
    /// doc.Add, the footer remark and a rule are drawn on the direct content. print_bill_header
    /// must run before print_bill_details, because its out row feeds the details footer and the
    /// remark here.
    /// </summary>
    public void GenerateInvoice(string tr_id, string comp_id, string user_id, int offer_flag = 0, Dictionary<string, string> ext_params = null)
    {
        // A4 with 20-point margins on every side. The PDF is written into the MemoryStream and
        // read back in DownloadPDF. The page event helper is attached before Open, so it is in
        // place for every page.
        Document doc = new Document(PageSize.A4, 20, 20, 20, 20);
        var output = new MemoryStream();
        var writer = PdfWriter.GetInstance(doc, output);
        writer.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        PageEventHelper pageEventHelper = new PageEventHelper();
        writer.PageEvent = pageEventHelper;


        var bf1 = FontFactory.GetFont("Arial", 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);

        var page = writer.PageSize;




        doc.Open();
        // Two header rows means the company banner and the bill header repeat on every page.
        // SplitLate false lets the large details cell split across pages instead of being pushed
        // whole onto the next page.
        PdfPTable mainTbl = get_main_table(2, false);
        PdfPTable headerTbl1 = print_header(comp_id);
        DataTable dt_bill_hdr;
        PdfPTable headerTbl2 = print_bill_header(tr_id, comp_id, user_id, offer_flag, ext_params, out dt_bill_hdr);
        mainTbl.AddCell(headerTbl1);

        headerTbl2.PaddingTop = 10;
        mainTbl.AddCell(headerTbl2);



        PdfPTable itemTable = print_bill_details(tr_id, offer_flag, ext_params, dt_bill_hdr);

        mainTbl.AddCell(itemTable);
        doc.Add(mainTbl);


        PdfContentByte cb = new PdfContentByte(writer);

        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 8, chunk.Font.Style, chunk.Font.Color);

        cb = new PdfContentByte(writer);
        cb = writer.DirectContent;

        switch (offer_flag)
        {
            case 4:
                break;
            case 7:
                break;

            default:
                // The configured default remark is drawn at 20 points from the bottom,
                // right-aligned 40 points from the right edge. Adjustments, inventory modes and
                // transfers skip it. Direct content here draws on the page that is open after
                // doc.Add, which is the last page.
                if (offer_flag != 3 && ((dt_bill_hdr.Rows[0]["def_remarks"]).ToString().Length > 0))
                {
                    ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, new Phrase(dt_bill_hdr.Rows[0]["def_remarks"].ToString(), my_font), doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
                }

                break;
        }

        // A thin grey rule at 30 points from the bottom sits just above the remark line at 20.
        cb.MoveTo(40, doc.PageSize.GetBottom(30));
        cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(30));
        cb.SetLineWidth(.1f);
        cb.SetColorStroke(gr_color1);
        cb.Stroke();
        doc.Close();

        DownloadPDF(output, tr_id, "Invoice");
    }

    /// <summary>
    /// Produces a voucher (bill_id "-3") or daily-entry (bill_id "-2") PDF with the same outer
    /// table layout as invoices. Any other bill_id leaves the details table null. For vouchers,
    /// signature captions and dotted lines are drawn near the bottom of the last page, separated
    /// from the content by a rule.
    /// </summary>
    public void GenerateDoc(string tr_id, string comp_id, string user_id, string bill_id)
    {
        Document doc = new Document(PageSize.A4, 20, 20, 20, 20);
        var output = new MemoryStream();
        var writer = PdfWriter.GetInstance(doc, output);
        writer.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        PageEventHelper pageEventHelper = new PageEventHelper();
        writer.PageEvent = pageEventHelper;


        var bf1 = FontFactory.GetFont("Arial", 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);

        var page = writer.PageSize;




        doc.Open();
        PdfPTable mainTbl = get_main_table(2, false);
        PdfPTable headerTbl1 = print_header(comp_id);
        DataTable dt_bill_hdr;
        PdfPTable headerTbl2 = print_doc_header(tr_id, comp_id, user_id, bill_id, out dt_bill_hdr);
        mainTbl.AddCell(headerTbl1);

        headerTbl2.PaddingTop = 10;
        mainTbl.AddCell(headerTbl2);


        PdfPTable itemTable = null;
        // The detail builder is picked by bill_id. Both take the voucher row from
        // print_doc_header.
        if (bill_id == "-3")
        {
            itemTable = print_doc_details(tr_id, comp_id, user_id, dt_bill_hdr);
        }
        else if (bill_id == "-2")
        {
            itemTable = print_daily_details(tr_id, comp_id, user_id, dt_bill_hdr);
        }

        mainTbl.AddCell(itemTable);
        doc.Add(mainTbl);


        PdfContentByte cb = new PdfContentByte(writer);

        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);

        cb = new PdfContentByte(writer);
        cb = writer.DirectContent;

        // Type 6 vouchers get one signature block at the right. Type 5 vouchers get a centred
        // signature block and a second captioned block at the right. In both, the caption is at 50
        // points from the bottom and the dotted line at 20.
        if (bill_id == "-3")
        {

            if (dt_bill_hdr.Rows[0]["tr_type"].ToString() == "6")
            {
                Phrase p_no_7 = new Phrase();
                p_no_7.Add(new Chunk("أمين الصندوق: ", my_font));

                Phrase p_no_7_1 = new Phrase();
                p_no_7_1.Add(new Chunk("..........................", my_font));

                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, p_no_7, doc.PageSize.Width - 40, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, p_no_7_1, doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
            }
            else if (dt_bill_hdr.Rows[0]["tr_type"].ToString() == "5")
            {
                Phrase p_no_7 = new Phrase();
                p_no_7.Add(new Chunk("أمين الصندوق: ", my_font));

                Phrase p_no_7_1 = new Phrase();
                p_no_7_1.Add(new Chunk("..........................", my_font));

                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, p_no_7, doc.PageSize.Width / 2, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_CENTER, p_no_7_1, doc.PageSize.Width / 2, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);

                p_no_7 = new Phrase();
                p_no_7.Add(new Chunk("المستلم : ", my_font));

                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, p_no_7, doc.PageSize.Width - 40, 50, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
                ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, p_no_7_1, doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
            }

        }

        // This rule is drawn at 70 points from the bottom, above the signature captions at 50, so
        // it separates them from the content.
        cb.MoveTo(40, doc.PageSize.GetBottom(70));
        cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(70));
        cb.SetLineWidth(.1f);
        cb.SetColorStroke(gr_color1);
        cb.Stroke();
        doc.Close();

        DownloadPDF(output, tr_id, "Doc");
    }

    /// <summary>
    /// Returns a borderless, centred cell in bold Arial at 10 points. GenerateAccount places it as
    /// its own row between the banner and the statement.
    /// </summary>
    public PdfPCell header_cell(string title_)
    {
        string my_font2 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\arialbd.ttf";
        var arialBase2 = BaseFont.CreateFont(my_font2, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
        var chunk = new Chunk();
        var my_font_title = new Font(arialBase2, 10, chunk.Font.Style, chunk.Font.Color);
        PdfPCell cell_no = new PdfPCell(new Phrase(title_, my_font_title));
        cell_no.Border = 0;
        cell_no.HorizontalAlignment = Element.ALIGN_CENTER;
        cell_no.VerticalAlignment = Element.ALIGN_MIDDLE;

        return cell_no;
    }

    /// <summary>
    /// Creates the full-width single-column table that holds every section. header_rows, when
    /// non-zero, makes that many first rows repeat on each page. splite_late is passed to
    /// SplitLate: true keeps a row whole by moving it to the next page when it does not fit, and
    /// false splits it on the current page.
    /// </summary>
    public PdfPTable get_main_table(int header_rows = 0, bool splite_late = true)
    {
        PdfPTable mainTbl = new PdfPTable(1);
        mainTbl.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        mainTbl.HorizontalAlignment = Element.ALIGN_LEFT;
        mainTbl.WidthPercentage = 100;
        mainTbl.SetWidths(new float[] {
                100f});
        mainTbl.DefaultCell.Border = 0;
        if (header_rows != 0)
        {
            mainTbl.HeaderRows = header_rows;
        }
        mainTbl.SplitLate = splite_late;

        return mainTbl;
    }
    /// <summary>
    /// Produces an account or cost-centre statement PDF. The outer table holds the banner, a title
    /// cell and an untitled print_doc_header row called with bill_id "0", followed by the
    /// per-currency statement. After adding the table, it draws an optional footer text from
    /// sys_conf id 12 and a rule, then sends the bytes.
    /// </summary>
    public void GenerateAccount(string cus_id, string comp_id, string cus_name, string f_date, string t_date, bool cc = false)
    {
        Document doc = new Document(PageSize.A4, 20, 20, 20, 20);
        var output = new MemoryStream();
        var writer = PdfWriter.GetInstance(doc, output);
        writer.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
        PageEventHelper pageEventHelper = new PageEventHelper();
        writer.PageEvent = pageEventHelper;


        var bf1 = FontFactory.GetFont("Arial", 12, Font.BOLD);
        var bf_title = FontFactory.GetFont("Arial", 14, Font.NORMAL, BaseColor.BLUE);
        var bf11 = FontFactory.GetFont("Arial", 8, Font.BOLD);
        var bf3 = FontFactory.GetFont("Arial", 8, Font.NORMAL);
        var bf4 = FontFactory.GetFont("Arial", 8, Font.NORMAL, BaseColor.BLUE);
        var head_color = WebColors.GetRGBColor("#EEEEEE");
        var gr_color1 = new BaseColor(Color.Gray);

        var page = writer.PageSize;






        // Every section is built and added to the outer table before doc.Open. That works because
        // only doc.Add needs an open document; the banner and title rows repeat on each page.
        PdfPTable mainTbl = get_main_table(2, false);
        PdfPTable headerTbl1 = print_header(comp_id);
        DataTable dt_bill_hdr;

        string title_ = "";


        // "%" marks an open date bound. The title carries a from-date, a to-date, both, or neither
        // depending on which bounds are set. The cc flag switches the leading caption to the
        // cost-centre wording.
        if (f_date == "%" && t_date == "%")
        {
            title_ = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name;
        }
        else if (f_date != "%" && t_date == "%")
        {
            title_ = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " من تاريخ " + f_date;
        }
        else if (f_date == "%" && t_date != "%")
        {
            title_ = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " إلى تاريخ " + t_date;
        }
        else if (f_date != "%" && t_date != "%")
        {
            title_ = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name + " من تاريخ " + f_date + " إلى تاريخ " + t_date;
        }
        else
        {
            title_ = (cc ? "كشف مركز تكلفة " : "كشف حساب ") + " " + cus_name;
        }


        mainTbl.AddCell(headerTbl1);

        mainTbl.AddCell(header_cell(title_));
        // The customer id is passed both as the voucher id and as the user id. bill_id "0" makes
        // print_doc_header produce empty side cells. print_title false leaves out its title, which
        // header_cell has already placed.
        PdfPTable headerTbl2 = print_doc_header(cus_id, comp_id, cus_id, "0", out dt_bill_hdr, title_, false);

        headerTbl2.PaddingTop = 10;
        mainTbl.AddCell(headerTbl2);


        PdfPTable itemTable = null;

        itemTable = print_account_details(cus_id, comp_id, f_date, t_date, dt_bill_hdr, cc);

        mainTbl.AddCell(itemTable);
        doc.Open();
        doc.Add(mainTbl);

        string my_font1 = Environment.GetEnvironmentVariable("SystemRoot") + @"\fonts\Arial.ttf";
        var arialBase1 = BaseFont.CreateFont(my_font1, BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        var chunk = new Chunk();
        var my_font = new Font(arialBase1, 10, chunk.Font.Style, chunk.Font.Color);

        PdfContentByte cb = new PdfContentByte(writer);
        cb = writer.DirectContent;


        DB.fun fd = define_db();
        String offer_days;
        // The footer text is read from sys_conf id 12 and drawn only when it is non-empty,
        // right-aligned 40 points from the right edge at 20 points from the bottom of the last
        // page.
        offer_days = fd.excute_query("select value_ from sys_conf where id=12");

        if (offer_days.Length > 0)
        {
            ColumnText.ShowTextAligned(writer.DirectContent, Element.ALIGN_RIGHT, new Phrase(offer_days, my_font), doc.PageSize.Width - 40, 20, 0, PdfWriter.RUN_DIRECTION_RTL, 0);
        }

        cb.MoveTo(40, doc.PageSize.GetBottom(30));
        cb.LineTo(doc.PageSize.Width - 40, doc.PageSize.GetBottom(30));
        cb.SetLineWidth(.1f);
        cb.SetColorStroke(gr_color1);
        cb.Stroke();
        doc.Close();

        DownloadPDF(output, cus_id, "Account");
    }

    /// <summary>
    /// Replaces whatever is buffered in the current response with the PDF bytes, then ends the
    /// response. Because Response.End stops the request, callers should not expect code after a
    /// Generate call to run normally.
    /// </summary>
    protected void DownloadPDF(MemoryStream PDFData, string tr_id, string file_name)
    {
        HttpContext.Current.Response.Clear();
        HttpContext.Current.Response.ClearContent();
        HttpContext.Current.Response.ClearHeaders();
        HttpContext.Current.Response.ContentType = "application/pdf";
        HttpContext.Current.Response.Charset = string.Empty;
        HttpContext.Current.Response.Cache.SetCacheability(HttpCacheability.Private);
        ContentDisposition cd = new ContentDisposition();
        cd.FileName = "Invoice.pdf";
        cd.DispositionType = DispositionTypeNames.Attachment;
        // The header asks the browser to show the PDF inline, with a name built from the document
        // kind and the id, for example "Invoice-125.pdf" for an invoice with tr_id 125.
        HttpContext.Current.Response.AddHeader("Content-Disposition", string.Format("inline;filename={0}-{1}.pdf", file_name, tr_id));
        byte[] pdf_data = PDFData.ToArray();
        HttpContext.Current.Response.OutputStream.Write(pdf_data, 0, pdf_data.Length);
        HttpContext.Current.Response.OutputStream.Flush();
        HttpContext.Current.Response.OutputStream.Close();
        // The output stream is flushed and closed before End, so the full byte array is sent
        // before the request stops.
        HttpContext.Current.Response.End();
    }


}
