/*
 * Page code-behind holding the upgrade control; its load handler is empty and performs no work.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class pages_upgrade : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }


    protected userControls_upgrade_uc upgrade_uc;

}
