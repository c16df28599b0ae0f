/*
 * Shows a cost-center statement in a DevExpress grid grouped by curr_name and filtered by a
 * from/to date pair. The date editors and the cost-center combo register themselves in their Load
 * handlers. The cost center's id and name travel through Session: they come from the query string
 * on the first load, or from the combo on callback "100". Every request rebinds through bind_gv,
 * which passes the dates to SqlDataSource1 ("%" when empty) and rebuilds the caption. Group
 * summaries are computed as credit minus debit, and toolbar or callback actions export, rebind,
 * print, or redirect to the page that edits the focused transaction.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Web.UI.HtmlControls;
using dortenor;
using System.Data;
using DevExpress.Export;
using DevExpress.XtraPrinting;
using DevExpress.Export.Xl;
using DevExpress.XtraGrid.Export;

public partial class userControls_cost_details_list : dortenor.ControlBase
{
    /// <summary>
    /// Placeholder values until get_user_info overwrites them from Session on each load.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";

    /// <summary>
    /// Running totals for the group summary being computed; they are reset at Start and read at
    /// Finalize, so they only ever hold one group.
    /// </summary>
    private decimal totalSumCredit;
    private decimal totalSumDebit;

    /// <summary>
    /// Filled by the controls' Load handlers and null until those fire, which is why bind_gv and
    /// fetch_cus_name test them for null.
    /// </summary>
    private DevExpress.Web.ASPxDateEdit f_date_;
    private DevExpress.Web.ASPxDateEdit t_date_;
    private DevExpress.Web.ASPxComboBox inp_cus_name;
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();

        if (!IsPostBack)
        {
            get_user_info();
            ApplyGroup(0);
            if (Request.QueryString["id"] != null && Request.QueryString["name"] != null)
            {
                Session["cost_details_name"] = Request.QueryString["name"];
                // A "-" id in the query string is stored as "0".
                Session["cost_details_id"] = Request.QueryString["id"] == "-" ? "0" : Request.QueryString["id"];
            }
            // With no stored name, the first load stops here and skips the caption, the title and
            // bind_gv.
            if (Session["cost_details_name"] == null)
                return;
            ASPxGridView1.Columns["title"].Caption = "كشف مركز التكلفة :  " + Session["cost_details_name"].ToString();
            this.Page.Title = "كشف مركز التكلفة";
        }

        // Runs on every postback and callback, so the grid always reflects the current date
        // editors.
        bind_gv();

    }

    public string GenerateFooter()
    {
        return get_sys_conf("12");
    }


    /// <summary>
    /// Only layout 0 is handled: it clears sorting and groups by curr_name. BeginUpdate/EndUpdate
    /// batch this into one refresh, and the finally block closes the batch even if grouping throws.
    /// </summary>
    private void ApplyGroup(int layoutIndex)
    {
        ASPxGridView1.BeginUpdate();
        try
        {
            ASPxGridView1.ClearSort();
            switch (layoutIndex)
            {


                case (0):
                    ASPxGridView1.GroupBy(ASPxGridView1.Columns["curr_name"]);
                    break;
            }

        }
        finally
        {
            ASPxGridView1.EndUpdate();
        }
        ASPxGridView1.ExpandAll();

    }

    private void bind_gv()
    {

        // An empty or not-yet-loaded date editor sends "%", the same value get_header treats as
        // "no bound".
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_ == null || f_date_.Text.Length == 0 ? "%" : f_date_.Text;
        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_ == null || t_date_.Text.Length == 0 ? "%" : t_date_.Text;


        ApplyGroup(0);

        // The caption is rebuilt only once both date editors have loaded; until then it keeps its
        // previous text.
        if (f_date_ != null && t_date_ != null)
            ASPxGridView1.Columns["title"].Caption = get_header("حركة مركز التكلفة    " + (inp_cus_name == null ? ":" : inp_cus_name.Text) + " : ", f_date_.Text, t_date_.Text);



        SqlDataSource1.DataBind();

        ASPxGridView1.DataBind();
        ASPxGridView1.ExpandAll();
    }

    /// <summary>
    /// Each bound is appended only when it is non-empty and not "%"; for example, f_date "%" with
    /// t_date "" returns name_ unchanged.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string header = name_;
        if (f_date_.Length > 0 && f_date_ != "%")
            header += " من تاريخ " + f_date_;
        if (t_date_.Length > 0 && t_date_ != "%")
            header += " إلى تاريخ " + t_date_;

        return header;



    }

    /// <summary>
    /// The combo text is taken from Session only on the first load; after that the combo keeps the
    /// user's own choice.
    /// </summary>
    private void fetch_cus_name()
    {
        if (Session["cost_details_name"] != null && inp_cus_name != null && !IsPostBack)
            inp_cus_name.Text = Session["cost_details_name"].ToString();
    }
    /// <summary>
    /// Needs comp_id, user_id and br_id in Session; calling ToString on a missing key throws before
    /// any binding happens.
    /// </summary>
    private void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }


    protected void ASPxGridView1_ToolbarItemClick(object source, ASPxGridViewToolbarItemClickEventArgs e)
    {


        // The export cases use the combo's text as the output name.
        switch (e.Item.Name)
        {
            case ("ExportToPDF"):


                new DB.fun().export_pdf(this, Exporter, inp_cus_name.Text);
                break;

            case "ExportToXLS":
                Exporter.WriteXlsToResponse(inp_cus_name.Text);
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse(inp_cus_name.Text);
                break;
            case "Import":

                Response.Redirect("excel_import_account.aspx");

                break;


            case ("Edit"):
                // Edit does nothing when the focused row's bill_id is null.
                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id") == null)
                    break;
                string url = get_tr_url();
                Response.Redirect(url);

                break;

            case ("Refresh"):
                bind_gv();


                break;

        }
    }















    protected void ASPxGridView1_SummaryDisplayText(object sender, DevExpress.Web.ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Only group summaries are relabelled: the value's sign picks the label, so -50 shows the
        // first label and 50 (or 0) shows the second, with the number formatted by format_number.
        if (e.IsGroupSummary)
        {
            double value = double.Parse(e.Value.ToString());
            string st = "";
            if (value < 0)
                st = "دائن";
            else
                st = "مدين";
            e.Text = "  ( " + st + " " + format_number(e.Value) + "  )  ";

        }
    }
    /// <summary>
    /// Runs Start, then Calculate once per row, then Finalize for each group; rows (cr 100, db 30)
    /// and (cr 0, db 50) give 100 - 80 = 20.
    /// </summary>
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
    {
        if (e.IsGroupSummary)
        {
            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
            {
                totalSumCredit = 0;
                totalSumDebit = 0;
            }

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
            {
                totalSumCredit += System.Convert.ToDecimal(e.GetValue("cr"));
                totalSumDebit += System.Convert.ToDecimal(e.GetValue("db"));
            }

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
                e.TotalValue = totalSumCredit - totalSumDebit;
        }
    }



    /// <summary>
    /// Reads the focused row's bill_id and bill_tr_type to choose a target page. Positive ids with
    /// type 1 or 2 go to add_bill, positive ids with type 4 go to add_adj, -3 goes to add_doc, -2
    /// to add_daily and -1 to add_open_tr. Each branch stores the ids the target page reads in
    /// Session, and any other combination returns an empty string.
    /// </summary>
    private string get_tr_url()
    {

        string url = "";
        int bill_id = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_id").ToString());
        int bill_tr_type = int.Parse(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString());

        if ((bill_id > 0) && (bill_tr_type == 1 || bill_tr_type == 2))
        {
            Session["tr_type"] = bill_tr_type;
            Session["bill_tr_id"] = bill_id;
            url = "add_bill.aspx?t=" + Session["tr_type"];
        }
        else
            if ((bill_id > 0) && (bill_tr_type == 4))
            {
                Session["tr_type"] = bill_tr_type;
                Session["adj_tr_id"] = bill_id;
                url = "add_adj.aspx?t=" + Session["tr_type"];
            }
            else
                if (bill_id == -3)
                {
                    // For documents, the session ids come from bill_tr_type and org_p_id rather
                    // than from bill_id.
                    Session["tr_type"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "bill_tr_type").ToString();
                    Session["doc_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
                    url = "add_doc.aspx?t=" + Session["tr_type"];
                }
                else
                    if (bill_id == -2)
                    {
                        Session["daily_tr_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "org_p_id").ToString();
                        url = "add_daily.aspx?t=" + Session["tr_type"];
                    }

                    else
                        if (bill_id == -1)
                        {
                            DB.fun db = define_db();
                            System.Data.DataTable open_row_dt = db.get_cc_open_tr(ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "p_id").ToString(),
                                Session["comp_id"].ToString());


                            // Only the first row of the lookup is passed on, as an object array;
                            // an empty result leaves the URL empty.
                            if (open_row_dt.Rows.Count > 0)
                            {
                                Session["tr_row"] = open_row_dt.Rows[0].ItemArray;

                                url = "add_open_tr.aspx";

                            }

                        }

        return url;




    }

    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {



        // Parameter "1" redirects through RedirectOnCallback, because a grid callback cannot use
        // Response.Redirect.
        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {

            string url = get_tr_url();
            DevExpress.Web.ASPxWebControl.RedirectOnCallback(url);

        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // Only the cr, db and bal columns get numeric formatting; other columns keep their default
        // text.
        if (e.Column.FieldName == "cr" ||
            e.Column.FieldName == "db"
            || e.Column.FieldName == "bal")
            e.DisplayText = format_number(e.Value);


    }








    /// <summary>
    /// The Load handlers capture the controls in fields so later handlers in the same request can
    /// read them.
    /// </summary>
    protected void f_date__Load(object sender, EventArgs e)
    {
        f_date_ = sender as ASPxDateEdit;

    }
    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as ASPxDateEdit;

    }
    protected void cus_name_Load(object sender, EventArgs e)
    {
        inp_cus_name = sender as DevExpress.Web.ASPxComboBox;
        fetch_cus_name();
    }
    protected void inp_cus_name__SelectedIndexChanged(object sender, EventArgs e)
    {



    }
    /// <summary>
    /// Parameter "100" switches the statement to the combo's cost center and rebinds; "200"
    /// prepares printing.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {


        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString() == "100")
            {
                Session["cost_details_id"] = inp_cus_name.Value;
                bind_gv();
            }
            else if (e.Parameter.ToString() == "200")
                print_bill();

        }

    }
    /// <summary>
    /// Falls back to cost_details_id when the combo value is not numeric. Stores the name and the
    /// dates ("%" when empty) in Session, then sets client properties so client script navigates to
    /// print_cost.aspx.
    /// </summary>
    private void print_bill()
    {
        Session["inp_cost_id"] = inp_cus_name.Value;
        if (!is_number(Convert.ToString(Session["inp_cost_id"])) && Session["cost_details_id"] != null)
            Session["inp_cost_id"] = Session["cost_details_id"];
        Session["inp_cost_name"] = inp_cus_name.Text;
        Session["inp_f_date"] = (f_date_.Text.Length == 0 ? "%" : f_date_.Text);
        Session["inp_t_date"] = (t_date_.Text.Length == 0 ? "%" : t_date_.Text);
        // The redirect flags are set only when some cost-center id was found.
        if (Session["inp_cost_id"] != null)
        {
            ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_cost.aspx";
        }
    }
}
