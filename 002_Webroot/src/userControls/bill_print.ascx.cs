/*
 * User control that generates a bill printout, on first load only, for the transaction id in
 * session under p_tr_id. It loads system setting 9 into printer settings and reads setting 10 as
 * the bill size; only a size of 0 leads to print_pdf.GenerateInvoice.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing.Printing;
public class userControls_bill_print : dortenor.ControlBase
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
            // A missing or empty p_tr_id leaves the control without output.
            if (Session["p_tr_id"] == null || Session["p_tr_id"].ToString().Length == 0)
                return;
            load_crystal();
        }
    }

    private void load_crystal()
    {
        System.Drawing.Printing.PrinterSettings printsetting = new System.Drawing.Printing.PrinterSettings();
        string printerName = get_sys_conf("9");
        printsetting.PrinterName = printerName;
        PageSettings pageSettting = new PageSettings();


        string bill_size = get_sys_conf("10");
        // Any size other than "0" returns without generating anything; the exact string match
        // means a value such as " 0" also falls through.
        if (bill_size == "0")
        {
            new print_pdf().GenerateInvoice(Session["p_tr_id"].ToString(), Session["comp_id"].ToString(), Session["user_id"].ToString(),0);
            return;
        }

    }


    protected void Page_Unload(object sender, EventArgs e)
    {

    }
}
