/*
 * Report page whose permission depends on the t query value, redirecting to login when pageView is
 * false and using the Main2 master page for mobile browsers.
 */
using System;
using System.Web.UI;
using dortenor;
public partial class pages_report_bills : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // A missing t and t=1 both require bill_s; any other value, such as t=2, requires
            // bill_p.
            if (Request.QueryString["t"] != null)
            {
                if (Request.QueryString["t"] == "1")
                    VerifyPermission(class_permision.bill_s);
                else
                    VerifyPermission(class_permision.bill_p);
            }
            else
                VerifyPermission(class_permision.bill_s);

            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));

        }
    }
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Reset each request; only mobile browsers set it to "1".
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
}
