/*
 * Lists bills in a DevExpress grid whose mode comes from the query-string value t, and hides
 * toolbar commands according to page permissions and configuration. Toolbar clicks either export
 * the grid or store the focused row id and transaction type in Session and then redirect or print.
 * For printing, configuration entry 10 selects one of three routes: a client redirect to
 * print_bill.aspx, a direct receipt print, or fill_bill_json, which saves a serialized receipt to
 * thr_bills for the current user and session. When entry 18 is "1", a QR image is written under
 * UploadFiles and its path travels through Session["qr_code"] to the printing routes.
 */
using System;
using System.Data;

using System.Linq;

using DevExpress.Web;



using System.Web;
using System.Web.UI.WebControls;


using dortenor;

using Printer;
using System.Drawing;
using System.IO;

public partial class userControls_bills_list : ControlBase
{
   

    protected void Page_Load(object sender, EventArgs e)
    {
        // These run on every request, including postbacks and grid callbacks, so permissions are
        // checked again before any toolbar or delete handler runs.
        reset_sessions_info();
        check_permissions();


        if (!IsPostBack)
        {
            reset_sessions_info();
            check_permissions();

            // pageAdd, pageEdit and pageDelete are permission flags from the base class; they only
            // decide whether each toolbar button is shown on the client.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = pageDelete;

            // When configuration entry 18 is "1", Edit and Delete are hidden whatever the
            // permissions are, and the xml_ column is shown further down.
            if (get_sys_conf("18") == "1")
            {
                ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = false;
                ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
            }

            // The caption reads "add sales invoice" only for t="1"; any other value, including a
            // missing t, gives the purchase-invoice caption.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").Text = Request.QueryString["t"] == "1" ? "إضافة فاتورة بيع" : "إضافة فاتورة شراء"; 




            ASPxGridView1.DataBind();


            


            // The title is set only for t of "1" or "2"; any other value leaves the page title
            // unchanged.
            if (Request.QueryString["t"] != null && Request.QueryString["t"] == "1")
                this.Page.Title = "المبيعات";
            else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "2")
                this.Page.Title = "المشتريات";
            if (get_sys_conf("18") == "1")
                ASPxGridView1.Columns["xml_"].Visible = true;
        }

    }

    /// <summary>
    /// Runs for each row's hyperlink template and points it at download_.aspx with the row's xml_
    /// name, xml_file and id.
    /// </summary>
    protected void hyperLink_Init(object sender, EventArgs e)
    {
        ASPxHyperLink hyperLink = (ASPxHyperLink)sender;
        GridViewDataItemTemplateContainer container = (GridViewDataItemTemplateContainer)hyperLink.NamingContainer;
        int visibleIndex = container.VisibleIndex;

        // Only a null xml_file makes the method return early, leaving the link without a URL or
        // text; the ToString calls on xml_ and id expect those values to be present.
        if (container.Grid.GetRowValues(visibleIndex, "xml_file") == null) return;
        string xml_name = container.Grid.GetRowValues(visibleIndex, "xml_").ToString();
        string xml_file = container.Grid.GetRowValues(visibleIndex, "xml_file").ToString();

        string id = container.Grid.GetRowValues(visibleIndex, "id").ToString();
        hyperLink.NavigateUrl = string.Format("~/pages/download_.aspx?name={0}&fid={1}&&id={2}", xml_name, xml_file, id);
        hyperLink.Text = string.Format(xml_name); 
    }


    /// <summary>
    /// Index 0 groups by bill_type_name; any other index only clears the sort.
    /// </summary>
    void ApplyGroup(int layoutIndex)
    {
        // BeginUpdate and EndUpdate batch the changes into one refresh, and the finally block
        // keeps the grid from staying in update mode if grouping throws.
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {
                case 0:
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["bill_type_name"]);
                    break;
            }
        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        // ExpandAll runs after EndUpdate, so the new groups appear already expanded.
        this.ASPxGridView1.ExpandAll();
    }

    /// <summary>
    /// Checks bill_s when t is "1" or missing, and bill_p for any other value, including "2".
    /// </summary>
    private void check_permissions()
    {
        if (Request.QueryString["t"] != null)
        {
            if (Request.QueryString["t"].ToString() == "1")
                VerifyPermission(class_permision.bill_s);
            else
                VerifyPermission(class_permision.bill_p);
        }
        else
        {
            VerifyPermission(class_permision.bill_s);
        }
           
    }
    
    protected void Grid_ToolbarItemClick(object source, DevExpress.Web.ASPxGridToolbarItemClickEventArgs e)
    {
        // title stays empty for any t other than "1" or "2", and it is used as the export file
        // name.
        string title="";

        
        if (Request.QueryString["t"] != null && Request.QueryString["t"] == "1")
            title = "المبيعات";
        else if (Request.QueryString["t"] != null && Request.QueryString["t"] == "2")
            title = "المشتريات";


        switch (e.Item.Name)
        {
            case "ExportToPDF":
                new DB.fun().export_pdf(this, Exporter, title);
                break;
            case "ExportToXLS":
                this.Exporter.WriteXlsToResponse(title);
                break;
            case "ExportToXLSX":
                this.Exporter.WriteXlsxToResponse(title);
                break;
            case "New":
                // Clears any earlier bill id from Session before opening add_bill.aspx; this case
                // and the ones below read t with ToString, so they need t in the query string.
                Session["bill_tr_id"] = "";
                Response.Redirect("add_bill.aspx?t=" + Request.QueryString["t"].ToString());
                break;
            case "Edit":
                
                // Edit and Print both take the id of the focused grid row.
                Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = Request.QueryString["t"].ToString();
                Response.Redirect("add_bill.aspx?t=" + Request.QueryString["t"].ToString());
                break;
            case "Print":
                
                Session["p_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["tr_type"] = Request.QueryString["t"].ToString();

                if (get_sys_conf("18") == "1")
                {


                    // generate_qr returns bytes built from the company, bill and type. Their
                    // Base64 form is the text that gets encoded into the QR code, using
                    // error-correction level Q.
                    byte[] imgBytes = define_db().generate_qr(Session["comp_id"].ToString(), Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
                    Session["qr_code"] = Convert.ToBase64String(imgBytes);
                     

                    QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
                    QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCoder.QRCodeGenerator.ECCLevel.Q);
                    
                    QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                    // GetGraphic(20) draws each QR module as 20 pixels. The full-size image is
                    // saved to UploadFiles as {bill id}_{type}_bill.png.
                    Bitmap qrCodeImage = qrCode.GetGraphic(20);

                    qrCodeImage.Save(MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString()
                     + "_" + Session["tr_type"] + "_bill.png"));

                    // The half-size copy below overwrites the same file. For example, a 660×660
                    // image is saved again as 330×330, and Session["qr_code"] keeps the full
                    // server path to it.
                    Session["qr_code"] = MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString()
                     + "_" + Session["tr_type"] + "_bill.png");
                    // Create a new bitmap with half the size
                    Bitmap halfSizeImage = new Bitmap(qrCodeImage, new Size(qrCodeImage.Width / 2, qrCodeImage.Height / 2));
                    


                    // Save the half-sized image
                    halfSizeImage.Save(Session["qr_code"].ToString());
                    // The bitmaps and QR objects are disposed to release their GDI+ and memory
                    // resources.
                    halfSizeImage.Dispose(); qrCodeImage.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();

                }


                else
                    Session["qr_code"] = null;

                // Entry 10 is tested with three separate ifs. A value other than "0", "1" or "2"
                // does nothing beyond the QR work above.
                if (get_sys_conf("10") == "0")
                {
                    // The client script reads these JSProperties after the callback and carries
                    // out the redirect.
                    ASPxGridView1.JSProperties["cp_redirect"] = true;
                    ASPxGridView1.JSProperties["cp_redirect_url"] = @"print_bill.aspx";
                }
                if (get_sys_conf("10") == "2")
                {

                    fill_bill_json();

                }
                if (get_sys_conf("10") == "1")
                {
                    string printer = get_sys_conf("9");
                   
                    // An empty printer name in entry 9 skips printing without any message.
                    if (printer.Length>0)
                    {
                        // "0" stands in for "no QR image", the same marker fill_bill_json uses, so
                        // ReceiptPrint always receives a non-null string.
                        if (get_sys_conf("18") == "0" || Session["qr_code"]==null )
                            Session["qr_code"] = "0";

                        new Printer.ReceiptPrint().Print(printer, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString()
                            , Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));
                        

                    }
                }

                break;
        }
    }
    private void fill_bill_json()
    {


        if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
            Session["qr_code"] = "0";

        DB.fun my_DB = define_db();

        json_bill bj = new json_bill();


        try
        {


            // dt holds the bill summary (time, return flag, totals), and dt_info holds the line
            // rows, whose first row also supplies the number, date and customer. Nothing is stored
            // when dt is empty, and once dt has rows, dt_info is expected to have at least one
            // row.
            DataTable dt = my_DB.get_bill_info2(Session["p_tr_id"].ToString());
            DataTable dt_info = my_DB.get_bill_info(Session["p_tr_id"].ToString());


            if (dt.Rows.Count > 0)
            {
                bj.bill_no = dt_info.Rows[0]["f2"].ToString();
                bj.bill_date = dt_info.Rows[0]["f3"].ToString();
                bj.cus_name = dt_info.Rows[0]["f4"].ToString();
                bj.bill_time = dt.Rows[0]["time_"].ToString();
                // When f5 is "1", the text starts with the returned-goods marker; f7 and f11 are
                // then joined with '#'. For example, f5="1", f7="A" and f11="B" give "مرتجع#A#B".
                bj.bill_pro = (dt.Rows[0]["f5"].ToString() =="1"? "مرتجع#":"") + dt.Rows[0]["f7"].ToString()
                    + "#" + dt_info.Rows[0]["f11"].ToString();


                //header part
                DataTable dt1 = my_DB.header_info(Session["comp_id"].ToString());
                if (dt1.Rows.Count > 0)
                {

                    // The "as" cast turns a DBNull logo into null, so bj.logo is simply left
                    // unset.
                    byte[] logo = dt1.Rows[0]["logo"] as byte[];

                    if (logo != null)
                    { bj.logo = Convert.ToBase64String(logo); }
                

                    bj.name = dt1.Rows[0]["name"].ToString();
                    bj.address = dt1.Rows[0]["address"].ToString();
                    bj.gsm = dt1.Rows[0]["gsm"].ToString();
                    bj.tax_no = dt1.Rows[0]["tax_no"].ToString();



                }


                // This test is always true because of the "0" assignment at the top, so tr_type is
                // always set. A real path adds the simplified tax-invoice title and keeps only the
                // file name, so the JSON does not carry the server path.
                if (Session["qr_code"] != null)
                {
                    bj.qr = Session["qr_code"].ToString();
                    if (Session["qr_code"].ToString()!= "0")
                    {
                        bj.title = "فاتورة ضريبية مبسطة";
                        bj.qr = Path.GetFileName(bj.qr);
                    }
                    bj.tr_type = Session["tr_type"].ToString();
                }                        // table part

                for (int i = 0; i < dt_info.Rows.Count; i++)
                {



                    // f13 becomes a prefix followed by a space unless it is "."; f5 and f15 are
                    // joined with no separator. For example, "Red", "Shirt" and "XL" give "Red
                    // ShirtXL".
                    string pro_name = (dt_info.Rows[i]["f13"] != null && dt_info.Rows[i]["f13"].ToString() != "." ? dt_info.Rows[i]["f13"].ToString()+" " : "") +
                        dt_info.Rows[i]["f5"].ToString()+ dt_info.Rows[i]["f15"].ToString(); 
                    // Convert.ToDecimal parses the text using the current culture. Non-numeric
                    // text throws, and the catch below logs it and rethrows.
                    decimal qty = Convert.ToDecimal(dt_info.Rows[i]["f7"].ToString());
                    decimal price = Convert.ToDecimal(dt_info.Rows[i]["f14"].ToString());
                    decimal tax_perc = Convert.ToDecimal(dt_info.Rows[i]["f6"].ToString());

                    bj.items.Add(new invoice_item("", pro_name, "", qty, price
                        , tax_perc, 0, 0));

                }
                if (dt.Rows.Count > 0)
                    {
                    // The totals are copied as text from the summary row, not added up from the
                    // items.
                    bj.amount = dt.Rows[0]["amount"].ToString();
                    bj.d_amount = dt.Rows[0]["d_amount"].ToString();
                    bj.tax_amount = dt.Rows[0]["tax_amount"].ToString();
                    bj.total = dt.Rows[0]["total"].ToString();
                    bj.remarks = my_DB.thermal_remarks;
                }



                string bill_json = Newtonsoft.Json.JsonConvert.SerializeObject(bj);


                // The random number becomes the row's file_name and is also sent to the client as
                // cp_print_file, so the client can refer to this stored receipt.
                Random random = new Random();
                int randomNumber = random.Next();


                // Earlier rows for this user and session are deleted before the new row is
                // inserted. Single quotes in the JSON are doubled so it fits inside the SQL string
                // literal.
                my_DB.excute_query_update_del(String.Format(@"delete from thr_bills 
where user_id={0} and session_id='{1}'", Session["user_id"].ToString(), Session["session_id"].ToString()));

                my_DB.excute_query_update_del(String.Format(@"insert into thr_bills(user_id,session_id,json_,file_name) 
values({0},'{1}','{2}',{3}) ", Session["user_id"].ToString(), Session["session_id"].ToString(), bill_json.Replace("'", "''"),
randomNumber));

                ASPxGridView1.JSProperties["cp_print_file"] = randomNumber;
                // cp_print_thr tells the client script to take the stored-receipt print route
                // after the callback.
                ASPxGridView1.JSProperties["cp_print_thr"] = true;



            }


        }
        catch (Exception e)
        {
            // The exception message, inner exception and bj are logged, then "throw;" rethrows the
            // original exception with its stack trace intact.
            my_DB.insert_log("fill_bill_json_err=" + e.Message + ":" + e.InnerException + ":" + bj);
            throw;
        }


    }

    /// <summary>
    /// Loads every sys_conf row and copies the values of ids 7, 13, 15, 16, 17 and 18 into
    /// Session["param_N"]. An id with no row leaves any existing session value untouched.
    /// </summary>
    private void get_params()
    {
        DB.fun my_General_DB = define_db();


        System.Data.DataTable dt_gen = my_General_DB.Get_Data("select id,value_ from sys_conf");

        if (dt_gen != null)
        {
            DataRow[] foundRows;

            foundRows = dt_gen.Select("id = 7");
            if (foundRows.Length > 0)
                Session["param_7"] = foundRows[0]["value_"].ToString();

            foundRows = dt_gen.Select("id = 13");
            if (foundRows.Length > 0)
                Session["param_13"] = foundRows[0]["value_"].ToString();

            foundRows = dt_gen.Select("id = 15");
            if (foundRows.Length > 0)
                Session["param_15"] = foundRows[0]["value_"].ToString();

            foundRows = dt_gen.Select("id = 16");
            if (foundRows.Length > 0)
                Session["param_16"] = foundRows[0]["value_"].ToString();

            foundRows = dt_gen.Select("id = 17");
            if (foundRows.Length > 0)
                Session["param_17"] = foundRows[0]["value_"].ToString();

            foundRows = dt_gen.Select("id = 18");
            if (foundRows.Length > 0)
                Session["param_18"] = foundRows[0]["value_"].ToString();

             
            

        }



    }


    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {


        // Only the parameter "1" is handled: it opens the focused row for editing.
        // RedirectOnCallback is needed because a plain Response.Redirect cannot act inside a
        // DevExpress callback.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            
            Session["bill_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["tr_type"] = Request.QueryString["t"].ToString();

            ASPxWebControl.RedirectOnCallback("add_bill.aspx?t=" + Request.QueryString["t"].ToString());

        }
    }




    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        DB.fun my_DB = define_db(); // fun object

        int tr_type;
        // TryParse leaves tr_type at 0 when t is missing or not numeric.
        int.TryParse(Request.QueryString["t"], out tr_type);

        // The array has 11 slots so that the placeholders {0}, {6}, {9} and {10} map to the key,
        // type, user and company; the other slots are never referenced.
        object[] values = new object[11];
        values[0] = e.Keys["id"];
        values[6] = tr_type;
        values[9] = Session["user_id"];
        values[10] = Session["comp_id"];

        // The transactions are deleted first because their subquery finds the bill through the
        // bills row, which must still exist. Both statements apply the same company, type and
        // check_user filters.
        string query1 = string.Format(@"delete from bill_transactions 
where bill_id in (select id from bills where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
", values);  // query for data transactions

        string query = string.Format(@"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
", values);

        int f = my_DB.ExecuteTransaction(new[] { query1,query });
        // A positive result from ExecuteTransaction cancels the grid's own delete, so the data
        // source does not also run its delete command.
        if (f > 0) e.Cancel = true;



    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only t_amount and d_amount go through format_number; every other column keeps its
        // default text.
        if (e.Column.FieldName == "t_amount" || e.Column.FieldName == "d_amount" )
            e.DisplayText = format_number(e.Value);
    }
}
