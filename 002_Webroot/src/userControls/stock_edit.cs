using System;
using dortenor;

// placeholder base of the stock editors the first commit does not hold (move_edit, adj_edit, inv_edit, offer_edit):
// the document of query `id` goes into the session key its print reads; the stock balance the page methods read
// is loaded as bill_edit loads it
public class stock_edit : ControlBase
{
    protected void load_stock(string tr_key, int tr_type)
    {
        reset_sessions_info();
        if (Request.QueryString["id"] != null)
            Session[tr_key] = Request.QueryString["id"];
        Session["item_balance"] = define_db().update_item_qty_balance(0, 0, int.Parse(Session["br_id"].ToString()), tr_type, false, false,
            Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");
    }
}
