/*
 * Inventory entry page whose web methods serve item lookups to the client. Each method returns
 * null when the first flag from get_permissions(8) is false. ProcessRequest_qty converts stored
 * quantities into the chosen unit using u_val from unit_item and reads balances from a DataTable
 * kept in Session["item_balance"]. sql_text doubles single quotes in every value placed inside a
 * quoted SQL or filter literal.
 */
using System;
using dortenor;
using System.Web.Services;
using System.Web.UI;
using System.Web;
using System.Data;
using DevExpress.Web;

public partial class pages_add_inv : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(8);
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
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, bool is_back_, string branch_id_, string item_date_,bool end_date_flag)
    {
        if (!get_permissions(8)[0])
            return null;
        DB.fun db = ControlBase.define_db2();
        double item_price = 0;
        double item_qty = 0;
        double total_qty = 0;
        string item_date = "";
        string fifo_aging = "";
        // u_val is the divisor for every quantity below; if the query result is not numeric,
        // double.Parse throws and the call fails.
        double u_val = double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id='" + sql_text(item_id_) + "' and b.name='" + sql_text(unit_name_) + "' "));


        // When no balance table is in session, every row set is empty, so item_qty and total_qty
        // stay 0 and the date and aging text stay empty.
        DataTable dtab = HttpContext.Current.Session["item_balance"] as DataTable;

        DataRow[] dr = null;
        dr = dtab == null ? new DataRow[0] : dtab.Select(string.Format("item_name={0} and br_id={1}", long.Parse(item_id_), int.Parse(branch_id_)));
        // Rows are limited to the item, the branch and the given item date; long.Parse and
        // int.Parse throw on non-numeric ids, so only numbers reach the filter.
        dr = dtab == null ? new DataRow[0] : dtab.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}'", long.Parse(item_id_), int.Parse(branch_id_), sql_text(item_date_)));
        foreach (DataRow dr_ in dr)
        {
            // Only the first row with a positive quantity is used: with rows of 0 and 24 and u_val
            // 12, item_qty becomes 2.
            if (double.Parse(dr_["item_qty"].ToString()) > 0)
            {
                item_qty = double.Parse(dr_["item_qty"].ToString()) / u_val;
                // An empty or missing date yields an empty string; otherwise the date is formatted
                // as year-month-day.
                item_date = (dr_["item_date"] != null && dr_["item_date"].ToString().Length > 0) ? Convert.ToDateTime(dr_["item_date"]).ToString("yyyy-MM-dd") : "";
                break;
            }
        }

    
        // This second selection ignores the date, so the total covers all rows for the item in the
        // branch: rows of 24 and 6 with u_val 12 give 2.5.
        dr = dtab == null ? new DataRow[0] : dtab.Select(string.Format("item_name={0} and br_id={1}", long.Parse(item_id_), int.Parse(branch_id_)));
        foreach (DataRow dr_ in dr)
        {
            total_qty += double.Parse(dr_["item_qty"].ToString()) / u_val;
            // Aging text lists each row as a new line of the form (date)qty, using the raw stored
            // quantity, not divided by u_val.
            fifo_aging += "\n(" + dr_["item_date"].ToString() + ")" + dr_["item_qty"].ToString();
        }

        // COALESCE turns a null barcode into an empty string.
        string barcode = db.excute_query(
         "select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id='" + sql_text(item_id_) + "' and b.name='" + sql_text(unit_name_) + "'"
         );

        // The client reads the array by position: price, quantity, total, date, aging text,
        // barcode.
        return new string[] { item_price.ToString(), item_qty.ToString(), total_qty.ToString(), item_date, fifo_aging, barcode };



    }
    [WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        // An empty name returns null before any permission or database work.
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        if (!get_permissions(8)[0] || !read_user_info())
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
        if (!get_permissions(8)[0])
            return null;
        return DataProvider.GetUnits(item_id_);
    }
    [WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_end_date(int br_id_,int item_id_)
    {
        if (!get_permissions(8)[0])
            return null;
        return DataProvider.GetEnd_date(br_id_, item_id_);
    }

    /// <summary>
    /// Doubles single quotes so a value such as a'b becomes a''b inside a quoted literal; null
    /// becomes an empty string.
    /// </summary>
    private static string sql_text(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    
}
