/*
 * Page that, on its first load, checks permission 2 and, when pageView is false, signs the user
 * out of the ApplicationCookie scheme and redirects to the login page with the current URL as the
 * return address.
 */
using dortenor;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.Security;
using System.Security.Cryptography;
using System.Data.Common;
using System.Drawing.Imaging;


public partial class _Test : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(2);
            if (!pageView){
                // Signing out first means the redirect reaches the login page without the current
                // cookie.
                Context.GetOwinContext().Authentication.SignOut("ApplicationCookie");
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
            }
        }
    }
    protected void ASPxButton1_Click(object sender, EventArgs e)
    {
    }
}
