/*
 * Backs an item-management control: a DevExpress grid of items, a second grid of extra units for
 * the selected item, popups that add item types and units, toolbar exports, and barcode label
 * printing. Each write builds its own SQL text and runs it through DB.fun, usually setting
 * e.Cancel so the grid does not repeat the write through its data source. The company id comes
 * from ASPxComboBox1, and the item id for the unit grid comes from the hidden field value "cbVal"
 * or a callback parameter. Labels come from the focused item row, either as an A4 PDF returned in
 * the response or as a PNG file that can be sent to a printer port.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Web.Data;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Drawing.Imaging;
using System.Linq;
using System.Drawing;
using System.Net.Mail;
using System.Collections.Generic;
using System.Drawing.Printing;

public partial class userControls_items : dortenor.ControlBase
{
    /// <summary>
    /// These defaults hold only until get_user_info replaces them with the session values, which
    /// happens on every load and callback.
    /// </summary>
    private string comp_id = "0"; private string user_id = "1"; private string br_id = "0";
    /// <summary>
    /// Session info and the permission check run on every request, callbacks included; the toolbar
    /// and the bindings are set up only on the first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(9);
        if (!IsPostBack)
        {
            get_user_info();
            // "cbVal" holds the item id that the unit grid uses for inserts and for the "-1"
            // callback; "0" means no item has been picked yet.
            hf.Set("cbVal", "0");
            VerifyPermission(9);
            // Toolbar buttons follow the pageAdd, pageEdit and pageDelete flags, which are read
            // after VerifyPermission has run.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New2").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;

            // The combo is bound and its first entry selected before the grid binds. Insert and
            // delete handlers read its Value as the company id.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
            ASPxGridView1.DataBind();
            this.Page.Title = "الأصناف";
        }


    }
    /// <summary>
    /// Calls reset_sessions_info first, then reads three session keys. If any key is missing,
    /// ToString is called on null and throws.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    /// <summary>
    /// Doubles each single quote so the text can sit inside a '...' SQL literal; for example, it's
    /// becomes it''s. Null is returned as null, and other types go through ToString.
    /// </summary>
    private static object sql_text(object value)
    {
        if (value == null) return null;
        return value.ToString().Replace("'", "''");
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        // Puts the cursor on the name editor whenever the edit form opens.
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();
    }
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        // New items start with unit 0, today's date with no time part, and the active flag set to
        // 1.
        e.NewValues["unit_id"] = 0;
        e.NewValues["o_date"] = DateTime.Now.Date;
        e.NewValues["is_active"] = 1;
    }
    /// <summary>
    /// Kept in ViewState so the value survives postbacks. It reads 650 until something is assigned;
    /// StartTop below works the same way with 270.
    /// </summary>
    private int StartLeft
    {
        get
        {
            return (ViewState["StartLeft"] == null) ? 650 : (int)ViewState["StartLeft"];
        }
        set { ViewState["StartLeft"] = value; }
    }
    private int StartTop
    {
        get
        {
            return (ViewState["StartTop"] == null) ? 270 : (int)ViewState["StartTop"];
        }
        set { ViewState["StartTop"] = value; }
    }
    /// <summary>
    /// Passes the validation error count to the client as cpError; for example, two errors give
    /// "2". When there are no errors it is set to null, so a stale value from an earlier round trip
    /// does not remain.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        if (e.Errors.Count > 0)
        {
            ASPxGridView1.JSProperties["cpError"] = e.Errors.Count.ToString();
            return;
        }
        ASPxGridView1.JSProperties["cpError"] = null;
        
    }
    /// <summary>
    /// Keeps only the first message for each column; later calls for the same column do nothing.
    /// </summary>
    private void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }
    /// <summary>
    /// Both click handlers only open popup_add on the next render.
    /// </summary>
    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
        popup_add.ShowOnPageLoad = true;
    }
    protected void ASPxButton1_Click1(object sender, EventArgs e)
    {
        popup_add.ShowOnPageLoad = true;
    }
    /// <summary>
    /// Parameter "1" inserts an item type for the selected company, and "2" inserts a unit whose
    /// name and code are both the entered text. Any other value does nothing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (!string.IsNullOrEmpty(e.Parameter))
        {
            if (e.Parameter.Equals("1"))
            {
                DB.fun dbs = define_db();
                // ASPxComboBox1.Value.ToString() throws when nothing is selected in the combo.
                string sql = string.Format("insert into item_type (name,comp_id) values('{0}','{1}')", sql_text(item_type_add.Text), sql_text(ASPxComboBox1.Value.ToString()));
                int r = dbs.excute_query_update_del(sql);
                // When no row is inserted the handler returns early, so popup_add stays open.
                if (r <= 0)
                {
                   
                    return;
                }
                popup_add.ShowOnPageLoad = false;
            }
            else if (e.Parameter.Equals("2"))
            {
                DB.fun dbs = define_db();
                string sql = string.Format("insert into units (name,code) values('{0}','{0}')", sql_text(unit_add.Text));
                int r = dbs.excute_query_update_del(sql);
                // ASPxPopupControl2 closes only when the insert reports at least one affected row.
                if (r > 0)
                {

                    ASPxPopupControl2.ShowOnPageLoad = false;
                }

            }

        }
    }
    //-------------------------------
    
    protected void Grid_ToolbarItemClick(object source, ASPxGridToolbarItemClickEventArgs e)
    {
        // Dispatches on the toolbar item's Name, so these strings must match the names in the
        // markup.
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, "بيانات الأصناف");
                break;
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("بيانات الأصناف");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("بيانات الأصناف");
                break;
            case "Import":
                // Response.Redirect ends the current response, so nothing after it runs.
                Response.Redirect("excel_import.aspx");
                break;
            case "barcode_a4":
                // Label counts come from appSettings. float.Parse throws if a key is missing or
                // not a number.
                float cnt_per_row= float.Parse(ConfigurationManager.AppSettings["a4_each_row"]);
                float cnt_all= float.Parse(ConfigurationManager.AppSettings["a4_cells_cnt"]);
                print_barcode_a4(cnt_per_row, cnt_all);
                break;
            case "barcode_thr":
                float cnt_per_row2 = float.Parse(ConfigurationManager.AppSettings["thr_each_row"]);
                float cnt_all2 = float.Parse(ConfigurationManager.AppSettings["thr_cells_cnt"]);
                print_barcode_bitmap(cnt_per_row2, cnt_all2);
                break;
            default:break;
        }
    }
    /// <summary>
    /// Builds a one-page A4 PDF holding cnt_all copies of the focused item's label, cnt_per_row per
    /// row. Each label is a Code 128 image above the barcode text, the name and the price. The PDF
    /// is written straight to the response.
    /// </summary>
    void print_barcode_a4(float cnt_per_row, float cnt_all)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            // With no focused row, GetRowValues yields null and Convert.ToString turns it into "",
            // so the method returns without output.
            string id = Convert.ToString(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id"));
            if (id == null || id.Length == 0) return;
            DB.fun db = define_db();
            // barcode2 is the current server time as 14 digits, yyyymmddhh24miss, used as a
            // fallback code.
            System.Data.DataTable dt = db.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,(select code_name from currency b where b.id=a.curr_id ) curr_code,to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + id);
            if (dt == null || dt.Rows.Count == 0) return;
            // An item without a barcode gets barcode2, which is also saved to items so later
            // prints reuse the same code.
            if (dt.Rows[0]["barcode"].ToString().Length == 0)
            {
                dt.Rows[0]["barcode"] = dt.Rows[0]["barcode2"];
                db.excute_query_update_del(string.Format("update items set barcode='{0}' where id={1}", dt.Rows[0]["barcode2"], dt.Rows[0]["id"]));
            }

            //------------------
            double price = db.get_item_price(id, "0", 1, false, "0",1, dt.Rows[0]["unit_name"].ToString());
            // Margins are read from config and passed to the Document constructor in left, right,
            // top, bottom order.
            float mt = float.Parse(ConfigurationManager.AppSettings["a4_margin_top"]);
            float mb= float.Parse(ConfigurationManager.AppSettings["a4_margin_bottom"]);
            float ml= float.Parse(ConfigurationManager.AppSettings["a4_margin_left"]);
            float mr= float.Parse(ConfigurationManager.AppSettings["a4_margin_right"]);
            Document document = new Document(PageSize.A4, ml, mr, mt, mb);
            PdfWriter writer = PdfWriter.GetInstance(document, ms);
            document.Open();
            PdfContentByte cb = writer.DirectContent;

            BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            cb.SetFontAndSize(bf, 1.3f);

            // Font is null, so the bars carry no printed digits; the readable text goes into the
            // cell paragraph instead.
            Barcode128 code128 = new Barcode128
            {
                TextAlignment = Element.ALIGN_CENTER,
                Code = dt.Rows[0]["barcode"].ToString(),
                StartStopText = false,
                CodeType = Barcode.CODE128,
                Extended = true,
                Font=null
                
            };

            float cell_padding = float.Parse(ConfigurationManager.AppSettings["a4_cell_padding"]);

            iTextSharp.text.Image img = code128.CreateImageWithBarcode(cb, BaseColor.BLACK, BaseColor.BLACK);
            // Width is page width divided by columns, minus padding. Height is page height over
            // twice the row count, minus double padding. Example: 4 per row and 40 cells give 10
            // rows, so 595/4 − p by 842/20 − 2p points. The bars fill at most half a row, leaving
            // the rest for the text.
            img.ScaleToFit((PageSize.A4.Width / cnt_per_row) - cell_padding, (PageSize.A4.Height / (2 * (cnt_all / cnt_per_row))) - cell_padding*2);


            // The label text has three lines: barcode, item name, then price followed by the
            // currency code.
            string barcode= dt.Rows[0]["barcode"].ToString()+ "\n" + dt.Rows[0]["name"].ToString() +"\n"+price+" "+ dt.Rows[0]["curr_code"].ToString() ;
            string fname = dt.Rows[0]["name"].ToString();
            string fontpath =Server.MapPath("~/Content/times.ttf");
            // The font file is embedded with Identity-H encoding so that names outside the
            // built-in Helvetica set can render.
            BaseFont basefont = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            iTextSharp.text.Font font = new iTextSharp.text.Font(basefont, float.Parse( ConfigurationManager.AppSettings["a4_font_size"]) , iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.BLACK);

           // The column count is cnt_per_row cast to int, so a fractional setting is truncated.
           PdfPTable tbl = new PdfPTable((int)cnt_per_row);
            tbl.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            tbl.WidthPercentage = 100;

            
            
            // One cell is built and then added cnt_all times, so every label on the page is
            // identical.
            PdfPCell cell = new PdfPCell();
            cell.Padding = cell_padding;
            
                img.Alignment = Element.ALIGN_CENTER;
                cell.AddElement(img);


            Phrase phr_name = new Phrase(barcode, font);
            Paragraph para_name = new Paragraph(phr_name);
            para_name.Alignment = Element.ALIGN_CENTER;
            cell.AddElement(para_name);

            for (int i = 0; i < cnt_all; i++)
                    tbl.AddCell(cell);
            // Pads an unfinished last row; for example, 10 cells in 4 columns leave 2 empty cells.
            tbl.CompleteRow();
            document.Add(tbl);
            // The document must be closed before the buffer is read, so that all content has been
            // written to ms.
            document.Close();
            writer.Close();
            
            Response.ContentType = "application/pdf";
            Response.AddHeader("content-disposition", "filename=" + fname+".pdf");

            // GetBuffer can be longer than the data, so only ms.Length bytes are sent.
            Response.OutputStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
            // Ends the response so that no page markup follows the PDF bytes.
            Response.End();
        }
    }

    /// <summary>
    /// Draws a single label bitmap with the bars in the top 40% and the text in the bottom 60%. It
    /// saves the bitmap as a PNG in ~/UploadFiles and records its path in Session["barcode"]. When
    /// a port is configured, it hands the label to Printer.ReceiptPrint.
    /// </summary>
    void print_barcode_bitmap(float cnt_per_row, float cnt_all)
    {
        DB.fun db = define_db();
        // Cleared first so that an early return leaves Session["barcode"] null instead of a
        // previous item's path.
        Session["barcode"] = null;
        using (MemoryStream ms = new MemoryStream())
        {
            string id = Convert.ToString(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id"));
            if (id == null || id.Length == 0) return;
            System.Data.DataTable dt = db.Get_Data("select a.*,(select name from units b where b.id=a.unit_id ) unit_name,(select code_name from currency b where b.id=a.curr_id ) curr_code,to_char(now(),'yyyymmddhh24miss') barcode2  from items a where a.id=" + id);
            if (dt == null || dt.Rows.Count == 0) return;
            if (dt.Rows[0]["barcode"].ToString().Length == 0)
            {
                dt.Rows[0]["barcode"] = dt.Rows[0]["barcode2"];
                db.excute_query_update_del(string.Format("update items set barcode='{0}' where id={1}", dt.Rows[0]["barcode2"], dt.Rows[0]["id"]));
            }

            //------------------
            double price = db.get_item_price(id, "0", 1, false, "0", 1, dt.Rows[0]["unit_name"].ToString());

            string barcode = dt.Rows[0]["barcode"].ToString() + "\n" + dt.Rows[0]["name"].ToString() + "\n" + price + " " + dt.Rows[0]["curr_code"].ToString();
           

            string fname = dt.Rows[0]["name"].ToString();
           
           
            iTextSharp.text.pdf.Barcode128 code128 = new iTextSharp.text.pdf.Barcode128
            {
                CodeType = Barcode.CODE128,
                ChecksumText = true,
                GenerateChecksum = true,
                StartStopText = false,
                Code = dt.Rows[0]["barcode"].ToString()
            };


            float cell_w= float.Parse(ConfigurationManager.AppSettings["thr_cell_w"]);
            float cell_h = float.Parse(ConfigurationManager.AppSettings["thr_cell_h"]);
            // Example: thr_cell_w = 50 gives 50 / 2.539993 × 10 ≈ 196.85, and the bitmap width
            // becomes 196 after the int cast.
            cell_w = (cell_w/2.539993f)*10;
            cell_h = (cell_h / 2.539993f) * 10;
            // Logs the computed sizes through insert_log.
            db.insert_log("w:h=" + cell_w + ":" + cell_h);
            using Bitmap bitmap = new Bitmap((int)cell_w, (int)cell_h);
            using Graphics graph = Graphics.FromImage(bitmap);
            // Without this clear, the new bitmap's background would not be white.
            graph.Clear(System.Drawing.Color.White);


            using SkiaSharp.SKBitmap barcode_image = code128.CreateDrawingImage(System.Drawing.Color.Black, System.Drawing.Color.White);
            using Bitmap barcode_bitmap = iTextSharp5Compat.ToDrawingBitmap(barcode_image);
            // The bars are stretched to the full width and 40% of the height. With cell_h = 100,
            // they take y 0 to 40, and text_rect starts at y 40 with a height of 60.
            graph.DrawImage(barcode_bitmap, 0, 0, cell_w, (int)(cell_h*0.4f));
            System.Drawing.Rectangle text_rect
                = new System.Drawing.Rectangle(0, (int)(cell_h*0.4f), (int)cell_w, (int)(cell_h *0.6f));
            using var stringFormat = new System.Drawing.StringFormat();
            stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat.Alignment = System.Drawing.StringAlignment.Center;
            using var font = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Regular);
            // The three text lines are centred both horizontally and vertically inside text_rect.
            graph.DrawString(barcode, font, System.Drawing.SystemBrushes.WindowText, text_rect, stringFormat);


            // The file is named by item id, so printing the same item again overwrites it.
            bitmap.Save(MapPath("~/UploadFiles/" + dt.Rows[0]["id"] + "_item.png"));
            Session["barcode"] = MapPath("~/UploadFiles/" + dt.Rows[0]["id"] + "_item.png");

            // Printing happens only when system setting "9" is non-empty; its value is passed as
            // the port.
            string port = get_sys_conf("9");
            if (port.Length > 0)
            {
                // When setting "18" is "0", the string "0" is passed instead of the file path.
                if (get_sys_conf("18") == "0" || Session["barcode"] == null ) Session["barcode"] = "0";
                new Printer.ReceiptPrint().Print_barcode(port, Session["barcode"].ToString(), MapPath("~/UploadFiles/"));
            }
        }
    }
        /// <summary>
        /// A parameter of "-1" cancels any open edit in the unit grid and points its data source
        /// back at the id in "cbVal", without calling DataBind. Any other non-empty parameter is
        /// taken as the item id, and the grid rebinds.
        /// </summary>
        protected void callbackPanel_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        if (!string.IsNullOrEmpty(e.Parameter))
        {
            DB.fun dbs = define_db();
            if (e.Parameter.Equals("-1"))
            {
                ASPxGridView4.CancelEdit();
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = hf.Get("cbVal").ToString();
            }
            else
            {
                SqlDataSource_unit_item.SelectParameters["item_id"].DefaultValue = e.Parameter;
                ASPxGridView4.DataBind();
            }
        }
    }
    protected void ASPxGridView4_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        // Prefills the new unit row with the focused item's name. unit_id is fetched as well, but
        // only the name is used.
        object[] item_unit = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, new string[] { "name","unit_id" }) as object[];
        if (item_unit != null && item_unit.Length>0)
            e.NewValues["item_name"] = item_unit[0];
    }
    protected void ASPxGridView4_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "unit_name")
            e.Editor.Focus();
    }
    /// <summary>
    /// Inserts a unit_item row for the item in "cbVal" and stores the absolute value of u_val.
    /// cpUpdate tells the client to refresh.
    /// </summary>
    protected void ASPxGridView4_RowInserting(object sender, ASPxDataInsertingEventArgs e)
    {
        object[] ia = new object[5];
        ia[0] = hf.Get("cbVal");
        ia[1] = e.NewValues["unit_id"];
        ia[2] = e.NewValues["u_val"];
        ia[3] = e.NewValues["barcode"];
        DB.fun dbs = define_db();

        string st = "insert into unit_item(item_id,unit_id,u_val,barcode) values({0},{1},abs({2}),'{3}')";
        int r = dbs.excute_query_update_del(st, ia);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        // After a successful insert, the grid's own insert is cancelled. If no rows were affected,
        // e.Cancel stays false and the grid's data source insert goes ahead.
        if (r > 0)
        {
            e.Cancel = true;
        }
        else
        {
            e.Cancel = false;
        }
        
    }
    /// <summary>
    /// The format indexes are out of order: {3} is the row id in the WHERE clause and {4} is the
    /// escaped barcode. Success and failure handle e.Cancel the same way as in RowInserting.
    /// </summary>
    protected void ASPxGridView4_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        object[] ia = new object[5];
        ia[0] = e.Keys["item_id"];
        ia[1] = e.NewValues["unit_id"];
        ia[2] = e.NewValues["u_val"];
        ia[3] = e.Keys["id"];
        ia[4] = sql_text(e.NewValues["barcode"]);
        DB.fun dbs = define_db();
        string sql = string.Format("update unit_item set item_id={0},unit_id={1},u_val=abs({2}),barcode='{4}' where id={3} ", ia);
        int r = dbs.excute_query_update_del(sql);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        if (r > 0)
        {
            e.Cancel = true;
        }
        else
        {
            e.Cancel = false;
        }
    }
    /// <summary>
    /// e.Cancel is always set, so this SQL is the only delete that runs; the affected-row count is
    /// not checked.
    /// </summary>
    protected void ASPxGridView4_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        object[] ia = new object[4];
        ia[0] = e.Keys["id"];
        DB.fun dbs = define_db();
        string st = string.Format("delete from unit_item  where id={0} ", ia);
        int r = dbs.excute_query_update_del(st);
        ASPxGridView4.JSProperties["cpUpdate"] = true;
        e.Cancel = true;
    }


    //--------------------


    protected void ASPxGridView1_RowInserting(object sender, ASPxDataInsertingEventArgs e)
    {
        // Missing opening quantity and cost become 0 before the SQL is formatted.
        if (e.NewValues["o_qty"] == null) e.NewValues["o_qty"] = 0;
        if (e.NewValues["o_cost"] == null) e.NewValues["o_cost"] = 0;
        object[] ia = new object[15];
        ia[0] = e.NewValues["name"];
        ia[1] = e.NewValues["item_type_id"];
        ia[2] = e.NewValues["is_active"];
        ia[3] = e.NewValues["o_qty"];
        ia[4] = e.NewValues["o_cost"];
        ia[5] = e.NewValues["o_date"];
        // Dates are rewritten as yyyy-MM-dd. When e_date is absent, both its column and its value
        // are left out of the INSERT.
        if (ia[5] != null) ia[5] = Convert.ToDateTime(ia[5], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        ia[6] = e.NewValues["e_date"];
        if (ia[6] != null) ia[6] = Convert.ToDateTime(ia[6], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        ia[7] = e.NewValues["remarks"];
        ia[8] = e.NewValues["unit_id"];
        ia[9] = e.NewValues["barcode"];
        ia[10] = ASPxComboBox1.Value;
        ia[11] = e.NewValues["unit_item_id"];
        ia[12] = e.NewValues["unit_item_val"];

        // An empty barcode is stored as NULL. o_br_id is set to the company's lowest branch id
        // that is 0 or more.
        string sql = "INSERT INTO items(name, item_type_id, is_active, o_qty, o_cost, o_date"
            + (ia[6] != null ? ",e_date" : "") + ",  remarks, unit_id, barcode,comp_id,o_br_id) \r\n" +
            "        VALUES ('{0}','{1}','{2}','{3}','{4}','{5}'" +
            (ia[6] != null ? ",'{6}'" : "") + ",'{7}','{8}',(case when '{9}'='' then null else '{9}' end),'{10}',(select id from branches where comp_id='{10}' and id>=0 order by id limit 1))";
        DB.fun dbs = define_db();


        int r = dbs.excute_query_update_del(sql, ia);
        if (r > 0)
        {
            // A second unit row is added only when a unit and a non-zero factor were entered and
            // that unit differs from the main unit. The new item is found by name and company id.
            if (e.NewValues["unit_item_id"] != null && e.NewValues["unit_item_val"] != null && e.NewValues["unit_item_val"].ToString() != "0" &&
                !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                sql = "insert into unit_item(item_id,unit_id,u_val)\r\n" +
"values((select id from items where name='{0}' and comp_id='{10}'),'{11}',abs({12}::numeric))";
                dbs.excute_query_update_del(sql, ia);
            }
            // On success, the grid's own insert is cancelled and the edit form closes. If no rows
            // were affected, the form stays open.
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
        
    }
    /// <summary>
    /// Unlike the insert, this escapes name, remarks and barcode with sql_text. A missing e_date is
    /// written as NULL.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        if (e.NewValues["o_qty"] == null) e.NewValues["o_qty"] = 0;
        if (e.NewValues["o_cost"] == null) e.NewValues["o_cost"] = 0;
        object[] ia = new object[15];
        ia[0] = sql_text(e.NewValues["name"]);
        ia[1] = e.NewValues["item_type_id"];
        ia[2] = e.NewValues["is_active"];
        ia[3] = e.NewValues["o_qty"];
        ia[4] = e.NewValues["o_cost"];
        ia[5] = e.NewValues["o_date"];
        if (ia[5] != null) ia[5] = Convert.ToDateTime(ia[5], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        ia[6] = e.NewValues["e_date"];
        if (ia[6] != null) ia[6] = Convert.ToDateTime(ia[6], System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        ia[7] = sql_text(e.NewValues["remarks"]);
        ia[8] = e.NewValues["unit_id"];
        ia[9] = sql_text(e.NewValues["barcode"]);
        ia[10] =  ASPxComboBox1.Value;
        ia[11] = e.NewValues["unit_item_id"];
        ia[12] = e.NewValues["unit_item_val"];
        ia[13] = e.Keys["id"];
        ia[14] = e.Keys["unit_item_id_no"];
        string sql = string.Format("update items set name ='{0}', item_type_id ='{1}', is_active ='{2}'\r\n" +
               ", o_qty ='{3}', o_cost ='{4}', o_date ='{5}' "
                + (ia[6] != null ? ",e_date ='{6}'" : ",e_date =null") +
                " , remarks ='{7}', unit_id ='{8}', barcode =(case when '{9}'='' then null else '{9}' end) where id ='{13}' ", ia);
        DB.fun dbs = define_db();

        int r = dbs.excute_query_update_del(sql);
        if (r > 0)
        {
            // Copies the item barcode onto the unit_item row that matches the item's main unit.
            sql = string.Format("update unit_item set barcode='{9}' where item_id='{13}' and unit_id='{8}'", ia);
            dbs.excute_query_update_del(sql);
           // The secondary unit row is updated only when its existing key unit_item_id_no is
           // present; no new row is created here.
           if(e.NewValues["unit_item_id"]!=null && e.NewValues["unit_item_val"]!=null && e.NewValues["unit_item_val"].ToString()!="0"
                && e.Keys["unit_item_id_no"] != null && !object.Equals(e.NewValues["unit_item_id"], e.NewValues["unit_id"]))
            {
                sql = string.Format("update unit_item set unit_id='{11}',u_val=abs({12}::numeric) \r\n" +
"where id='{14}'", ia);
                dbs.excute_query_update_del(sql);
            }
            e.Cancel = true;
            ASPxGridView1.CancelEdit();
        }
        
    }
    /// <summary>
    /// Quantity, cost and unit factor columns are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "o_qty" || e.Column.FieldName == "o_cost"||e.Column.FieldName=="unit_item_val" )
        {
            e.DisplayText = format_number(e.Value);
        }

    }

    /// <summary>
    /// Runs four statements in one transaction: price rows, clearing the main unit, unit rows, then
    /// the item itself. Each statement is skipped when bill_transactions references the item.
    /// </summary>
    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        object[] ia = new object[4];
        ia[0] = e.Keys["id"];
        ia[1] =ASPxComboBox1.Value;
        DB.fun dbs = define_db();
        //عدم الحذف للصنف المستخدم سابقاً للتاكد من سلامة قيم المخزون والتكلفة
        string st = "delete from item_price where item_id={0}  and not exists(select * from bill_transactions where bill_transactions.item_id=item_price.item_id) ";
        string st1 = "update items set unit_id=null where id={0} and not exists(select * from bill_transactions where bill_transactions.item_id=items.id) ";
        string st2="delete from unit_item  where item_id={0} and not exists(select * from bill_transactions where bill_transactions.item_id=unit_item.item_id) ";
        // Only this last statement also checks that comp_id matches the selected company.
        string st22= "delete from items  where id={0} and comp_id={1}  and not exists(select * from bill_transactions where bill_transactions.item_id=items.id) ";
        dbs.ExecuteTransaction(new string[] { st, st1, st2, st22}, ia);
        // If the item still exists afterwards, cpError tells the client it was kept. e.Cancel is
        // always set, so the grid never runs its own delete.
        int r_ce_db= int.Parse(dbs.excute_query("select count(*) from items where id={0} and comp_id={1}", ia));
        if (r_ce_db > 0)
            ASPxGridView1.JSProperties["cpError"] = true;
        e.Cancel = true;
    }
}
