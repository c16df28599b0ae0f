/*
 * Code-behind for the balance-adjustment page, which hosts the adjustment editor and serves static
 * page methods for its item fields. First load is gated by the MODIFIED_BALANCE permission, and
 * PreInit swaps in the mobile master page for mobile browsers. ProcessRequest_item_id maps an item
 * name to its id within the session company. ProcessRequest_units and ProcessRequest_end_date hand
 * off to DataProvider. ProcessRequest_qty combines unit data from the database with the
 * item_balance table held in session, and returns cost, balances and barcode for one item, unit
 * and branch.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class pages_add_adj : PageBase
{

    protected userControls_adj_edit uc_test;
    

    protected void Page_Load(object sender, EventArgs e)
    {
        
        if (!IsPostBack)
        {
            VerifyPermission(TransType.MODIFIED_BALANCE);
            if (!pageView)
                this.Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }
        
    }



    protected void Page_PreInit(object sender, EventArgs e)
    {
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            this.MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }

 


 

    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_qty(string item_id_, string unit_name_,string curr_name_, string tr_type_, bool is_back_,string branch_id_, string item_date_, bool end_date_flag)
    {   
        DB.fun db_ = dortenor.ControlBase.define_db2();
        double cost_price = db_.get_item_cost(item_id_);
        double avalible_balance = 0;
        double all_balance = 0;
        string end_date_ = "";
        string items_af_dates_ = "";
        long item_id_num_;
        // A non-numeric item id becomes SQL NULL, so the unit queries below match no row for it;
        // quotes in the unit name are doubled for the same string literal.
        string item_id_sql_ = long.TryParse(item_id_, out item_id_num_) ? item_id_num_.ToString() : "NULL";
        string unit_name_sql_ = (unit_name_ ?? "").Replace("'", "''");
        // u_val_ divides every stored quantity below to express it in the chosen unit; the lookup
        // must return a number or double.Parse throws.
        double u_val_ = double.Parse(db_.excute_query("select a.u_val from unit_item a,units b where a.unit_id=b.id  and a.item_id=" + item_id_sql_ + " and b.name='" + unit_name_sql_ + "' "));
        // The balance table must already be in session. Rows are matched where item_name equals
        // the item id and br_id equals the branch, and both values are placed into the filter as
        // bare numbers.
        DataTable dt = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
        DataRow[] drr = null;
        
        drr = dt.Select(string.Format("item_name={0} and br_id={1}", item_id_,branch_id_));

        

        // With a date, only that date's rows are searched; otherwise the branch-wide rows selected
        // above are used. Either way the first row with a positive quantity gives the available
        // balance and its date: rows 0, 24, 36 with u_val 12 give 24/12 = 2.
        if (item_date_ != null && item_date_.Length != 0)
        {
            drr = dt.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}'", item_id_, branch_id_, item_date_));
            foreach (DataRow r_ in drr)
            {
                if (double.Parse(r_["item_qty"].ToString()) > 0)
                {
                    avalible_balance = double.Parse(r_["item_qty"].ToString()) / u_val_;
                    end_date_ = r_["item_date"] != null && r_["item_date"].ToString().Length != 0 ? Convert.ToDateTime(r_["item_date"]).ToString("yyyy-MM-dd") : "";
                    break;
                }
            }
        }
        else
        {
            

            foreach (DataRow r_ in drr)
            {
                if (double.Parse(r_["item_qty"].ToString()) > 0)
                {
                    avalible_balance = double.Parse(r_["item_qty"].ToString()) / u_val_;
                    end_date_ =  r_["item_date"]!=null && r_["item_date"].ToString().Length!=0? Convert.ToDateTime(r_["item_date"]).ToString("yyyy-MM-dd"):"";
                    break;
                }
            }
        }
        // The total sums every row for the item and branch, zero or negative included, so the rows
        // above give (0+24+36)/12 = 5. The date list keeps raw stored quantities, one "(date)qty"
        // per line, starting with a newline.
        drr = dt.Select(string.Format("item_name={0} and br_id={1}",item_id_,branch_id_));

        foreach (DataRow r_ in drr) {
            all_balance += double.Parse(r_["item_qty"].ToString()) / u_val_;
            items_af_dates_ = items_af_dates_ + "\n" + "(" + r_["item_date"] +")"+ r_["item_qty"] ;
        }





        // Barcode of the same item and unit pair; COALESCE turns a missing barcode into an empty
        // string.
        string barcode_ = db_.excute_query("select COALESCE(a.barcode,'') barcode from unit_item a,units b  where a.unit_id=b.id and a.item_id=" + item_id_sql_ + " and b.name='" + unit_name_sql_ + "'");

        // Positions are fixed: cost, available, total, end date, date list, barcode.
        return new string[] { cost_price.ToString(), avalible_balance.ToString(), all_balance.ToString(), end_date_, items_af_dates_, barcode_};

        }

    [System.Web.Services.WebMethod]
    public static string[] ProcessRequest_item_id(string item_name_)
    {
        // Returns null for an empty name or when no item matches; the lookup is scoped to the
        // session comp_id.
        if (item_name_ == null || item_name_.Length == 0)
            return null;
        DB.fun db_ = dortenor.ControlBase.define_db2();
        string[] r_ = db_.get_item_id(item_name_, (string) HttpContext.Current.Session["comp_id"]);
        if (r_ == null)
            return null;
        return r_;
    }

    



    [System.Web.Services.WebMethod]
    public static IEnumerable ProcessRequest_units(int item_id_)
    {
        return DataProvider.GetUnits(item_id_);
    }

    [System.Web.Services.WebMethod]
    public static IEnumerable ProcessRequest_end_date(int br_id_,int item_id_)
    {
        return DataProvider.GetEnd_date(br_id_,item_id_);
    }
}
