/*
 * User control that, on first load, produces a printout through print_pdf.GenerateInvoice for the
 * id in session under move_tr_id, with the session company and user and the constant 3.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class userControls_move_print : dortenor.ControlBase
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
            // A missing or empty move_tr_id produces no output; comp_id and user_id must already
            // be in session, since they are read before this check.
            if (Session["move_tr_id"] == null || Session["move_tr_id"].ToString().Length == 0)
                return;
            load_crystal();
        }
    }

    private void load_crystal()
    {
        new print_pdf().GenerateInvoice(Session["move_tr_id"].ToString(), Session["comp_id"].ToString(), Session["user_id"].ToString(), 3);

    }
}
