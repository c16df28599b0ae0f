/*
 * Code-behind for the currency page. On first load it checks CURRENCY rights and, when pageView is
 * false, redirects to login with the URL-encoded current address as the return URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;




public class pages_currency : PageBase
{

    protected userControls_currency uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            VerifyPermission(TransType.CURRENCY);
            if (!pageView)
                this.Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }

    }
}
