/*
 * Code-behind for the daily print page. On first load it checks ACCOUNTANT_DAILY_REPORT rights
 * and, when pageView is false, redirects to login with the current URL as the return address.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;




public class pages_print_daily : PageBase
{

    protected userControls_daily_print uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            VerifyPermission(TransType.ACCOUNTANT_DAILY_REPORT);
            if (!pageView)
                this.Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
   
    
    }
}
