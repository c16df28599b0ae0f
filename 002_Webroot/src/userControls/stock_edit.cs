using System;
using System.Web.UI.WebControls;
using dortenor;

// placeholder base of the stock editors this program does not include (move_edit, adj_edit, inv_edit, offer_edit):
// the document of query `id` goes into the session key its print reads; the stock balance the page methods read
// is loaded as bill_edit loads it; a link to the print shows when the key holds a document
public class stock_edit : ControlBase
{
    protected HyperLink print_link;

    protected void load_stock(string tr_key, int tr_type)
    {
        reset_sessions_info();
        if (Request.QueryString["id"] != null)
            Session[tr_key] = Request.QueryString["id"];
        // The link shows only when the key holds a non-empty value, which may be one kept from an
        // earlier visit in this session.
        print_link.Visible = Session[tr_key] != null && Session[tr_key].ToString().Length > 0;
        Session["item_balance"] = define_db().update_item_qty_balance(0, 0, int.Parse(Session["br_id"].ToString()), tr_type, false, false,
            Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");
    }
}
