/*
 * Shows a trial balance report in a DevExpress grid fed by SqlDataSource1, filtered by an optional
 * from and to date. The two date editors hand themselves to the control through their Load
 * handlers, and bind_gv passes their text as query parameters, using % when a date is missing, and
 * rebuilds the title caption. The footer total comes from a custom summary pass over rows whose f5
 * is 1, as credit minus debit. Toolbar and callback actions store the focused account in session
 * and open the customer details report.
 */
#region Using Directives

using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Data;
#endregion

public partial class userControls_trail_balance : dortenor.ControlBase
{
    #region Global Declarations

    /// <summary>
    /// Placeholder values, replaced from session by get_user_info on every request.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";

    /// <summary>
    /// Running totals for the custom summary; reset at its Start stage, so they only hold
    /// meaningful values during one summary pass.
    /// </summary>
    double totalSumCredit;

    double totalSumDebit;

    /// <summary>
    /// Set by f_date_Load and t_date_Load; null until those handlers have run in the current
    /// request.
    /// </summary>
    DevExpress.Web.ASPxDateEdit f_date_;

    DevExpress.Web.ASPxDateEdit t_date_;


    #endregion


    #region Page Events
  
    protected void Page_Load(object sender, EventArgs e)
    {
        // User and branch ids are refreshed from session on every request, postbacks included.
        get_user_info();

        if (!IsPostBack)
        {
            get_user_info();

            this.Page.Title = "ميزان المراجعة";
        }

        // Bound on every request, not only the first, so a postback picks up dates just entered.
        bind_gv();

    }

    #endregion

    #region Function

    void get_user_info()
    {


        base.reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();

    }

 

    void bind_gv()
    {

      
        // An editor that is empty or not yet captured becomes %, which get_header also treats as
        // no bound.
        SqlDataSource1.SelectParameters["f_date"].DefaultValue = f_date_ != null && f_date_.Text.Length > 0 ? f_date_.Text : "%";


        SqlDataSource1.SelectParameters["t_date"].DefaultValue = t_date_ != null && t_date_.Text.Length > 0 ? t_date_.Text : "%";

      

      

       // The caption is rebuilt only when both editors exist; otherwise the previous caption
       // stays.
       if(f_date_ != null && t_date_ != null)
	      ASPxGridView1.Columns["title"].Caption = get_header("تقرير ميزان المراجعة  : ", f_date_.Text, t_date_.Text);

        SqlDataSource1.DataBind();
        ASPxGridView1.DataBind();
    }



    /// <summary>
    /// Appends a from part and a to part for each date that is neither empty nor %; with only a
    /// start date, the result is name_ followed by the from part alone.
    /// </summary>
    private string get_header(string name_, string f_date_, string t_date_)
    {
        string str = name_;

        if (f_date_.Length > 0 && f_date_ != "%")
            str += " من تاريخ " + f_date_;

        if (t_date_.Length > 0 && t_date_ != "%")
            str += " إلى تاريخ " + t_date_;

        return str;
    }

    #endregion

    #region GridView

    protected void ASPxGridView1_ToolbarItemClick(object source, DevExpress.Web.Data.ASPxGridViewToolbarItemClickEventArgs e)
    {

        switch (e.Item.Name)
        {
            case "ExportToPDF":

                DB.fun db = new DB.fun();
                db.export_pdf(this, Exporter, "ميزان المراجعة");
                break;

            case "ExportToXLS":

                Exporter.WriteXlsToResponse("ميزان المراجعة");
                break;


            case "ExportToXLSX":

                Exporter.WriteXlsxToResponse("ميزان المراجعة");
                break;

            case "Import":
                // benhandel men hena 
                Response.Redirect("excel_import_account.aspx");
                break;

            // Import and New leave this report for other pages; New first sets daily_tr_id to an
            // empty string.
            case "New":
                // benhandel men hena 

                Session["daily_tr_id"] = "";

                Response.Redirect("add_daily.aspx");

                break;

            case "Edit":
                // benhandel men hena 


                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id") == null)
                    break;
                // The focused row's id and f1 go to session for the details report; the redirect
                // happens only for rows whose f5 is 2, and other rows just update session and
                // stay.
                Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
                Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();


                if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() == "2")//f5 is parent ? 1 : 2
                {

                    Response.Redirect("report_customer_details.aspx");
                    return;
                }


                break;

            // Refresh rebinds with whatever dates the editors currently hold.
            case "Refresh":
                // benhandel men hena 
                bind_gv();

                break;

        }
    }


    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        //  benhandel az el call back 

        if (e.Parameters.Length > 0 && e.Parameters == "1")
        {
            Session["cus_details_id"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "id").ToString();
            Session["cus_details_name"] = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f1").ToString();

            // Same rule as the Edit button, but inside a callback the redirect goes through
            // RedirectOnCallback.
            if (ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "f5").ToString() == "2")//f5 is parent ? 1 : 2
                ASPxWebControl.RedirectOnCallback("report_customer_details.aspx");
        }

    }
    protected void ASPxGridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
    {
        // Start clears the totals, Calculate adds cr_l and db_l only for rows whose f5 is 1, and
        // Finalize reports credit minus debit.
        if (e.SummaryProcess == CustomSummaryProcess.Start)
        {
            totalSumCredit = 0;

            totalSumDebit = 0;
            return;
        }
        if (e.SummaryProcess == CustomSummaryProcess.Calculate)
        {
            if (e.GetValue("f5").ToString() != "1")
                return;
            // double.Parse uses the server's current culture; e.g. counted credits of 500 and
            // debits of 300 give a total of 200.
            totalSumCredit += double.Parse(e.GetValue("cr_l").ToString());

            totalSumDebit += double.Parse(e.GetValue("db_l").ToString());

            return;
        }
        if (e.SummaryProcess == CustomSummaryProcess.Finalize)
        {

            e.TotalValue =( totalSumCredit- totalSumDebit);
            
            return;
        }
    }
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        // All four amount columns, cr_l, db_l, cr_f and db_f, go through format_number.
        if (e.Column.FieldName == "cr_l")
            e.DisplayText = base.format_number(e.Value);

        else if (e.Column.FieldName == "db_l")
            e.DisplayText = base.format_number(e.Value);

        else if (e.Column.FieldName == "cr_f")
            e.DisplayText = base.format_number(e.Value);
        else if (e.Column.FieldName == "db_f")
            e.DisplayText = base.format_number(e.Value);

    }

  protected void ASPxGridView1_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Only total summaries get the label prefix; group summaries keep their default text.
        if (e.IsTotalSummary)
            e.Text = "الفارق " + base.format_number(e.Value) ;

    }

    #endregion

    #region PopupMenu


 


    #endregion

    #region Controls
    protected void f_date_Load(object sender, EventArgs e)
    {
        // The as cast yields null if the sender is not a date editor, which bind_gv then treats
        // like an empty date.
        f_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }

    protected void t_date_Load(object sender, EventArgs e)
    {
        t_date_ = sender as DevExpress.Web.ASPxDateEdit;
    }
    #endregion
}
