using System;
using System.Web.UI.WebControls;
using dortenor;

// placeholder for the editor of pages/add_daily.aspx, which this program does not include;
// the entry of query `id`, or the one the reports' drills put into daily_tr_id, goes into the session key print_daily reads
public class userControls_daily_edit : ControlBase
{
    protected HyperLink print_link;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The query id takes precedence over the id put into daily_tr_id by the reports.
        Session["daily_p_tr_id"] = Request.QueryString["id"] ?? Session["daily_tr_id"];
        print_link.Visible = Session["daily_p_tr_id"] != null && Session["daily_p_tr_id"].ToString().Length > 0;
    }
}
