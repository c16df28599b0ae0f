/*
 * Page code-behind holding the logs control; its load handler does nothing on first load or on
 * postback.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class pages_logs : PageBase
{
    protected userControls_logs uc_test;

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            

        }
    }
}
