/*
 * Offer entry page, guarded by the offers permission, whose web methods return an item's price and
 * quantity, its id from a name, and its units to the client, each returning null when the first
 * flag from get_permissions(class_permision.offers) is false. Quantities come from the
 * Session["item_balance"] table, divided by the unit's u_val.
 */
using System;
using dortenor;
using System.Web.Services;
using System.Web.UI;
using System.Web;
using System.Data;

public partial class pages_add_offer : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(class_permision.offers);
            if (!pageView)
                Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

    [WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_, string b_tr_id)
    {
        if (!get_permissions(class_permision.offers)[0])
            return null;
        DB.fun db = ControlBase.define_db2();
        // The price comes from get_item_price using the chosen currency, transaction type and unit
        // name.
        double item_price = db.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, "0", int.Parse(tr_type_), unit_name_);
        double item_qty = 0;
        // A non-numeric result here makes double.Parse throw, so the call fails rather than
        // returning a quantity.
        double u_val = double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id='" + sql_text(item_id_) + "' and b.name='" + sql_text(unit_name_) + "' "));

        DataTable dtab = HttpContext.Current.Session["item_balance"] as DataTable;
        // Without a balance table in session the quantity stays 0.
        if (dtab != null)
        {
            DataRow[] dr = dtab.Select(string.Format("item_name={0} and br_id={1}", long.Parse(item_id_), int.Parse(branch_id_)));
            if (dr.Length > 0)
                item_qty = double.Parse(dr[0]["item_qty"].ToString()) / u_val;
        }

        // The client reads position 0 as the price and position 1 as the quantity.
        return new string[] { item_price.ToString(), item_qty.ToString() };
    }
    [WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        // An empty name returns null before any permission or database work.
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        if (!get_permissions(class_permision.offers)[0] || !read_user_info())
            return null;
        DB.fun db = ControlBase.define_db2();
        // The lookup is scoped to the company id held in session.
        string[] item_id = db.get_item_id(item_name_, HttpContext.Current.Session["comp_id"].ToString());
        if (item_id == null)
            return null;

        return item_id;
    }
    [WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        if (!get_permissions(class_permision.offers)[0])
            return null;
        return DataProvider.GetUnits(item_id_);
    }

    /// <summary>
    /// Doubles single quotes so a'b becomes a''b; null becomes an empty string.
    /// </summary>
    private static string sql_text(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
