/*
 * User control that prints a range of inventory documents on first load. It needs both p_f_bill_no
 * and p_t_bill_no in session. It packs branch, table, bill range and date from session into a
 * dictionary and passes that, with the branch id and the constant 7, to print_pdf.GenerateInvoice.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class userControls_inv_check_print : dortenor.ControlBase
{
    private string comp_id = "0";
    private string user_id = "1";


    protected void Page_Load(object sender, EventArgs e)
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();

        if (!IsPostBack)
        {
            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // Either bound missing or empty leaves the control without output.
            if (Session["p_f_bill_no"] == null || Session["p_f_bill_no"].ToString().Length == 0)
                return;
            if (Session["p_t_bill_no"] == null || Session["p_t_bill_no"].ToString().Length == 0)
                return;
            load_crystal();
        }
    }

    private void load_crystal()
    {
        // p_br_id, p_table and p_date are not checked earlier, so they must be set or ToString
        // throws. The five keys are distinct, so Add never meets a duplicate.
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("p_br_id", Session["p_br_id"].ToString());
        keyValues.Add("p_table", Session["p_table"].ToString());
        keyValues.Add("f_bill_no", Session["p_f_bill_no"].ToString());
        keyValues.Add("t_bill_no", Session["p_t_bill_no"].ToString());
        keyValues.Add("p_date", Session["p_date"].ToString());
        new print_pdf().GenerateInvoice(Session["p_br_id"].ToString(), Session["comp_id"].ToString(), Session["user_id"].ToString(), 7,keyValues);
    }
}
