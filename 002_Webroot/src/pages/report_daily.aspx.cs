/*
 * Checks the accountant daily-report permission on the first request only and switches mobile
 * browsers to the Main2.Master layout.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class pages_report_daily : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(TransType.ACCOUNTANT_DAILY_REPORT);
            if (!pageView) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));

        }
    }

    /// <summary>
    /// PreInit is the only stage where the master page can change, so both the layout and the
    /// session flag are decided here on each request.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        this.Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            this.Session["mobile"] = "1";
        }
    }
}
