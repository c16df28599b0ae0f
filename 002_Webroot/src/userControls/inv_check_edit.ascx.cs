using System;
using System.Web.UI.WebControls;
using dortenor;

// placeholder for the editor of pages/add_inv_check.aspx, which this program does not include;
// the reconciliation named by the query string goes into the session keys print_inv_check reads; a link to the print
// shows when they name bills
public class userControls_inv_check_edit : ControlBase
{
    protected HyperLink print_link;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only keys present in the query string overwrite the session. Absent keys keep the values
        // from earlier requests.
        foreach (string k in new string[] { "p_br_id", "p_table", "p_f_bill_no", "p_t_bill_no", "p_date" })
            if (Request.QueryString[k] != null)
                Session[k] = Request.QueryString[k];
        // The link is shown only when both bill numbers are non-empty, which is the same condition
        // inv_check_print needs before it prints.
        print_link.Visible = Session["p_f_bill_no"] != null && Session["p_f_bill_no"].ToString().Length > 0
            && Session["p_t_bill_no"] != null && Session["p_t_bill_no"].ToString().Length > 0;
    }
}
