/*
 * Checks permission 6 on first load and exposes static page methods for the client script, each
 * repeating that check. ProcessRequest_qty reads the session balance table twice: once to find the
 * first positive balance on the requested date, and once to total and list every row for the
 * branch. It also adds the unit barcode. The remaining methods look up item ids, units and end
 * dates.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using dortenor;


public partial class pages_add_move : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            VerifyPermission(6);
            if (!pageView) Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));

        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        this.Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            this.Session["mobile"] = "1";
        }

    }
    /// <summary>
    /// Index 1 is the balance on the given date in the chosen unit, index 2 the branch total, index
    /// 3 the date, index 4 the row listing and index 5 the barcode. Returns null without permission
    /// 6.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_, string tr_type_, Boolean is_back_, string branch_id_, string item_date_, bool end_date_flag)
    {
        if (!get_permissions(6)[0]) return null;
        DB.fun db = ControlBase.define_db2();
        long item_id_value;
        // A non-numeric id becomes "0", and quotes in unit_name_ are doubled to fit the SQL
        // literal.
        string item_id_sql = long.TryParse(item_id_, out item_id_value) ? item_id_value.ToString() : "0";
        string unit_name_sql = (unit_name_ ?? "").Replace("'", "''");
        double item_qty = 0;
        double item_qty_average = 0;
        double item_qty_current = 0;
        string item_qty_date = "";
        string current_dates = "";
        // Stored quantities are divided by this u_val: 24 with a u_val of 12 gives 2.
        double unit_value = double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + item_id_sql + " and b.name='" + unit_name_sql + "' "));
        System.Data.DataTable dt = System.Web.HttpContext.Current.Session["item_balance"] as System.Data.DataTable;
        System.Data.DataRow[] rows = null;
        rows = dt == null ? new System.Data.DataRow[0] : dt.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, int.Parse(branch_id_)));
        // The date is part of this filter, with its quotes doubled for the DataTable expression,
        // so only rows whose item_date equals item_date_ count.
        rows = dt == null ? new System.Data.DataRow[0] : dt.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}'", item_id_sql, int.Parse(branch_id_), (item_date_ ?? "").Replace("'", "''")));
        foreach (System.Data.DataRow dr in rows)
        {
            // The first positive row is used; its date is reformatted as yyyy-MM-dd, or left as ""
            // when it is null or empty.
            if (double.Parse(dr["item_qty"].ToString()) > 0)
            {
                item_qty = double.Parse(dr["item_qty"].ToString()) / unit_value;
                item_qty_date = dr["item_date"] != DBNull.Value && dr["item_date"].ToString().Length > 0 ? Convert.ToDateTime(dr["item_date"]).ToString("yyyy-MM-dd") : "";
                break;
            }
        }
        // The total ignores the date: rows of 24, -6 and 12 with a u_val of 12 give 2.5. A missing
        // session table gives empty arrays instead of an exception.
        rows = dt == null ? new System.Data.DataRow[0] : dt.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, int.Parse(branch_id_)));
        foreach (System.Data.DataRow dr in rows)
        {
            item_qty_current += double.Parse(dr["item_qty"].ToString()) / unit_value;
            current_dates = current_dates + "\n(" + dr["item_date"].ToString() + ")" + dr["item_qty"].ToString();
        }

        string barcode = db.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id=" + item_id_sql + " and b.name='" + unit_name_sql + "'");
        return new string[] { item_qty_average.ToString(), item_qty.ToString(), item_qty_current.ToString(), item_qty_date,current_dates,barcode };
    }

    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        if (item_name_ == null || item_name_.Length == 0) return null;
        // Both permission 6 and a successful read_user_info are required before comp_id is read
        // from session.
        if (!get_permissions(6)[0] || !read_user_info()) return null;
        DB.fun db = ControlBase.define_db2();

        string[] item_id = db.get_item_id(item_name_, System.Web.HttpContext.Current.Session["comp_id"].ToString());
        if (item_id == null) return null;
        return item_id;
    }

    /// <summary>
    /// Returns the DataProvider unit list after the permission 6 check.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        if (!get_permissions(6)[0]) return null;
        return DataProvider.GetUnits(item_id_);
    }

    [System.Web.Services.WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_end_date(int br_id_, int item_id_)
    {
        if (!get_permissions(6)[0]) return null;
        return DataProvider.GetEnd_date(br_id_, item_id_);
    }

  
}
