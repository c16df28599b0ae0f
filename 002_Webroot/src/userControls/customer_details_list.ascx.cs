using System;
using System.Web.UI.WebControls;
using dortenor;

// placeholder for the control of pages/report_customer_details.aspx, which this program does not include;
// the account the trial balance and the bill editor put into cus_details_id/cus_details_name goes into the session keys
// print_account reads, over all dates ("%") unless a date range is already held
public class userControls_customer_details_list : ControlBase
{
    protected HyperLink print_link;

    protected void Page_Load(object sender, EventArgs e)
    {
        // An account handed over in cus_details_id is copied into the keys print_account reads.
        // Dates already held are kept; otherwise "%" means all dates.
        if (Session["cus_details_id"] != null)
        {
            Session["inp_cus_id"] = Session["cus_details_id"];
            Session["inp_cus_name"] = Session["cus_details_name"];
            Session["inp_f_date"] = Session["inp_f_date"] ?? "%";
            Session["inp_t_date"] = Session["inp_t_date"] ?? "%";
        }
        // The link is shown only when a non-empty account id is held.
        print_link.Visible = Session["inp_cus_id"] != null && Session["inp_cus_id"].ToString().Length > 0;
    }
}
