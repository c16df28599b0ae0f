/*
 * Report page that requires public_cost on first load and redirects to login with the return URL
 * when pageView is false.
 */
using System;
using System.Web.UI;
using dortenor;
public partial class pages_report_other_template : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(class_permision.public_cost);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));

        }
    }
}
