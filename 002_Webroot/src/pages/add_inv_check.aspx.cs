/*
 * Code-behind for the inventory check entry page. On first load it checks ADD_INVENTORY_REV rights
 * and redirects to login with the current URL when pageView is false; PreInit picks the master
 * page by browser type.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class pages_add_inv_check : PageBase
{
    protected userControls_inv_check_edit uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (!IsPostBack)
        {
            VerifyPermission(TransType.ADD_INVENTORY_REV);
            if (!pageView)
                this.Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }

    }


    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Reset on every request so an earlier mobile flag in the session does not linger; the
        // master page can only be swapped this early.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
