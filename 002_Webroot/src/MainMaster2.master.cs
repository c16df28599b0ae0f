/*
 * Master page whose menu, on the first request only, gets the item at index 8 styled or hidden
 * depending on a version read from app_notif compared with DB.fun.app_ver. The data-bound handlers
 * set NavigateUrl for specific menu and nav bar items by their Name, and a nav bar click clears
 * Session["tr_id"].
 */
using DevExpress.Web;
using dortenor;
using System;
using System.Web.UI;
public partial class MainMaster2 : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            // Any exception from binding, the query or the index-8 lookup (for example a menu with
            // fewer than nine items) is caught and ignored, so the menu keeps whatever state it
            // reached.
            try
            {
                ASPxMenu1.DataBind();
                string ver_ = get_app_ver();
                // The item is underlined and bolded only when a version was read and differs from
                // DB.fun.app_ver; a null or equal value hides it instead.
                if (ver_ != null && ver_ != DB.fun.app_ver)
                {
                    ASPxMenu1.Items[8].ItemStyle.Font.Underline = true;
                    ASPxMenu1.Items[8].ItemStyle.Font.Bold = true;
                }
                else
                {
                    ASPxMenu1.Items[8].Visible = false;
                }
            }
            catch (Exception)
            {

            }
        }
    }
    public static string get_app_ver()
    {
        // Among rows with action_type=1, the one with the highest id is taken, so the newest entry
        // wins.
        string sql_c = "select ver from app_notif where action_type=1 order by id desc limit 1";
        DB.fun db = ControlBase.define_db2();
        return db.excute_query(sql_c);

    }


    protected void ASPxNavBar2_ItemClick(object source, DevExpress.Web.Bootstrap.BootstrapMenuItemEventArgs e)
    {
        Session["tr_id"] = null;
    }
    protected void ASPxNavBar2_ItemDataBound(object source, DevExpress.Web.Bootstrap.BootstrapMenuItemEventArgs e)
    {
        // Only items named 3, 4 and 7 get a URL here, each opening its add page with id=0; any
        // other item keeps the NavigateUrl it was bound with.
        if (e.Item.Name == "3")
        {
            e.Item.NavigateUrl = "pages/add_move.aspx?id=0";

        }
        else if (e.Item.Name == "4")
            e.Item.NavigateUrl = "pages/add_adj.aspx?id=0";
        else if (e.Item.Name == "7")
            e.Item.NavigateUrl = "pages/add_inv.aspx?id=0";



    }

    protected void ASPxMenu1_ItemDataBound(object source, DevExpress.Web.MenuItemEventArgs e)
    {
        // Items named 1 and 2 both open add_bill.aspx with id=0 and differ only in the t query
        // value; other items are left unchanged.
        if (e.Item.Name == "1")
        {
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=1&id=0";


        }
        else if (e.Item.Name == "2")
            e.Item.NavigateUrl = "pages/add_bill.aspx?t=2&id=0";
    }


}
