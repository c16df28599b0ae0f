/*
 * Edits one bill. Line items are staged per session and user in items_temp through a DevExpress
 * batch-edit grid, and on save they are copied into bills and bill_transactions. Page_Load reads
 * the type from query string t and the bill id from session, then either copies an existing bill's
 * lines into staging or clears staging for a new bill; reset_fields then sets the form defaults.
 * Client actions arrive through ASPxCallbackPanel1_Callback as string codes that route to save,
 * delete, print, totals and stock refresh, and grid edits arrive through ASPxGridView1_BatchUpdate
 * after ASPxGridView1_RowValidating. Methods share state through session keys: tr_type, bill_tr_id
 * (open bill), b_tr_id (source bill linked by callback 6), p_tr_id (last saved bill, used for
 * printing), item_balance and param_N copies of sys_conf rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using dortenor;
using System.Data;
using System.Collections.Specialized;
using DevExpress.Web.Data;
using System.ComponentModel;
using System.Data.SqlTypes;
using Microsoft.AspNet.Identity;
using System.Web.Profile;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using ASP;
using System.Threading;
using Newtonsoft.Json;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using QRCoder;
using System.Drawing;
using System.Xml;



public partial class userControls_bill_edit : dortenor.ControlBase
{
    /// <summary>
    /// Per-request copies of session values, filled by get_user_info. The initializers only hold
    /// until that method runs, and most SQL strings in this class format these values straight into
    /// their text.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    private string br_id = "0";
    /// <summary>
    /// Typed access to the running application object, cast from the current HttpContext; the cast
    /// throws if the application is of another type.
    /// </summary>
    protected global_asax ApplicationInstance
    {
        get
        {
            return (global_asax)this.Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Typed access to the profile of the current request; the cast throws if the configured
    /// profile is not DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }
    /// <summary>
    /// Handlers call this before building queries. It lets the base class refresh session info
    /// first and only then copies the three ids. A missing session key makes ToString throw a
    /// NullReferenceException.
    /// </summary>
    private void get_user_info()
    {

        base.reset_sessions_info();
        comp_id = base.Session["comp_id"].ToString();
        user_id = base.Session["user_id"].ToString();
        br_id = base.Session["br_id"].ToString();
    }
    /// <summary>
    /// Binds the item_id combo column to SqlDataSource_items, showing name and storing item_id as
    /// an int. Nothing in this class calls it.
    /// </summary>
    private void bind_items()
    {
        GridViewDataComboBoxColumn c =
        (GridViewDataComboBoxColumn)ASPxGridView1.Columns["item_id"];
        c.PropertiesComboBox.DataSource = SqlDataSource_items;
        c.PropertiesComboBox.TextField = "name";
        c.PropertiesComboBox.ValueField = "item_id";
        c.PropertiesComboBox.ValueType = typeof(int);
    }
    protected void Page_Init(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Reloads sys_conf synchronously so that param_15 and param_16 are in session before they are
    /// read. When param_15 is "0", the price and total columns are read-only. param_16 "0" hides
    /// paid_amount and "1" shows it; any other value leaves its visibility as it was. Either key
    /// still missing after get_params makes ToString throw.
    /// </summary>
    private void check_item_price_edit()
    {
        get_params();
        if (Session["param_15"].ToString() == "0")
        {

            ((GridViewDataColumn)ASPxGridView1.Columns["item_price"]).ReadOnly = true;
            ((GridViewDataColumn)ASPxGridView1.Columns["item_total"]).ReadOnly = true;

        }
        if (Session["param_16"].ToString() == "0")
        {

            this.ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;

        }
        else if (Session["param_16"].ToString() == "1")
        {
            this.ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = true;

        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        // get_user_info runs on every request, callbacks included. The block that follows runs
        // only on the first plain GET, when there is neither a postback nor a callback.
        get_user_info(); if (!IsPostBack && !Page.IsCallback)
        {
            get_user_info(); if (Session["mobile"] != null) ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;
            // "0" means no source bill is linked. reset_fields, update_item_qty and bill_save all
            // test b_tr_id against "0", so it must be reset on a fresh load.
            Session["b_tr_id"] = "0";
            // A t value different from the stored tr_type drops the open bill id, so a bill kept
            // in session is not reopened under the other type.
            if (Session["tr_type"] != null && (Session["tr_type"].ToString() != Request.QueryString["t"]))
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }
            // Only the presence of id is tested; its value is never read. bill_tr_id is cleared
            // here, so the check below fails and the new-bill branch runs.
            if (Request.QueryString["id"] != null)
            {
                Session["bill_tr_id"] = "";
                Session["tr_type"] = Request.QueryString["t"];
            }

            // This synchronous call is the one that guarantees param_15 and param_16.
            // get_params_thread then reloads the same rows in the background without being
            // awaited.
            check_item_price_edit();

            get_params_thread();
            // Existing-bill branch. It copies the bill's stored lines into items_temp, binds the
            // form for the current type, and pushes the document number and bill id into hidden
            // fields for client script.
            if (Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != ""
                && Session["tr_type"] != null && Session["bill_tr_id"].ToString().Length > 0)
            {
                tr_id.Text = Session["bill_tr_id"].ToString();
                // Session["session_id"] must already be set, because the staging rows are keyed by
                // it and ToString throws on null.
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id, tr_id.Text);
                SqlDataSource1.SelectParameters["tr_type"].DefaultValue = Session["tr_type"].ToString();
                this.ASPxFormLayout1.DataBind();
                hf_tr_id.Set("cbVal", doc_ref_no.Text);
                hf_b_tr_id.Set("cbVal", tr_id.Text);
                check_permissions();
                reset_fields(false);

                // paid_amount is hidden when an existing bill is opened, whatever param_16 says.
                this.ASPxFormLayout1.FindItemOrGroupByName("paid_amount").Visible = false;

            }
            else
            {
                Session["bill_tr_id"] = "";
                hf_tr_id.Set("cbVal", null);
                hf_b_tr_id.Set("cbVal", null);
                // With t present, tr_type is updated and the permission follows it. Without t, the
                // bill_s permission is checked and tr_type keeps whatever session already had.
                if (Request.QueryString["t"] != null) { Session["tr_type"] = Request.QueryString["t"]; check_permissions(); }
                else
                    VerifyPermission(class_permision.bill_s);

                // New bill: staging rows for this user and session are deleted before binding.
                // reset_fields(true) then assigns the next document number and the default values.
                reset_table();
                ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            // Runs synchronously despite its name. It fills Session["item_balance"], which
            // RowValidating later filters when it checks quantities.
            item_qty_thread();
            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1")
                this.Page.Title = "فاتورة بيع";
            else if (Session["tr_type"] != null && Session["tr_type"].ToString() == "2")
                this.Page.Title = "فاتورة شراء";
            // sys_conf 25 set to "1" reveals a per-line date column: e_date for type 2 and
            // item_date for type 1. The else belongs to the inner if, so when 25 is off neither
            // column is touched.
            if (get_sys_conf("25") == "1")
                if (Session["tr_type"] != null && Session["tr_type"].ToString() == "2")
                    ASPxGridView1.Columns["e_date"].Visible = true;
                else if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1")
                    ASPxGridView1.Columns["item_date"].Visible = true;




        }
        // Runs on every request once tr_type is known, postbacks and callbacks included;
        // check_permissions itself returns early during grid callbacks.
        if (Session["tr_type"] != null) check_permissions();



    }
    /// <summary>
    /// Starts get_params on a new thread and returns without waiting. Its session writes land
    /// whenever the thread finishes, so code that needs a parameter right away calls get_params
    /// directly, as several methods do when a key is null.
    /// </summary>
    private void get_params_thread()
    {
        System.Threading.ThreadStart job = new System.Threading.ThreadStart(get_params);
        System.Threading.Thread thread = new System.Threading.Thread(job);
        thread.Start();

    }
    /// <summary>
    /// Last sys_conf table read by get_params; only get_params reads it.
    /// </summary>
    private DataTable dt_param;
    /// <summary>
    /// Reads all sys_conf rows with one query and copies ids 7, 13, 15, 16, 17, 18 and 25 into
    /// Session["param_N"]. An id with no row leaves any earlier session value in place, and a null
    /// table changes nothing.
    /// </summary>
    private void get_params()
    {
        DB.fun db = define_db();
        dt_param = db.Get_Data("select id,value_ from sys_conf");
        if (dt_param != null)
        {
            DataRow[] f = dt_param.Select("id = 7");
            if (f.Length > 0) Session["param_7"] = f[0]["value_"].ToString();
            f = dt_param.Select("id = 13");
            if (f.Length > 0) Session["param_13"] = f[0]["value_"].ToString();
            f = dt_param.Select("id = 15");
            if (f.Length > 0) Session["param_15"] = f[0]["value_"].ToString();
            f = dt_param.Select("id = 16");
            if (f.Length > 0) Session["param_16"] = f[0]["value_"].ToString();
            f = dt_param.Select("id = 17");
            if (f.Length > 0) Session["param_17"] = f[0]["value_"].ToString();
            f = dt_param.Select("id = 18");
            if (f.Length > 0) Session["param_18"] = f[0]["value_"].ToString();

            f = dt_param.Select("id = 25");
            if (f.Length > 0) Session["param_25"] = f[0]["value_"].ToString();

        }
    }
    /// <summary>
    /// Writes "Entering:Name#m:s:ms" or "Exiting:…" to the ASP.NET trace, but only when tracing is
    /// on. Frame 1 is the caller of this method. If the stack lookup fails, the method name is
    /// reported as undetermined instead of the error surfacing.
    /// </summary>
    void writeTrace(bool enteringFunction)
    {
        if (!this.Trace.IsEnabled) return;
        string currentMethod = "Undetermined method";
        string indicator = ((enteringFunction) ? "Entering" : "Exiting");
        try
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);
            currentMethod = sf.GetMethod().Name;
        }
        catch (Exception)
        {
            // Just informational, this shouldn't screw up the application
        }
        this.Trace.Write(indicator + ":" + currentMethod + "#" + DateTime.Now.Minute + ":" + DateTime.Now.Second + ":" + DateTime.Now.Millisecond);
    }
    /// <summary>
    /// Grid callbacks skip the check. tr_type "1" requires bill_s and any other value requires
    /// bill_p. Callers must make sure tr_type is set, since a null makes ToString throw.
    /// </summary>
    private void check_permissions()
    {

        if (ASPxGridView1.IsCallback) return;
        if (Session["tr_type"].ToString() == "1")
            VerifyPermission(class_permision.bill_s);
        else
            VerifyPermission(class_permision.bill_p);
    }

    /// <summary>
    /// Runs check_permissions on a background thread without waiting; nothing in this class calls
    /// it.
    /// </summary>
    private void check_permissions_thread()
    {
        System.Threading.ThreadStart job = new System.Threading.ThreadStart(check_permissions);
        System.Threading.Thread thread = new System.Threading.Thread(job);
        thread.Start();

    }

    private void item_qty_thread()
    {
        update_item_qty();

    }
    /// <summary>
    /// Chooses the bill id handed to update_item_qty_balance. It starts as the open bill, and a
    /// linked source bill in b_tr_id replaces it, in which case is_back follows the checkbox.
    /// Example: bill_tr_id "" and b_tr_id "42" with the box ticked passes 42 and is_back true.
    /// br_name must hold a numeric branch id, or int.Parse throws.
    /// </summary>
    private void update_item_qty()
    {
        DB.fun db = define_db();
        int b_tr_id = 0;
        bool is_back = false;
        if (Session["bill_tr_id"] != null && Session["bill_tr_id"].ToString() != "")
            b_tr_id = int.Parse(Session["bill_tr_id"].ToString());
        if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0")
        {
            b_tr_id = int.Parse(Session["b_tr_id"].ToString());
            if (chk_is_back.Checked) is_back = true;
        }
        // The returned table becomes Session["item_balance"]. RowValidating reads item_name,
        // br_id, item_qty and, with sys_conf 25, item_date from it.
        Session["item_balance"] = db.update_item_qty_balance(b_tr_id, 0, int.Parse(br_name.Value.ToString()),
            int.Parse(Session["tr_type"].ToString()), chk_is_back.Checked, is_back, Session["user_id"].ToString(), Session["session_id"].ToString(), get_sys_conf("25") == "1");


    }
    /// <summary>
    /// Fire-and-forget rebuild through recreate_items_calc. reset_fields starts it when param_13 is
    /// "1".
    /// </summary>
    private void update_items_calc_thread()
    {
        System.Threading.ThreadStart job = new System.Threading.ThreadStart(update_items_calc);
        System.Threading.Thread thread = new System.Threading.Thread(job);
        thread.Start();

    }
    /// <summary>
    /// Opens its own database helper, because it may run on the thread started above.
    /// </summary>
    private void update_items_calc()
    {
        DB.fun db = define_db();
        db.recreate_items_calc();

    }
    /// <summary>
    /// reset_fields passes !isNew, so true means an existing bill and false a new one. For an
    /// existing bill, add, delete and print follow the pageEdit, pageDelete and pageView rights,
    /// and sys_conf 18 "1" hides add and delete. For a new bill, delete and print are hidden and
    /// add follows pageAdd. hf_opt records the mode ("1" new, "2" edit), and bill_save reads it to
    /// choose insert or update.
    /// </summary>
    public void hide_controls(bool hide)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = hide;
        btn_print.ClientVisible = hide;
        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (hide) this.remarks.Focus();
        if (hide)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;
            if (get_sys_conf("18") == "1")
            {
                btn_add.ClientVisible = false;
                btn_delete.ClientVisible = false;
            }
        }
        else
            btn_add.ClientVisible = pageAdd;

        if (!hide)
        {
            hf_opt.Set("cbVal", "1");// new

        }
        else
        {
            hf_opt.Set("cbVal", "2");// edit

        }

    }
    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, and null stays null.
    /// Example: it's becomes it''s.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }
    /// <summary>
    /// Deletes this session's staging rows. The user filter goes through the database function
    /// check_user, so which rows match depends on that function as well as on session_id.
    /// </summary>
    private void reset_table()
    {


        DB.fun db = define_db();
        string query = string.Format(@"delete from items_temp where check_user(user_id,{0}) and session_id='{1}' ", user_id, Session["session_id"]);
        db.excute_query_update_del(query);



    }

    /// <summary>
    /// Builds, but does not run, an update of tr_p_temps for this user, session and p_id equal to
    /// tr_id. Only an empty or null remarks value is filled, so an existing remark is kept.
    /// </summary>
    private string update_p_remarks()
    {
        return string.Format(@"update tr_p_temps set remarks='{2}' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='{3}' ",
            user_id, Session["session_id"], sql_text(remarks.Text), sql_text(tr_id.Text));
    }




    /// <summary>
    /// Clears staging, then in one transaction deletes again and copies every bill_transactions
    /// line of tr_id_ into items_temp, tagged with this session and user. The staged price is
    /// cost_price+sls_u_price, the two columns bill_save writes into depending on type. The
    /// transaction result is not examined.
    /// </summary>
    private void get_temp_TRS(string session_id, string comp_id_, string user_id_, string tr_id_)
    {
        reset_table();
        DB.fun db = define_db();
        string query_1 = string.Format(@"delete from items_temp where  session_id='{1}' 
and check_user(user_id,{2}) ", tr_id_, session_id, user_id_);

        string query_2 = string.Format(@"
insert into items_temp(item_id,item_type_id,qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,session_id,user_id)
             select item_id,item_type_id,qty,qty_t,qty_pr,cost_price+sls_u_price,curr_id,remark,unit_id,u_val,
base_unit,tax_id,t_val,tax_type_id,discount_id,d_val,e_date,'{2}','{3}'
             from bill_transactions 
where bill_id={0}  ", tr_id_, comp_id_, session_id, user_id_);
        int result = db.ExecuteTransaction(new string[] { query_1, query_2 });

    }
    /// <summary>
    /// Loads parameters when param_17 is absent. "1" selects bill type 1 in ASPxRadioButtonList2
    /// and any other value selects 2.
    /// </summary>
    private void set_default_bill_type()
    {
        if (Session["param_17"] == null) get_params();

        if (Session["param_17"].ToString() == "1")
            this.ASPxRadioButtonList2.Value = 1;
        else
            this.ASPxRadioButtonList2.Value = 2;
    }
    /// <summary>
    /// Prepares the form for a new bill (isNew) or a reopened one, in a fixed order: staging and
    /// remarks first, then buttons and mode, defaults, bill type and title, the document number,
    /// and finally the optional background rebuild.
    /// </summary>
    private void reset_fields(bool isNew)
    {
        ((GridViewDataColumn)ASPxGridView1.Columns["selected"]).Visible = false;
        // For a new bill with a linked source bill and the return box ticked, items_temp is kept,
        // because it already holds the source lines. The selected column is shown so lines can be
        // unticked, and update_row deletes a line whose selected is "0". Otherwise staging is
        // cleared.
        if (isNew)
        {
            Session["bill_tr_id"] = "";
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0" &&
                chk_is_back.Checked)
            {
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");
                ((GridViewDataColumn)ASPxGridView1.Columns["selected"]).Visible = true;

            }
            else
            {
                reset_table();
            }

        }

        // Sets the button visibility and hf_opt; a new bill gets mode "1", a reopened one mode
        // "2".
        hide_controls(!isNew);
        DB.fun db = define_db();
        this.h_comp_id.Text = comp_id;
        // The default cash account name is the customer whose id is stored in sys_conf row 1,
        // falling back to customer -3. It is only set for a new bill whose fund name is still
        // empty.
        if (fund_name.Text.Length == 0)
        {
            if (isNew)
            {
                fund_name.Text = db.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
                if (fund_name.Text.Length == 0)
                    fund_name.Text = db.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);
            }
        }
        if (isNew)
        {
            // Dates, currency, branch and discount type keep any value already present; only a
            // null gets a default (today, currency 0, the session branch, discount type "1").
            date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
            due_date.Value = due_date.Value == null ? DateTime.Now.Date : due_date.Value;
            curr.Value = curr.Value == null ? 0 : curr.Value;
            amount.Text = "";
            if (Session["b_tr_id"] != null && Session["b_tr_id"].ToString() != "0" &&
                chk_is_back.Checked)
                remarks.Text = "مرتجع للفاتورة# " + hf_tr_id.Get("cbVal");
            else
            {
                remarks.Text = "";
                chk_is_back.Checked = false;
                cus_name.Value = "";
                set_default_bill_type();


            }

            // tr_id is emptied so that set_doc_no(true) below writes the next number into it.
            tr_id.Text = "";
            br_name.Value = br_name.Value == null ? br_id : br_name.Value;
            discount_type.Value = discount_type.Value == null ? "1" : discount_type.Value;
            discount.Text = "";
        }

        if (doc_ref_no.Text.ToString().Length == 0) doc_ref_no.Focus();
        // With no bill type selected, the default from param_17 is applied and tr_type is set to t
        // parsed as an int, or 1 when t is absent.
        if ((ASPxRadioButtonList2.Value) == null)
        {
            set_default_bill_type();
            if (Request.QueryString["t"] != null)
                Session["tr_type"] = int.Parse(Request.QueryString["t"]);
            else
                Session["tr_type"] = 1;
        }
        update_title();
        // The cash account field is visible only for bill type 1; callback "4" applies the same
        // rule.
        if (ASPxRadioButtonList2.Value.ToString() == "1")
            fund_name.ClientVisible = true;
        else
            fund_name.ClientVisible = false;
        // Only a new bill is renumbered; a reopened bill keeps the number bound from the database.
        if (isNew)    set_doc_no(isNew);
        if (Session["param_13"] == null) get_params();

        // param_13 "1" starts the background rebuild without waiting for it.
        if (Session["param_13"].ToString() == "1") update_items_calc_thread();

    }
    /// <summary>
    /// Fills cus_name with customers whose phone, account number and name, run together, contain
    /// the typed text. sql_search takes comp_id as {0} and the quoted filter as {1}. Example: the
    /// filter "ab" matches a customer named "Cabin".
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(
        object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db();

        get_user_info();
        if (comp_id == null) return;
        string query = string.Format(sql_search + " where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_text(e.Filter));
        DataTable dt_ = db.Get_Data(query);
        cus_name.DataSource = dt_;
        cus_name.DataBind();

    }
    /// <summary>
    /// Does nothing, so looking up a combo value by id triggers no query.
    /// </summary>
    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e) { }
    /// <summary>
    /// Loads every customer of the company into cus_name. Nothing in this class calls it.
    /// </summary>
    private void populate_search_data()
    {
        DB.fun db = define_db();
        var manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();

        if (comp_id == null) return;

        string query = string.Format(sql_search, comp_id);
        DataTable dt_ = db.Get_Data(query);
        cus_name.DataSource = dt_;
        cus_name.DataBind();




    }

    /// <summary>
    /// The next number is the highest numeric bill_no2 plus one, for this company and type.
    /// Example: existing numbers 7 and 12 give "13". If the query returns nothing, "1" is used.
    /// doc_ref_no always receives it, and tr_id receives it only when empty or when force_update is
    /// true.
    /// </summary>
    private void set_doc_no(bool force_update)
    {
        DB.fun db = define_db();
        string q = db.excute_query(
            "select max(COALESCE(bill_no2,0)::numeric)+1  from bills where comp_id={0} and tr_type={1}", comp_id, Session["tr_type"]);
        doc_ref_no.Text = (q != null && q.Length > 0 ? q : "1");
        if (tr_id.Text.Length == 0 || force_update)
            tr_id.Text = (q != null && q.Length > 0 ? q : "1");

    }

    /// <summary>
    /// Returns 0 without touching the database when item, unit, quantity or price is missing. Each
    /// prams index is the {n} placeholder of the same number in the query, and slots 8, 9, 14 and
    /// 15 are left unset. Quantity and price are made non-negative, so a quantity of -3 is stored
    /// as 3.
    /// </summary>
    private int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["item_id"] == null ||
           NewValues["unit_id"] == null ||
           NewValues["qty"] == null ||
            NewValues["item_price"] == null)
        {
            return 0;
        }
        DB.fun db = define_db();
        object[] prams = new object[16];
        prams[0] = NewValues["item_id"];
        prams[1] = NewValues["unit_id"];
        prams[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        prams[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        prams[4] = NewValues["remark"];
        prams[5] = NewValues["tax_id"];
        prams[6] = NewValues["item_total"];
        prams[7] = comp_id;
        prams[10] = user_id;
        prams[11] = Session["session_id"];
        prams[12] = curr.Value;
        // Only the date column for the current type is read: e_date for type 2, item_date for type
        // 1. It is formatted as yyyy-MM-dd, and an empty value becomes DBNull.
        if (Session["tr_type"].ToString() == "2")
            prams[13] = (NewValues["e_date"] == null || NewValues["e_date"].ToString().Length == 0) ? (object)DBNull.Value : Convert.ToDateTime(NewValues["e_date"]).ToString("yyyy-MM-dd");
        else if (Session["tr_type"].ToString() == "1")
            prams[13] = (NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0) ? (object)DBNull.Value : Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd");
        // The grid's unit value is a unit name, resolved through units. The stored price comes
        // from get_item_base_price(item, unit name, entered price), and tax from get_tax_value(tax
        // id, qty*price). qty, qty_t and qty_pr all start equal.
        string query =
                             @"insert into items_temp(item_id,item_type_id,qty,qty_t,price,curr_id,remark,unit_id,u_val,
base_unit,qty_pr,tax_id,t_val,tax_type_id,e_date,
user_id,session_id)
            values('{0}',(select item_type_id from items where id='{0}'),'{2}','{2}',
get_item_base_price({0},'{1}',{3})
,'{12}','{4}',(select id from units where name='{1}')
            ,(select u_val from unit_item where item_id='{0}' and unit_id=(select id from units where name='{1}')),
(select unit_id from items where id={0}),{2},{5},
get_tax_value({5},{2}*{3}),(select tax_type_id from tax where id={5}),{13},
{10},'{11}')";

        int result = db.excute_query_update_del(query, prams);
        // After a successful insert on a type 1 bill that is not a return, and with param_15 "1",
        // update_item_price is called with item, unit name, currency and price (slots 0, 1, 12 and
        // 3).
        if (result > 0)
            if (Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
            {
                if (Session["param_15"] == null) get_params();
                if (Session["param_15"].ToString() == "1")
                {
                    string query_u = @"select update_item_price({0},'{1}','{12}','{3}')";
                    db.excute_query_update_del(query_u, prams);
                }
            }
        return result;
    }
    /// <summary>
    /// Uses the same required-field rule as insert_row. The key Keys["id"] fills slot 16, which is
    /// matched against no_, and the selected value fills slot 17.
    /// </summary>
    private int update_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (NewValues["item_id"] == null ||
     NewValues["unit_id"] == null ||
     NewValues["qty"] == null ||
        NewValues["item_price"] == null)
        {
            return 0;
        }
        DB.fun db = define_db();
        object[] prams = new object[20];

        prams[0] = NewValues["item_id"];
        prams[1] = NewValues["unit_id"];
        prams[2] = Math.Abs(double.Parse(NewValues["qty"].ToString()));
        prams[3] = Math.Abs(double.Parse(NewValues["item_price"].ToString()));
        prams[4] = NewValues["remark"];
        prams[5] = (NewValues["tax_id"]);
        prams[6] = NewValues["item_total"];
        prams[7] = comp_id;
        prams[10] = user_id;
        prams[11] = Session["session_id"];
        prams[12] = curr.Value;

        prams[16] = Keys["id"];
        prams[17] = NewValues["selected"];
        if (Session["tr_type"].ToString() == "2")
            prams[18] = (NewValues["e_date"] == null || NewValues["e_date"].ToString().Length == 0) ? (object)DBNull.Value : Convert.ToDateTime(NewValues["e_date"]).ToString("yyyy-MM-dd");
        else if (Session["tr_type"].ToString() == "1")
            prams[18] = (NewValues["item_date"] == null || NewValues["item_date"].ToString().Length == 0) ? (object)DBNull.Value : Convert.ToDateTime(NewValues["item_date"]).ToString("yyyy-MM-dd");
        string query = "";
        // A line unticked on a return bill (selected "0") is deleted from staging rather than
        // updated.
        if (prams[17] != null && prams[17].ToString() == "0")
            query =
            @"delete from items_temp where no_='{16}' and session_id='{11}' 
and user_id={10};";
        else
            query =
                    @"update items_temp set item_id='{0}',
item_type_id=(select item_type_id from items where id='{0}'),unit_id=(select id from units where name='{1}'),qty={2},qty_t={2},qty_pr={2},
price=get_item_base_price({0},'{1}',{3})
,remark='{4}',
u_val=(select u_val from unit_item where item_id={0} 
and unit_id=(select id from units where name='{1}')
)
,curr_id={12},
tax_id={5},t_val=get_tax_value({5},{2}*{3})
,tax_type_id=(select tax_type_id from tax where id={5})
,e_date={18}

,user_id='{10}',session_id='{11}'

where no_='{16}' and session_id='{11}' and user_id={10};";
        int result = db.excute_query_update_del(query, prams);
        // On success, empty remarks on tr_p_temps are filled from the form. For a type 1 bill that
        // is not a return, update_item_price also runs; unlike insert_row, no param_15 check is
        // made here.
        if (result > 0)
        {
            string query_r = update_p_remarks();
            db.excute_query_update_del(query_r);
            string query_u =
                          @"select update_item_price({0},'{1}','{12}','{3}')";
            if (Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
                db.excute_query_update_del(query_u, prams);
        }
        return result;
    }
    /// <summary>
    /// Returns 0 when the key is missing. Otherwise it deletes the staging row whose no_ equals the
    /// row's id value, limited to this session and user.
    /// </summary>
    private int delete_row(OrderedDictionary NewValues, OrderedDictionary Keys)
    {
        if (Keys["id"] == null)
        {
            return 0;
        }
        DB.fun db = define_db();
        object[] prams = new object[13];
        prams[10] = user_id;
        prams[11] = Session["session_id"];
        prams[12] = NewValues["id"];
        string query = string.Format(
                      @"delete from  items_temp  where no_='{12}' and session_id='{11}'
        and user_id={10};", prams);
        int result = db.excute_query_update_del(query);
        return result;
    }

    /// <summary>
    /// Rebinding makes the grid reread staging and recompute its summaries, which the totals
    /// methods read.
    /// </summary>
    private void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }



    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Only changes the add button's text to "focus".
    /// </summary>
    public void ListnerMethod(string message)
    {
        this.btn_add.Text = "focus";

    }
    /// <summary>
    /// Depth-first search. FindControl on parent is tried first, then each child in order
    /// recursively; the first match is returned, or null when nothing matches.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control current = parent.FindControl(id);

        if (current == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                current = FindControlDeep(parent.Controls[i], id);
                if (current != null)
                    break;
            }
        }
        return current;
    }
    /// <summary>
    /// Opens the account popup of the nested add_account control, prefilled with the typed name.
    /// The parent account is preset to "221" for type 2 and "123" otherwise. Every lookup relies on
    /// the nested ids shown, and any that is missing makes the next line throw.
    /// </summary>
    private void add_account_screen(string acc_name_add)
    {

        get_user_info();
        ASPxCallbackPanel cp = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel c1 = popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_with = c1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_with = c1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxButton ok_btn = c1.FindControl("btn_add") as ASPxButton;
        ASPxHiddenField hf = c1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id); popup.ShowOnPageLoad = true;
        acc_name_with.Text = acc_name_add;
        if (Session["tr_type"].ToString() == "2")
            acc_parent_with.Value = "221";
        else
            acc_parent_with.Value = "123";
        acc_parent_with.Focus();

    }
    /// <summary>
    /// Same pattern for the add_item control. An empty text returns without showing the popup.
    /// </summary>
    private void add_item_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0) return;
        ASPxCallbackPanel cp = add_item.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl popup = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel c1 = popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_with = c1.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent_with = c1.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf = c1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id); popup.ShowOnPageLoad = true;
        acc_name_with.Text = doc_ref_no_add;

        acc_parent_with.Focus();

    }

    /// <summary>
    /// Currency "0" needs no rate. For any other currency, the rate popup opens prefilled with the
    /// currency text and the bill date, with focus on the value box.
    /// </summary>
    private void add_currency_price()
    {
        if (curr.Value.ToString() == "0") return;
        ASPxCallbackPanel cp = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl popup = cp.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel c1 = popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_name_curr = c1.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox acc_date_curr = c1.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit acc_p = c1.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf = c1.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id); popup.ShowOnPageLoad = true;
        acc_name_curr.Text = curr.Text;
        acc_date_curr.Text = date_.Text;
        acc_p.Focus();

    }
    /// <summary>
    /// Rebinding after a delete refreshes rows and summary totals.
    /// </summary>
    protected void ASPxGridView1_RowDeleted(object sender, DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }




    /// <summary>
    /// A null tr_type or "1" gets the first pair of captions; any other type gets the second pair.
    /// </summary>
    private void update_title()
    {
        if (Session["tr_type"] == null || Session["tr_type"].ToString() == "1")
        {
            this.ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة بيع";
            this.ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "العميل";
        }
        else
        {
            this.ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "فاتورة شراء";

            this.ASPxFormLayout1.FindItemOrGroupByName("l_cus_name").Caption = "المورد";
        }
    }
    /// <summary>
    /// Writes currency and discount onto every staging row of this session and user. Discount type
    /// "0" passes the full discount to get_disc_value per row; other types first split it by row
    /// count. Example: discount 30 of type 1 over 3 rows passes 10 against each row's
    /// qty*price*u_val. The grid only refreshes when at least one row changed.
    /// </summary>
    private void update_doc_total(bool new_p_id)
    {
        DB.fun db = define_db();
        string query = "";
        double dic_ = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        query =
"update items_temp set  curr_id='{2}',discount_id='{3}',d_val=" + (discount_type.Value.ToString() == "0" ? "get_disc_value({3}, " + dic_ + ", (qty * price * u_val)::numeric)" : "get_disc_value({3}, " + dic_ + "/(select count(*)::numeric from items_temp where session_id='{0}' and user_id={1}), (qty * price * u_val)::numeric)") +
"   where session_id='{0}' and user_id={1}";
        if (db.excute_query_update_del(query, Session["session_id"], user_id, curr.Value, discount_type.Value) > 0)
        {

            refresh_gv();
        }
    }

    /// <summary>
    /// A new bill returns the textbox value. An open bill returns the cash account name of its
    /// first tr_p_temps row (lowest no_) for this session and user.
    /// </summary>
    public string get_fund_name()
    {
        if (Session["bill_tr_id"] == null || Session["bill_tr_id"].ToString().Length == 0)
            return fund_name.Text;
        DB.fun db = define_db();
        string query2 = string.Format(@"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id={0} and session_id='{1}' and user_id={2} order by no_ limit 1", Session["bill_tr_id"], Session["session_id"], user_id);
        return db.excute_query(query2);

    }
    /// <summary>
    /// Saves staging into bills and bill_transactions. reset true starts a blank bill afterwards,
    /// and false keeps the saved bill open.
    /// </summary>
    private void bill_save(bool reset)
    {
        DB.fun db = define_db();
        // A failed licence check redirects the callback and saves nothing.
        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        // An empty grid returns before any JS flag is set, so the client gets neither success nor
        // error.
        if (ASPxGridView1.VisibleRowCount == 0) return;
        // New bills only. A positive get_doc_tr_id_check2 abandons the save silently. A positive
        // get_bill_tr_id_check2 replaces doc_ref_no with a fresh number from set_doc_no.
        if (hf_opt.Get("cbVal").ToString() == "1")
        {
            if (db.get_doc_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, comp_id) > 0) return;
            if (db.get_bill_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), comp_id) > 0)
                set_doc_no(true);
        }
        // Slot n is placeholder {n} in the queries below. Slot 21 is the bill id: the open bill
        // for an update, a new sequence value for an insert.
        object[] prams = new object[30];
        prams[0] = tr_id.Text;
        // Amount is the net total; slot 13 is the tax total made positive and slot 15 the discount
        // from GetTotalSummaryValue3.
        prams[1] = GetTotalSummaryValue_total();
        prams[2] = this.remarks.Text;
        prams[3] = doc_ref_no.Text;
        prams[4] = date_.Text;
        prams[5] = due_date.Text;
        prams[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        prams[7] = fund_name.Text;
        prams[8] = Session["session_id"];
        prams[9] = user_id;
        prams[10] = comp_id;
        prams[11] = user_id;
        prams[12] = Session["tr_type"];
        prams[13] = Math.Abs(double.Parse(GetTotalSummaryValue2().ToString()));
        prams[14] = discount_type.Value;
        prams[15] = GetTotalSummaryValue3();
        prams[16] = cus_name.Value;
        prams[17] = curr.Value;
        prams[18] = br_name.Value;
        prams[19] = chk_is_back.Checked == true ? 1 : 0;
        prams[20] = chk_is_back.Checked == true && Session["b_tr_id"] != null &&
            Session["b_tr_id"].ToString().Length > 0 ? Session["b_tr_id"] : "0";
        prams[22] = cus_name.Text;
        // A customer value that is not a number becomes SQL null, unless the bill type is 2; the
        // callback has already resolved names to ids for type 2.
        if (!is_number(prams[16].ToString()) && ASPxRadioButtonList2.Value.ToString() != "2")
            prams[16] = System.Data.SqlTypes.SqlInt32.Null;
        prams[23] = cc_cus_id.Value;
        if (prams[23] == null)
        prams[23] = SqlBoolean.Null;
        int result = 0;
        // The update path needs edit mode, an open bill id and sys_conf 18 other than "1". Every
        // other case, including edit mode with 18 "1", takes the insert branch below.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["bill_tr_id"] != null &&
            Session["bill_tr_id"].ToString() != "" && get_sys_conf("18") != "1")
        {
            prams[21] = Session["bill_tr_id"];
            // Only bills whose xml_file is not longer than two characters are changed. Otherwise
            // result stays 0 and the client receives cp_error.
            if (db.excute_query("select count(*) from bills where id=" + prams[21] + " and length(xml_file)>2").Equals("0"))
            {
                // The header is updated, then all stored lines are deleted and re-inserted from
                // staging, with the three statements in one transaction. They only run when
                // pageEdit is true.
                string query = @"update bills set date_=date('{4}'),due_date=date('{5}')
,amount={1},discount_id={14},d_amount={15},tax_amount={13},cus_id={16},tran_status=2,bill_type={6},
bill_no2='{3}',remarks='{2}',curr_id={17},br_id={18},cash_id=(select id from customers where name='{7}' and comp_id='{10}'),
is_back={19},bill_no={20},user_id={11} ,param2='{22}',cc_cus_id={23}
where id={21}";

                string query2 = @"delete from bill_transactions where bill_id={21}";
                string query3 = "";
                // Type 2 writes the staged price into cost_price and other types into sls_u_price;
                // get_temp_TRS adds the two when loading back.
                if (Session["tr_type"].ToString() == "2")
                    query3 =
                   @"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ";
                else
                    query3 =
                  @"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ";
                if (pageEdit)
                    result = db.ExecuteTransaction(new string[] { query, query2, query3 }, prams);
            }

        }
        else
        {
            if (!pageAdd)
            {
                redirect_login(); return;
            }
            // The id comes from the sequence before the inserts, so the header and its lines share
            // it and it can be stored for printing.
            prams[21] = db.excute_query("select nextval('bills_id_seq')");
            string query =
 @"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,cus_id,tran_status,
bill_type,bill_no2,remarks,curr_id,br_id,cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,cc_cus_id,time_)
values({21},{12},date('{4}'),date('{5}'),{1},{14},{15},{13}
,{16},'2',{6},'{3}','{2}',{17},{18},(select id from customers where name='{7}' and comp_id='{10}')
,{19},{20},{10},{11},{11},'{22}',{23},to_char(current_timestamp, 'HH24:MI:SS'))";
            string query2 = "";
            if (Session["tr_type"].ToString() == "2")
                query2 =
               @"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,cost_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ";
            else
                query2 =
              @"insert into bill_transactions(bill_id,item_id,item_type_id,
qty,qty_t,qty_pr,sls_u_price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date)
select {21},item_id,item_type_id,
qty,qty_t,qty_pr,price,curr_id,remark,unit_id,u_val,base_unit,tax_id,t_val,discount_id,d_val,tax_type_id,e_date
 from items_temp where session_id='{8}' and user_id='{9}' ";
            result = db.ExecuteTransaction(new string[] { query, query2 }, prams);
        }
        // Success sets cp_bill_succ. With reset, the form starts a new bill but p_tr_id keeps the
        // saved id for printing. Without reset, the saved bill is reopened in edit mode.
        if (result > 0)
        {
            this.ASPxCallbackPanel1.JSProperties["cp_bill_succ"] = true;
            if (reset)
            {
                check_item_price_edit();
                Session["p_tr_id"] = prams[21];
                tr_id.Text = "";
                Session["b_tr_id"] = "0";
                hf_tr_id.Set("cbVal", null);
                ASPxFormLayout1.DataBind();
                reset_fields(true);
                item_qty_thread();

            }
            else
            {
                Session["bill_tr_id"] = prams[21];
                Session["p_tr_id"] = prams[21];
                tr_id.Text = Session["bill_tr_id"].ToString();
                this.ASPxFormLayout1.DataBind();
                reset_fields(false);

            }
            refresh_gv();
            // sys_conf 18 "1" exports a UBL XML. It stops early when the zatca_xml app setting is
            // "0", when the vat_config export_xml entry is "0", or when the bill's tax is zero.
            // The amount passed is total minus tax plus discount. Example: total 115, tax 15,
            // discount 5 gives 105. The currency code is fixed to SAR.
            if (get_sys_conf("18") == "1")
            {
                List<string> configs = File.ReadAllLines(MapPath("~/conf/") + "vat_config.txt").ToList();
                if (ConfigurationManager.AppSettings["zatca_xml"] == "0") return;
                XmlDocument doc2 = new XmlDocument();
                doc2.Load(MapPath("~/conf/") + "sample_ext.xml");
                ubl_xml ub2 = new ubl_xml();
                if (ub2.get_config(configs, "export_xml") == "0") return;
                string template = get_sys_conf("20");
                System.Data.DataTable dt_bill_ = db.get_bill_info_qr(comp_id, Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
                if (Convert.ToDouble(dt_bill_.Rows[0]["tax_amount"].ToString()) == 0)
                    return;
                invoice_item[] ii_ls = db.get_bill_info_items(comp_id, Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
                ub2.Create_ubl_simple(dt_bill_, template, dt_bill_.Rows[0]["comp_name"].ToString()
                    , dt_bill_.Rows[0]["tax_no"].ToString(), date_.Text, dt_bill_.Rows[0]["time_"].ToString()
                    , Guid.NewGuid().ToString(), "SAR", "1", configs
                    , "1", "cus1", decimal.Parse(dt_bill_.Rows[0]["d_amount"].ToString()),
                    decimal.Parse(dt_bill_.Rows[0]["tax_amount"].ToString()),
                    decimal.Parse(dt_bill_.Rows[0]["tax_per"].ToString()),
                    decimal.Parse(dt_bill_.Rows[0]["tot_amount"].ToString()) -
                    decimal.Parse(dt_bill_.Rows[0]["tax_amount"].ToString())
                    + decimal.Parse(dt_bill_.Rows[0]["d_amount"].ToString()), ii_ls,
                    MapPath("~/UploadFiles/"), doc2, db);
            }

        }
        else
            this.ASPxCallbackPanel1.JSProperties["cp_error"] = true;
        // Both success and error fall through to this redirect whenever a previous page was
        // recorded in Context.Items.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());

    }
    /// <summary>
    /// Checks the licence, a non-empty grid and pageDelete. The lines are deleted before the
    /// header, in one transaction, and both statements are limited to the company, the type and
    /// check_user on r_user_id. Only slots 0, 6, 9 and 10 appear in the queries. On success the
    /// form resets to a new bill.
    /// </summary>
    private void bill_delete()
    {
        DB.fun db = define_db();
        if (!db.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
            if (ASPxGridView1.VisibleRowCount == 0)
            return;
        if (!pageDelete)
        {
            redirect_login(); return;
        }
        object[] prams = new object[11];
        prams[0] = tr_id.Text;
        prams[1] = GetTotalSummaryValue();
        prams[2] = this.remarks.Text;
        prams[3] = doc_ref_no.Text;
        prams[4] = date_.Text;
        prams[5] = "-3";
        prams[6] = Session["tr_type"];
        prams[7] = fund_name.Text;
        prams[8] = Session["session_id"];
        prams[9] = user_id;
        prams[10] = comp_id;
        string query2 =
         @"delete from bill_transactions 
where bill_id in (select id from bills where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9}))
";
        string query =
       @"delete from bills 
where id={0} and comp_id='{10}'  and tr_type={6} and check_user(r_user_id,{9})
";
        int result = db.ExecuteTransaction(new string[] { query2, query }, prams);

        if (result > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }

    /// <summary>
    /// Takes the fund name that client script stored in hf, since the textbox value is restored
    /// from there on callbacks.
    /// </summary>
    private void restore_fund_name()
    {
        if (hf.Contains("cbVal") && hf.Get("cbVal") != null) this.fund_name.Text = hf.Get("cbVal").ToString();

    }
    /// <summary>
    /// Saves without reset, so reset_fields(false) leaves hf_opt at "2" and tr_type's bill open.
    /// p_tr_id is then set from tr_id, which holds the saved bill id.
    /// </summary>
    private void print_bill()
    {
        bill_save(false);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;
        print_bill_a4_thr();
    }
    /// <summary>
    /// Saves with reset. A successful save sets hf_opt to "1" through reset_fields(true), so the
    /// override is skipped and p_tr_id keeps the id bill_save stored.
    /// </summary>
    private void print_bill2()
    {
        bill_save(true);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["p_tr_id"] = tr_id.Text;
        print_bill_a4_thr();
    }
    /// <summary>
    /// Relies on p_tr_id from the last save. With sys_conf 18 "1", generate_qr bytes are
    /// base64-encoded, drawn as a QR at error level Q and 20 pixels per module, and saved as a PNG.
    /// A half-size copy then overwrites the same file, and the session keeps the path. sys_conf 10
    /// picks the output: "0" client redirect, "2" JSON, "1" receipt printer.
    /// </summary>
    private void print_bill_a4_thr()
    {
        if (get_sys_conf("18") == "1")
        {
            DB.fun db = define_db();

            byte[] qr_bytes = db.generate_qr(comp_id, Session["p_tr_id"].ToString(), Session["tr_type"].ToString());
            Session["qr_code"] = Convert.ToBase64String(qr_bytes);
        
        QRCodeGenerator qrGenerator = new QRCodeGenerator();
      
        QRCodeData qrCodeData = qrGenerator.CreateQrCode(Session["qr_code"].ToString(), QRCodeGenerator.ECCLevel.Q);
        QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
        
        Bitmap qrCodeImage = qrCode.GetGraphic(20);
        qrCodeImage.Save(MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_" + "bill.png"));
        Session["qr_code"] = MapPath("~/UploadFiles/" + Session["p_tr_id"].ToString() + "_" + Session["tr_type"] + "_" + "bill.png");
           
            Bitmap qrhalf = new System.Drawing.Bitmap(qrCodeImage, new System.Drawing.Size(qrCodeImage.Width / 2, qrCodeImage.Height / 2));
            qrhalf.Save(Session["qr_code"].ToString());
            qrhalf.Dispose(); qrCodeImage.Dispose(); qrCode.Dispose(); qrCodeData.Dispose(); qrGenerator.Dispose();

        }
        else
            Session["qr_code"] = null;
        if (get_sys_conf("10") == "0")
        {
            this.ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
            this.ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_bill.aspx";

        }
        else if (get_sys_conf("10") == "2")
        {
            fill_bill_json();
        }
        else if (get_sys_conf("10") == "1")
        {
            string thr_printer = get_sys_conf("9");

            if (thr_printer.Length > 0)
            {
                // The printer receives "0" in place of a path when there is no QR image.
                if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
                    Session["qr_code"] = "0";
                Printer.ReceiptPrint report = new Printer.ReceiptPrint();
                report.Print(thr_printer, Session["p_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), Session["comp_id"].ToString(),
                   Session["qr_code"].ToString(), MapPath("~/UploadFiles/"));
            }
        }
    }

    /// <summary>
    /// Builds a json_bill from get_bill_info2 (header) and get_bill_info (lines, columns f2 to
    /// f15), then stores it in thr_bills for the client to fetch. Row 0 of the line table is read
    /// whenever the header table has rows. Any exception is logged with the partial object and is
    /// not rethrown, so the client then gets no print flags.
    /// </summary>
    private void fill_bill_json()
    {
        if (get_sys_conf("18") == "0" || Session["qr_code"] == null)
            Session["qr_code"] = "0";
        DB.fun db = define_db();
        json_bill json_ = new json_bill();
       
        try
        {
        DataTable dt_bill_ = db.get_bill_info2(Session["p_tr_id"].ToString());
        DataTable dt_items_ = db.get_bill_info(Session["p_tr_id"].ToString());

        if (dt_bill_.Rows.Count > 0)
        {
            json_.bill_no = dt_items_.Rows[0]["f2"].ToString();
            json_.bill_date = dt_items_.Rows[0]["f3"].ToString();
            json_.cus_name = dt_items_.Rows[0]["f4"].ToString();
            json_.bill_time = dt_bill_.Rows[0]["time_"].ToString();
            json_.bill_pro = (dt_bill_.Rows[0]["f5"].ToString() == "1" ? "مرتجع#" : "") + dt_bill_.Rows[0]["f7"].ToString() + "#" + dt_items_.Rows[0]["f11"].ToString();
            DataTable dt_comp = db.header_info(comp_id);

            if (dt_comp.Rows.Count > 0)
            {
                byte[] data_ = dt_comp.Rows[0]["logo"] as byte[];
                if (data_ != null)
                    json_.logo = Convert.ToBase64String(data_);
                json_.name = dt_comp.Rows[0]["name"].ToString();
                json_.address = dt_comp.Rows[0]["address"].ToString();
                json_.gsm = dt_comp.Rows[0]["gsm"].ToString();
                json_.tax_no = dt_comp.Rows[0]["tax_no"].ToString();
            }
            // A QR path sets the simplified tax invoice title and reduces qr to the file name; "0"
            // is passed through unchanged.
            if (Session["qr_code"] != null)
            {
                json_.qr = Session["qr_code"].ToString();
                if (Session["qr_code"].ToString() != "0")
                {
                    json_.title = "فاتورة ضريبية مبسطة";
                    json_.qr = Path.GetFileName(json_.qr);
                }
                json_.tr_type = Session["tr_type"].ToString();
            }

            string bill_detailes;
            for (int i = 0; i < dt_items_.Rows.Count; i++)
            {
                // A line's text is f13 followed by a space, then f5 and f15; f13 is left out when
                // it is null or ".".
                bill_detailes = (dt_items_.Rows[i]["f13"] == null || dt_items_.Rows[i]["f13"].ToString() == "." ?
                    "" : dt_items_.Rows[i]["f13"].ToString() + " ") + dt_items_.Rows[i]["f5"].ToString()
                    + dt_items_.Rows[i]["f15"].ToString();

                decimal net_qty = Convert.ToDecimal(dt_items_.Rows[i]["f7"].ToString());
                decimal total_qty_price = Convert.ToDecimal(dt_items_.Rows[i]["f14"].ToString());

                decimal untiStdPrice = Convert.ToDecimal(dt_items_.Rows[i]["f6"].ToString());
                json_.items.Add(new invoice_item("", bill_detailes, "", net_qty, total_qty_price, untiStdPrice, 0, 0));

            }

            if (dt_bill_.Rows.Count > 0)
            {
                json_.amount = dt_bill_.Rows[0]["amount"].ToString();
                json_.d_amount = dt_bill_.Rows[0]["d_amount"].ToString();

                json_.tax_amount = dt_bill_.Rows[0]["tax_amount"].ToString();
                json_.total = dt_bill_.Rows[0]["total"].ToString();
                json_.remarks = db.thermal_remarks;
            }
            string json_data = JsonConvert.SerializeObject(json_);

            byte[] random_bytes = new byte[4];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(random_bytes);
            // Masking with int.MaxValue clears the sign bit, so the file name is between 0 and
            // 2147483647.
            int randomNumber = BitConverter.ToInt32(random_bytes, 0) & int.MaxValue;
            // Any previous print row for this user and session is deleted first, so at most one is
            // kept per session.
            db.excute_query_update_del(string.Format(@"delete from thr_bills 
where user_id={0} and session_id='{1}'", user_id, Session["session_id"].ToString()));
            db.excute_query_update_del(string.Format(@"insert into thr_bills(user_id,session_id,json_,file_name) 
values({0},'{1}','{2}',{3}) ", user_id, Session["session_id"].ToString(), sql_text(json_data), randomNumber));

            this.ASPxCallbackPanel1.JSProperties["cp_print_file"] = randomNumber;
            this.ASPxCallbackPanel1.JSProperties["cp_print_thr"] = true;
        }
        }
        catch (Exception ex)
        {
            db.insert_log("fill_bill_json_err=" + ex.Message + ":" + ex.InnerException+":"+json_);
        }
    }
    /// <summary>
    /// Dispatches on the callback parameter. "-200" sets edit-mode buttons, "-300" rebinds an open
    /// bill, "1" saves, "-1" deletes, "2" and "3" update totals, "4" toggles the cash field, "5"
    /// and "13" save then print, "6" starts a bill from the current one, "7" refreshes stock, "10"
    /// commits grid edits, and "11" and "12" recompute change. Any other text is treated as an item
    /// name.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
    {

        get_user_info();

        restore_fund_name();
        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
            }
            else  if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);

            }
            else if (e.Parameter.ToString().Equals("1"))
            {
                // Save is blocked until the currency has a rate for the bill date; the popup opens
                // instead.
                if (curr.Value.ToString() != "0" && check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    add_currency_price();
                    return;
                }
                // For bill type 2, a typed customer name is resolved. An unknown name opens the
                // add-account popup and stops the save; a known one is replaced by its id.
                if (ASPxRadioButtonList2.Value.ToString() == "2" && !is_number(cus_name.Value.ToString()))
                {


                    if (check_cus_exist(cus_name.Text, comp_id) == 0)
                    {
                        add_account_screen(cus_name.Text);
                        return;

                    }
                    else
                        cus_name.Value = get_cus_id(cus_name.Value.ToString(), comp_id);
                }
                bill_save(true);
                // sys_conf 19 "1" prints right after saving, using the p_tr_id that bill_save
                // stored.
                if (get_sys_conf("19") == "1")
                    print_bill_a4_thr();
            }
            else if (e.Parameter.ToString().Equals("-1"))
            {
                bill_delete();
            }
            else if (e.Parameter.ToString().Equals("2"))
            {

                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("3"))
            {
                if (hf.Get("cbVal") == null)
                {

                    return;
                }
                fund_name.Text = hf.Get("cbVal").ToString();
                update_doc_total(false);
            }
            else if (e.Parameter.ToString().Equals("4"))
            {
                if (this.ASPxRadioButtonList2.Value.ToString() == "1")
                    fund_name.ClientVisible = true;
                else
                    fund_name.ClientVisible = false;

            }
            else if (e.Parameter.ToString().Equals("5"))
            {
                print_bill();
            }
            else if (e.Parameter.ToString().Equals("13"))
            {
                print_bill2();
            }
            else if (e.Parameter.ToString().Equals("6"))
            {
                // Links the open bill as source bill. reset_fields(true) keeps its staged lines
                // only when the return box is ticked; the dates are then forced to today.
                Session["b_tr_id"] = Session["bill_tr_id"];
                hf_b_tr_id.Set("cbVal", Session["bill_tr_id"].ToString());
                reset_fields(true);
                date_.Value = DateTime.Now.Date;
                due_date.Value = DateTime.Now.Date;
                item_qty_thread();
            }
            else if (e.Parameter.ToString().Equals("7"))
            {

                item_qty_thread();

            }
            else if (e.Parameter.ToString().Equals("10"))
            {

                ASPxGridView1.UpdateEdit();

            }
            else if (e.Parameter.ToString().Equals("11"))
            {
                // Discounts are recomputed only when client script flagged a change in hf_change.
                if (hf_change.Contains("cbVal") && hf_change.Get("cbVal").ToString() == "1")
                    update_doc_total(false);
                update_reset_amount();

            }
            else if (e.Parameter.ToString().Equals("12"))
            {

                update_reset_amount();
            }
            else
            {
                // A text that is not numeric and names no existing item opens the add-item popup;
                // a numeric parameter without a case does nothing.
                if (!is_number(e.Parameter.ToString()) && check_item_exist(e.Parameter.ToString(), comp_id) == 0)
                {
                    add_item_screen(e.Parameter.ToString());
                    return;

                }

            }


        }
    }

    /// <summary>
    /// Shows the change due as paid minus net total. Example: paid 100, total 87.5 shows 12.5. A
    /// shortfall shows an error, and an exact match or a zero total clears the label. A non-numeric
    /// paid amount makes double.Parse throw.
    /// </summary>
    private void update_reset_amount()
    {
        if (p_amount.Text.Length == 0)
        { label_error.Text = ""; return; }
        double bill_total = GetTotalSummaryValue_total();
        double n_amount = double.Parse(p_amount.Text) - bill_total;
        if (n_amount < 0)
        {
            label_error.Text = "المبلغ المدفوع أقل من قيمة الفاتورة";
            return;
        }
        else if (n_amount == 0 || bill_total == 0)
        {
            label_error.Text = "";
            return;
        }
        label_error.Text = "الباقي : " + n_amount;
    }

    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {


    }
    /// <summary>
    /// Cancels the event and the grid's edit mode together; nothing in this class calls it.
    /// </summary>
    protected void CancelEditing(CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }

    /// <summary>
    /// Deletes run first. If validation has flagged cpHasErrors, inserts and updates are skipped,
    /// although the deletes have already been applied. A successful insert moves to the last page,
    /// where new rows appear. e.Handled stops the grid from running its own data-source commands.
    /// Stock balances are recomputed afterwards.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        restore_fund_name();

        DB.fun db = define_db();
        ASPxGridView gridView = sender as ASPxGridView;
        int result = 0;
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
        {
            result = delete_row(values.Values, values.Keys);
            gridView.JSProperties["cpHasChnage"] = true;
        }
        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"])
        {
            gridView.JSProperties["cpHasErrors"] = true;
            e.Handled = true;
            return;
        }

        foreach (ASPxDataInsertValues values in e.InsertValues)
        {
            result = insert_row(values.NewValues);
            if (result > 0)
                ASPxGridView1.PageIndex = ASPxGridView1.PageCount - 1;
            gridView.JSProperties["cpHasChnage"] = true;
        }
        foreach (ASPxDataUpdateValues values in e.UpdateValues)
        {
            result = update_row(values.NewValues, values.Keys);
            gridView.JSProperties["cpHasChnage"] = true;

        }

        e.Handled = true;
        item_qty_thread();
    }

    protected void OnInit_unit(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only integer values rebind the combo; null or other text leaves it unchanged.
    /// </summary>
    protected void OnItemRequestedByValue(object source, ListEditItemRequestedByValueEventArgs e)
    {
        if (e.Value == null) return;

        int i = 0;
        if (!int.TryParse(e.Value.ToString(), out i)) return;
        ASPxComboBox comboBox = source as ASPxComboBox;
        comboBox.DataBind();
    }
    /// <summary>
    /// Two modes are driven by hidden fields. A numeric h_item_id loads that item's units and
    /// resets the field to "-1". Otherwise a cpVal such as "-1|15|Box" looks up a price from
    /// values[1] and values[2] and returns it as cpPrice, with cpQty and the hint fixed to 10.
    /// </summary>
    protected void OnItemsRequestedByFilterConditionX(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        ASPxComboBox comboBox = source as ASPxComboBox;
        int item_id = this.GetCurrentItemId();
        string param = this.GetCurrentParam();
        if (item_id != -1)
        {
            h_item_id.Set("cbVal", "-1");
            SqlDataSource_units.SelectParameters["item_id"].DefaultValue = item_id.ToString();
            comboBox.DataSource = SqlDataSource_units;
            comboBox.DataBind();
            return;
        }
        if (param.Length > 0 && param.Contains("|"))
        {
            hf.Set("cbVal", "-1");
            string[] values = param.Split('|');
            if (values[0] == "-1")
            {
                if (values.Length > 2)
                {
                    DB.fun db = define_db();
                    if (Session["b_tr_id"] == null) Session["b_tr_id"] = "0";
                    double price = db.get_item_price(values[1], curr.Value.ToString(),int.Parse(Session["tr_type"].ToString()), chk_is_back.Checked,
                        Session["b_tr_id"].ToString(), int.Parse(Session["tr_type"].ToString()), values[2]);
                    double qty = 10;
                    comboBox.JSProperties["cpPrice"] = price;
                    comboBox.JSProperties["cpQty"] = qty;
                    ASPxHint1.Content = qty.ToString();
                    ASPxHint1.TargetSelector = "qty";
                }
            }
            return;
        }
    }
    /// <summary>
    /// Returns -1 when the hidden value is missing or not numeric, which makes the caller skip unit
    /// loading.
    /// </summary>
    private int GetCurrentItemId()
    {
        object v = null;
        if (h_item_id.TryGet("cbVal", out v))
        {
            if (is_number(v.ToString()))
                return System.Convert.ToInt32(v);
            else
                return -1;

        }
        else
            return -1;
    }
    /// <summary>
    /// An absent cpVal gives an empty string, so the caller's "|" test fails and it returns.
    /// </summary>
    private string GetCurrentParam()
    {
        object v = null;
        if (hf.TryGet("cpVal", out v))
            return v.ToString();
        else
            return "";

    }

    /// <summary>
    /// New rows start with tax_id -1.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {

        e.NewValues["tax_id"] = -1;
    }
    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues, e.Keys);


    }
    /// <summary>
    /// Required grid fields, refilled on each validation.
    /// </summary>
    List<string> col_names = new List<string>();
    /// <summary>
    /// Flags empty required fields first. A non-numeric item id is reported and sets cpAddAccount
    /// and cpCusName so client script can offer to add it. For type 1 bills that are not returns,
    /// quantity is checked against stock when param_7 is "0", and price against cost when param_13
    /// is "0". For return bills, quantity is checked against stock only, ignoring dates and without
    /// setting cpHasErrors.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        DB.fun db = define_db();
        col_names.Clear();

        col_names.Add("item_id");
        col_names.Add("unit_id");
        col_names.Add("qty");
        col_names.Add("item_price");

        bool check = true;
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn gridViewDataColumn = column as GridViewDataColumn;
            if (gridViewDataColumn == null)
                continue;
            if (!col_names.Contains(gridViewDataColumn.FieldName)) continue;
            if (e.NewValues[gridViewDataColumn.FieldName] == null)
            {
                e.Errors[gridViewDataColumn] = "*Required";
                check = false;
            }
        }
        if (!check) return;

        if (e.NewValues["item_id"] == null ||
            e.NewValues["unit_id"] == null)
            return;
        if (!is_number(e.NewValues["item_id"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["item_id"]] = e.NewValues["item_id"].ToString() + ":Not found";
            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;

            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["item_id"].ToString();
        }
        if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
        {
            if (Session["param_7"] == null) get_params();
            if (Session["param_7"].ToString() == "0")
            {
                double qty_balance = 0;
                double u_val_ = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                DataTable dt_ = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
                if (dt_ != null)
                {
                    DataRow[] f = null;
                    if (get_sys_conf("25") == "1")
                        f = dt_.Select(string.Format("item_name={0} and br_id={1} and item_date='{2}' ", e.NewValues["item_id"], br_name.Value, e.NewValues["item_date"]));
                    else
                        f = dt_.Select(string.Format("item_name={0} and br_id={1}", e.NewValues["item_id"], br_name.Value));

                    // Balances are held in base units and divided by the unit factor. Example: 120
                    // base units with a box u_val of 12 allows 10 boxes, so 11 fails. An item with
                    // no balance row allows 0.
                    if (f.Length > 0)
                        qty_balance = double.Parse(f[0]["item_qty"].ToString()) / u_val_;
                }
                if (double.Parse(e.NewValues["qty"].ToString()) > qty_balance)
                {
                    if (get_sys_conf("25") == "1")
                        e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : (" + e.NewValues["item_date"] + ")" + qty_balance;
                    else
                        e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + qty_balance;

                    ASPxGridView1.JSProperties["cpHasErrors"] = true;
                }
            }
            if (Session["tr_type"] != null && Session["tr_type"].ToString() == "1" && !chk_is_back.Checked)
            {
                if (Session["param_13"] == null) get_params();

                if (Session["param_13"].ToString() == "0")
                {
                    double avg_ = 0;
                    double u_val_ = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                    // The minimum price is average cost times unit factor divided by the currency
                    // rate. Example: cost 2, u_val 12, rate 1 gives 24, so a price of 20 fails and
                    // 24 is shown.
                    avg_ = db.get_item_cost(e.NewValues["item_id"].ToString(), date_.Text.ToString(), comp_id) * u_val_;

                    double curr_price_ = db.get_currency_price(curr.Value.ToString(), date_.Text);
                    avg_ = (avg_ / curr_price_);

                    if (double.Parse(e.NewValues["item_price"].ToString()) < avg_)
                    {
                        e.Errors[ASPxGridView1.Columns["item_price"]] = "سعر التكلفة : " + avg_;
                    }

                }
            }
        }
        else
            if (chk_is_back.Checked)
        {

            string qty_param = db.excute_query("select value_ from sys_conf where id=7");
            if (Session["param_7"] == null) get_params();
            if (Session["param_7"].ToString() == "0")
            {

                double qty_balance = 0;

                double u_val_ = db.get_item_u_val(e.NewValues["item_id"].ToString(), e.NewValues["unit_id"].ToString(), comp_id);
                DataTable dt_ = System.Web.HttpContext.Current.Session["item_balance"] as DataTable;
                if (dt_ != null)
                {
                    DataRow[] f = dt_.Select(string.Format("item_name={0} and br_id={1}", e.NewValues["item_id"], br_name.Value));
                    if (f.Length > 0) qty_balance = double.Parse(f[0]["item_qty"].ToString()) / u_val_;
                }
                if (double.Parse(e.NewValues["qty"].ToString()) > qty_balance)

                {
                    e.Errors[ASPxGridView1.Columns["qty"]] = "الكمية المتاحة : " + qty_balance;
                }

            }

        }
    }

    /// <summary>
    /// Keeps the first error given for a column; nothing in this class calls it.
    /// </summary>
    private void AddError(System.Collections.Generic.Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }

    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }
    /// <summary>
    /// s1 is the C1 sum made positive, s2 the signed C2 tax sum, and d the discount. Net equals
    /// (s2&lt;0 ? s1-|s2| : s1) + |s2| - round(d). Example: s1 100, s2 15, d 4.6 gives 110. With s2
    /// at -15 the tax cancels out, giving 95.
    /// </summary>
    protected double GetTotalSummaryValue_total()
    {

        string[] v = new string[3];
        v[0] = GetTotalSummaryValue1().ToString();
        v[1] = GetTotalSummaryValue2().ToString();
        v[2] = GetTotalSummaryValue3().ToString();
        return (double.Parse(v[1]) < 0 ? (double.Parse(v[0]) - Math.Abs(double.Parse(v[1]))) : double.Parse(v[0])) + Math.Abs(double.Parse(v[1]))
            - Math.Round(double.Parse(v[2]));

    }
    /// <summary>
    /// Builds multi-line summary text with resource labels. Each subtotal, tax or discount line is
    /// left out when its raw value prints as "0", and the net line is always present. bill_delete
    /// stores this text, and amount_Validation compares against it.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        object tot_ = Resources.Resource.total;
        string[] v = new string[3];
        v[0] = GetTotalSummaryValue1().ToString();
        v[1] = GetTotalSummaryValue2().ToString();
        v[2] = GetTotalSummaryValue3().ToString();
        if (v[0] != "0")
            tot_ = tot_ + "= " + format_number(double.Parse(v[1]) < 0 ? (double.Parse(v[0]) - Math.Abs(double.Parse(v[1]))) : double.Parse(v[0]));
        if (v[1] != "0")
            tot_ = tot_ + "\n" + Resources.Resource.tax + "=   " + format_number(Math.Abs(double.Parse(v[1])));
        if (v[2] != "0")
            tot_ = tot_ + "\n" + Resources.Resource.discount + "   =  " + format_number(Math.Round(double.Parse(v[2])));
        tot_ = tot_ + "\n" + Resources.Resource.net + "  =  " + format_number((double.Parse(v[1]) < 0 ? (double.Parse(v[0]) - Math.Abs(double.Parse(v[1]))) : double.Parse(v[0])) + Math.Abs(double.Parse(v[1]))
            - Math.Round(double.Parse(v[2])));

        return tot_.ToString();

    }
    /// <summary>
    /// First throws if no summary item carries the tag, so the grid markup must define C1_Sum and
    /// C2_Sum.
    /// </summary>
    protected object GetTotalSummaryValue1()
    {
        ASPxSummaryItem gridSummaryItem =
         ASPxGridView1.TotalSummary.First(i => i.Tag == "C1_Sum");
        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(gridSummaryItem).ToString()));

    }
    protected object GetTotalSummaryValue2()
    {
        ASPxSummaryItem gridSummaryItem =
         ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");
        return double.Parse(ASPxGridView1.GetTotalSummaryValue(gridSummaryItem).ToString());

    }
    /// <summary>
    /// Discount type "0" is a percentage of the C1 sum when it is at most 100; example, 10 on 250
    /// gives 25. Above 100 it becomes 0. Other types use the absolute amount as typed.
    /// </summary>
    protected object GetTotalSummaryValue3()
    {
        object d_v = Math.Abs(double.Parse(discount.Text.Length == 0 ? "0" : discount.Text));
        if (discount_type.Value != null && discount_type.Value.ToString() == "0"
            && double.Parse(d_v.ToString()) <= 100)
            d_v = double.Parse(d_v.ToString()) * double.Parse(GetTotalSummaryValue1().ToString()) / 100;
        else if (discount_type.Value != null && discount_type.Value.ToString() == "0"
            && double.Parse(d_v.ToString()) > 100)
            d_v = 0;
        return d_v;


    }

    /// <summary>
    /// Hides the add button while a grid row is in edit mode.
    /// </summary>
    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ASPxButton btn = (ASPxButton)sender;
        btn.Visible = !ASPxGridView1.IsEditing;
    }

    /// <summary>
    /// Valid only when the amount text equals the summary text exactly; otherwise the expected text
    /// is shown as the error.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {

        string g_tot = GetTotalSummaryValue().ToString();
        if (g_tot.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!this.amount.Text.Equals(g_tot))
        {
            e.IsValid = false;
            e.ErrorText = "*" + g_tot;
            return;

        }

        e.IsValid = true;
        if (this.amount.Text.Length == 0)
            this.amount.Text = g_tot;
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {




    }

    /// <summary>
    /// The fund_name item hosts a hyperlink: its text gets the bound value and its URL is cleared.
    /// </summary>
    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
        if (e.LayoutItem.FieldName.Equals("fund_name"))
        {
            ASPxHyperLink b = e.LayoutItem.GetNestedControl() as ASPxHyperLink;
            b.Text = e.NestedControlValue.ToString(); b.NavigateUrl = "";

        }
    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Button 0 stores the selected customer id and name in session, with "-" stored as id "0".
    /// </summary>
    protected void cus_name_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        if (e.ButtonIndex == 0 && cus_name.Value != null)
        {
            Session["cus_details_id"] = cus_name.Value.ToString() == "-" ? "0" : cus_name.Value.ToString();
            Session["cus_details_name"] = this.cus_name.Text.ToString();

        }

    }

    /// <summary>
    /// Quantity, price and total cells are shown through format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "item_price" || e.Column.FieldName == "qty" || e.Column.FieldName == "item_total")
            e.DisplayText = format_number(e.Value);
    }



    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        int c = e.Parameters.Length;


    }

    protected void ASPxGridView1_CustomButtonInitialize(object sender, ASPxGridViewCustomButtonEventArgs e)
    {



    }
    /// <summary>
    /// {0} is comp_id. The outer alias a lets the search handler append a where clause on a.phone,
    /// a.acc_id and a.acc_name. gsm is coalesced to an empty string, so a customer without a phone
    /// can still match on number and name when the fields are concatenated.
    /// </summary>
    private string sql_search = @"
        select a.id ,a.acc_id,a.acc_name  ,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0}
      
        ) as a ";

}
