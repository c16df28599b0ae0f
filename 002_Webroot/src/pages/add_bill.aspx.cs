/*
 * Checks a bill permission chosen from the t query value and exposes static page methods that the
 * client script calls. ProcessRequest_qty combines item prices, the session-cached balance table
 * and unit rows into eight strings. The other methods look up item ids, units and end dates
 * through DB.fun or DataProvider. Each page method runs its own permission check, because page
 * methods do not go through Page_Load.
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


public partial class pages_add_bill : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack && !IsCallback)
        {
            // A t of "1", or no t at all, requires bill_s; any other value requires bill_p.
            if (Request.QueryString["t"] != null)
            {
                if (Request.QueryString["t"] == "1")
                    VerifyPermission(class_permision.bill_s);
                else
                    VerifyPermission(class_permision.bill_p);

            }
            else
                VerifyPermission(class_permision.bill_s);

            if(!pageView) Response.Redirect("../Account/Login.aspx?url="+Server.UrlEncode(Request.Url.AbsoluteUri));
        }
    }

    /// <summary>
    /// Clears the mobile flag; for mobile browsers it then sets the flag to "1" and picks
    /// Main2.Master, which has to happen in PreInit.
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

    #region Json
    /// <summary>
    /// Returns, in order: the price for tr_type_, the first positive balance in the chosen unit,
    /// the type-2 price, the tax, the sum of all balance rows in that unit, the first row's date, a
    /// text listing of the rows, and the unit barcode. Returns null when the permission check
    /// fails.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_, string curr_name_,string tr_type_,Boolean is_back_,string branch_id_,string b_tr_id,string item_date_,bool end_date_flag)
    {
        // A tr_type_ of "1" needs bill_s and anything else needs bill_p, matching the t rule in
        // Page_Load.
        if (!get_permissions(tr_type_ == "1" ? class_permision.bill_s : class_permision.bill_p)[0]) return null;
        DB.fun db = ControlBase.define_db2();
        long item_id_value;
        // A non-numeric item_id_ becomes "0", so only digits are put into the SQL text and the
        // DataTable filter.
        string item_id_sql = long.TryParse(item_id_, out item_id_value) ? item_id_value.ToString() : "0";
        // Doubling the quotes keeps a unit name that contains an apostrophe inside its SQL
        // literal; a null name becomes empty.
        string unit_name_sql = (unit_name_ ?? "").Replace("'", "''");
       
        // b_tr_id is passed only when is_back_ is true and "0" otherwise; int.Parse throws on a
        // non-numeric tr_type_.
        double item_price = db.get_item_price(item_id_, curr_name_, int.Parse(tr_type_), is_back_, is_back_ ? b_tr_id : "0", int.Parse(tr_type_), unit_name_);
    
        double item_qty = 0;
        double item_qty_average = 0;
        string item_qty_date = "";
        string current_dates = "";
        // Every stored quantity below is divided by this u_val: 24 stored with a u_val of 12
        // reports 2.
        double unit_value = double.Parse(db.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + item_id_sql + " and b.name='" + unit_name_sql + "' " ));
        // If no table is cached in session, both quantities stay 0 and both date strings stay
        // empty.
        System.Data.DataTable dt = System.Web.HttpContext.Current.Session["item_balance"] as System.Data.DataTable;
        if (dt != null)
        {
            System.Data.DataRow[] rows = null;
            // The filter compares item_name with the numeric id, as in "item_name=5 and br_id=2";
            // int.Parse throws on a non-numeric branch.
            rows = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, int.Parse(branch_id_)));
            foreach (System.Data.DataRow dr in rows)
            {
                // Only the first row with a positive quantity, in table order, is used; rows with
                // zero or negative quantities are skipped.
                if (double.Parse(dr["item_qty"].ToString()) > 0)
                {
                    item_qty = double.Parse(dr["item_qty"].ToString()) / unit_value;
                    item_qty_date = dr["item_date"] != DBNull.Value && dr["item_date"].ToString().Length > 0 ? Convert.ToDateTime(dr["item_date"]).ToString("yyyy-MM-dd") : "";
                    break;
                }
            }
            // The total adds every matching row, negatives included: rows of 24, -6 and 12 with a
            // u_val of 12 sum to 2.5.
            rows = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_sql, int.Parse(branch_id_)));
            foreach (System.Data.DataRow dr in rows)
            {
                item_qty_average += double.Parse(dr["item_qty"].ToString()) / unit_value;
                // Each entry is "\n(date)qty" and uses the raw stored quantity, not the quantity
                // divided by u_val.
                current_dates = current_dates + "\n(" + dr["item_date"].ToString() + ")" + dr["item_qty"].ToString();
            }
        }

        double item_price_purchase = 0;
        item_price_purchase = db.get_item_price(item_id_, curr_name_, 2, is_back_, is_back_ ? b_tr_id : "0", 2, unit_name_);

        // -1 means tax is off; when conf "18" is "1" but def_tax does not parse, TryParse sets the
        // value to 0, not -1.
        double item_tax = -1;
        if (db.get_sys_conf("18") == "1")
            double.TryParse(db.def_tax, out item_tax);



        string barcode = db.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id=" + item_id_sql + " and b.name='" + unit_name_sql + "'");
        return new string[] { item_price.ToString(),item_qty.ToString(), item_price_purchase.ToString() ,item_tax.ToString(), item_qty_average.ToString(), item_qty_date,current_dates,barcode};
    }

    /// <summary>
    /// Looks up an item name with get_item_id for the company stored in session comp_id; returns
    /// null for an empty name, when both bill permissions are missing, or when read_user_info
    /// fails.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        if (item_name_ == null || item_name_.Length == 0) return null;
        // Either bill permission is enough here, whereas ProcessRequest_qty needs the one that
        // matches tr_type_.
        if (!get_permissions(class_permision.bill_s)[0] && !get_permissions(class_permision.bill_p)[0]) return null;
        if (!read_user_info()) return null;
        DB.fun db = ControlBase.define_db2();

       string[] item_id= db.get_item_id(item_name_, System.Web.HttpContext.Current.Session["comp_id"].ToString());
       if (item_id == null) return null;
       return item_id;
    }

    /// <summary>
    /// Passes the DataProvider unit list straight through once either bill permission holds.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_units(int item_id_)
    {
        if (!get_permissions(class_permision.bill_s)[0] && !get_permissions(class_permision.bill_p)[0]) return null;
        return DataProvider.GetUnits(item_id_);
    }

    [System.Web.Services.WebMethod]
    public static System.Collections.IEnumerable ProcessRequest_end_date(int br_id_, int item_id_)
    {
        if (!get_permissions(class_permision.bill_s)[0] && !get_permissions(class_permision.bill_p)[0]) return null;
        return DataProvider.GetEnd_date(br_id_, item_id_);
    }
    #endregion



    
}
