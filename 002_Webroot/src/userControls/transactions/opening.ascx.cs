/*
 * Records, edits and deletes rows of the transactions table with bill_id -1 for an account chosen
 * in a searchable combo box. The ASPxCallbackPanel1 callback first resolves a typed account name
 * to an id and checks that the currency has a price for the date, then passes its parameter to
 * add_tran, which picks insert, update or delete SQL. The fund name is kept between requests under
 * the "cbVal" key of hf, and company, user and branch ids are reread from Session before each
 * action. A missing account or currency price opens a popup from add_account or add_curr_price
 * instead of saving, and refresh_gv reloads the grid after each change.
 */
using DB;
using DevExpress.Web;
using Microsoft.AspNet.Identity.Owin;
using dortenor;
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Web;

public class userControls_transactions_opening : ControlBase
{
    protected ASPxSpinEdit ASPxFormLayout1_E1;
    protected ASPxComboBox acc_name;
    protected ASPxDateEdit date_;
    protected ASPxSpinEdit amount;
    protected ASPxComboBox curr;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_curr;
    protected ASPxTextBox remarks;
    protected ASPxComboBox cc_cus_id;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_cc_customers;
    protected ASPxHyperLink fund_name;
    protected ASPxTextBox tr_id;
    protected ASPxButton btn_credit;
    protected ASPxButton btn_debit;
    protected ASPxRadioButtonList l_cr_db;
    protected ASPxButton btn_save;
    protected ASPxButton btn_delete;
    protected ASPxFormLayout ASPxFormLayout1;
    protected ASPxGridView ASPxGridView1;
    protected ASPxRadioButtonList ASPxRadioButtonList1;
    protected ASPxButtonEdit account_money;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_account_money;
    protected ASPxPanel Panel1;
    protected ASPxPopupControl ASPxPopupControl1;
    protected userControls_add_account add_account;
    protected userControls_add_curr_price add_curr_price;
    protected ASPxCallbackPanel ASPxCallbackPanel1;
    protected ASPxHiddenField hf;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource_gv;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

    /// <summary>
    /// Placeholder values only; get_user_info overwrites all three from Session before any SQL uses
    /// them.
    /// </summary>
    private string comp_id = "0", user_id = "-1", br_id = "0";

    /// <summary>
    /// {0} takes comp_id, and callers append their own where clause on the alias a. Accounts whose
    /// parent id text starts with 211 are excluded, so accounts added by account_money_ButtonClick
    /// (parent 211) never show up in this search.
    /// </summary>
    string sql_search = @"
        select a.id,a.acc_id,a.acc_name,a.acc_parent,a.phone
        from(
        select a.id,a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a ";

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    new protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// Session and permissions are checked on every request, postbacks included. Binding, field
    /// reset and loading a row from Session["tr_row"] happen only on the first load, while the grid
    /// refresh at the end runs every time.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        get_user_info();
        VerifyPermission(TransType.TRANSACTIONS_OPENING);

        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(TransType.TRANSACTIONS_OPENING);

            if (Session["mobile"] != null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;

            ASPxFormLayout1.DataBind();
            ASPxGridView1.DataBind();
            reset_fields(true);

            // A row left in Session["tr_row"] opens the form in edit mode with that row's values;
            // see fetch_values for the expected layout.
            if (Session["tr_row"] != null)
                fetch_values((object[])Session["tr_row"]);

            Page.Title = "رصيد افتتاحي";

            // The cc_cus_id grid column is shown only when system setting "21" equals "1".
            if (get_sys_conf("21") == "1")
                ASPxGridView1.Columns["cc_cus_id"].Visible = true;
        }
        refresh_gv();
    }


    /// <summary>
    /// Session["comp_id"], ["user_id"] and ["br_id"] must all be set, since each is read with
    /// ToString.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString(); ;
    }

    /// <summary>
    /// Expects [0] id, [2] account, [3] date, [4] and [5] the two amounts, [6] remarks, [7]
    /// currency, [8] fund name and an optional [9].
    /// </summary>
    private void fetch_values(object[] values)
    {
        remarks.Text = values.Length.ToString();
        acc_name.Text = values[2].ToString();
        date_.Value = values[3];
        // Only one of the two amounts is expected to be nonzero, so the sum recovers it: 0 and 250
        // give 250.
        amount.Text = (double.Parse(values[4].ToString()) + double.Parse(values[5].ToString())).ToString();

        // A zero in [5] selects direction "1"; any other value selects "-1".
        if (values[5].ToString() == "0")
            l_cr_db.Value = "1";
        else
            l_cr_db.Value = "-1";

        remarks.Text = values[6].ToString();
        tr_id.Text = values[0].ToString();
        curr.Text = values[7].ToString();
        fund_name.Text = values[8].ToString();
        cc_cus_id.Text = values.Length > 9 ? values[9].ToString() : "";

        // Storing the fund under cbVal makes later saves through add_tran use this row's fund
        // rather than the default.
        hf.Set("cbVal", values[8]);

        hide_controls(true);

        fund_name.Text = hf.Get("cbVal").ToString();
        refresh_gv();
        ASPxGridView1.FocusedRowIndex = -1;
    }

    /// <summary>
    /// Passing true shows the save group and passing false shows the add group, but only when
    /// pageEdit or pageAdd allows it: hide_controls(true) with pageEdit false hides both groups.
    /// </summary>
    public void hide_controls(bool b)
    {
        ASPxFormLayout1.FindItemOrGroupByName("l_save").ClientVisible = b;
        ASPxFormLayout1.FindItemOrGroupByName("l_add").ClientVisible = !b;

        btn_save.UseSubmitBehavior = b;
        btn_credit.UseSubmitBehavior = !b;
        btn_debit.UseSubmitBehavior = !b;

        if (b)
            amount.Focus();

        if (!b)
        {
            ASPxFormLayout1.FindItemOrGroupByName("l_add").ClientVisible = pageAdd;
            return;
        }
        ASPxFormLayout1.FindItemOrGroupByName("l_save").ClientVisible = pageEdit;
    }


    /// <summary>
    /// Clears amount, remarks and the row id and returns to add mode. Date and currency keep their
    /// current values so several entries can be made in a row.
    /// </summary>
    void reset_fields(bool first)
    {
        btn_credit.UseSubmitBehavior = false;
        btn_debit.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_save.UseSubmitBehavior = false;

        hide_controls(false);
        date_.Value = date_.Value == null ? DateTime.Now.Date : date_.Value;
        curr.Value = (curr.Value == null ? "0" : curr.Value);

        DB.fun f = define_db();

        // On the first load the stored fund is cleared and the name of customer -13 becomes the
        // default. Later resets restore whatever fund is stored under cbVal.
        if (first)
        {
            hf.Set("cbVal", null);
            fund_name.Text = f.excute_query("select name from customers where id=-13 and comp_id=" + comp_id);
        }
        else if (hf.Get("cbVal") != null)
            fund_name.Text = hf.Get("cbVal").ToString();

        amount.Text = "";
        remarks.Text = "";
        tr_id.Text = "";

        // Focus goes to the account box only while no account is chosen; otherwise it goes to the
        // amount.
        if (acc_name.Text.ToString().Length == 0)
            acc_name.Focus();
        else
            amount.Focus();

        populate_search_data();
    }

    /// <summary>
    /// The filter text is matched against phone, account number and name joined together, so typing
    /// "055" finds any account whose phone, number or name contains it.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(Object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {

        DB.fun f = define_db();
        get_user_info();

        if (comp_id == null)
            return;

        string sql = string.Format(sql_search + " where (a.phone||a.acc_id::text||a.acc_name) like '%{1}%'", comp_id, sql_text(e.Filter));
        System.Data.DataTable dt = f.Get_Data(sql);

        acc_name.DataSource = dt;
        acc_name.DataBind();
    }

    protected void ASPxComboBox_OnItemRequestedByValue_SQL(Object source, ListEditItemRequestedByValueEventArgs e)
    {    }

    /// <summary>
    /// Loads the full unfiltered account list into acc_name for the first render and after each
    /// reset.
    /// </summary>
    void populate_search_data()
    {
        fun f = define_db();
        CustomUserManager manager = Context.GetOwinContext().GetUserManager<CustomUserManager>();

        if (comp_id == null)
            return;

        string sql = string.Format(sql_search, comp_id);
        System.Data.DataTable dt = f.Get_Data(sql);

        acc_name.DataSource = dt;
        acc_name.DataBind();
    }

    /// <summary>
    /// bill_id "-100" updates the row in tr_id and "-400" deletes it. Any other value inserts a new
    /// row, and each branch first checks its own page permission.
    /// </summary>
    protected void add_tran(string bill_id)
    {
        get_user_info();
        DB.fun f = define_db();

        // Without a valid licence the callback is redirected, and nothing is written.
        if (!f.check_lisence())
        {
            DevExpress.Web.ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }


        if (bill_id.Equals("-100"))
        {
            if (!pageEdit)
            {
                redirect_login();
                return;
            }

            // Array positions match the {n} placeholders: {6} fund name, {7} comp_id, {8}
            // currency, {9} row id, {10} user_id, {11} cc_cus_id. The amount is made positive,
            // e.g. "-250" becomes 250, because the direction comes from l_cr_db.
            object[] parameters = new object[12]
            {
                        acc_name.Value,date_.Text,"1",Math.Abs(double.Parse(amount.Text)),remarks.Text,"-1",
            hf.Get("cbVal")==null?fund_name.Text:hf.Get("cbVal")    ,comp_id,curr.Value,tr_id.Text,user_id,cc_cus_id.Value
            };

            int result = -1;


            if (parameters[11]==null)
                parameters[11] = SqlBoolean.Null;

            string update_sql = "";

            // Direction "1" puts the chosen account in cus_id and the fund in t_cus_id. The other
            // direction swaps them, and both fund columns are looked up by fund name within the
            // company.
            if (l_cr_db.Value.ToString().Equals("1"))
                update_sql = @"update transactions 
            set cus_id='{0}',date_='{1}'
            ,""in""='{2}',out='{3}',remarks='{4}',bill_id='{5}'
            ,t_cus_id=(select id from customers where name='{6}' and comp_id={7})
            ,fund_id=(select id from customers where name='{6}' and comp_id={7}),user_id={10},
comp_id={7},
           curr_id={8},cc_cus_id={11} where id={9} and bill_id=-1 and comp_id={7} and check_user(r_user_id,{10})";

            else
                update_sql = @"update transactions 
            set t_cus_id='{0}',date_='{1}'
            ,""in""='{2}',out='{3}',remarks='{4}',bill_id='{5}'
            ,cus_id=(select id from customers where name='{6}' and comp_id={7})
            ,fund_id=(select id from customers where name='{6}' and comp_id={7}),user_id={10},
           curr_id={8},cc_cus_id={11} where id={9} and bill_id=-1 and comp_id={7} and check_user(r_user_id,{10})";

            result = f.excute_query_update_del(update_sql, parameters);

            // If no row matched, because of the id, company, bill_id -1 or the check_user test,
            // the form keeps the entered values.
            if (result <= 0)
            {
                return;
            }

            reset_fields(false);
            refresh_gv();

            return;
        }
        else if (bill_id.Equals("-400"))
        {
            if (!pageDelete)
            {
                redirect_login();
                return;
            }
            // Deletes only the row in tr_id, and only when it belongs to this company, has bill_id
            // -1 and passes check_user for the current user.
            object[] parameters = new object[3]
            {
                        tr_id.Text,comp_id,user_id
            };

            string delete_sql = @"delete from transactions where id={0} and comp_id={1} 
and bill_id=-1 and check_user(r_user_id,{2})";

            int result = f.excute_query_update_del(delete_sql, parameters);

            if (result <= 0)
            {
                return;
            }

            reset_fields(false);
            refresh_gv();

            return;
        }

        // Every bill_id other than -100 and -400 arrives here as an insert.
        if (!pageAdd)
        {
            redirect_login();
            return;
        }

        // The callback argument goes into the "in" column at {2}, while bill_id is always written
        // as -1, which is the value the update and delete filters require.
        object[] parameters1 = new object[11]
       {
                        acc_name.Value,date_.Text,bill_id,Math.Abs(double.Parse(amount.Text)),remarks.Text,"-1",
                       hf.Get("cbVal")==null?fund_name.Text:hf.Get("cbVal"),comp_id,curr.Value,user_id,cc_cus_id.Value
       };

        if (parameters1[10] == null)
            parameters1[10] = SqlBoolean.Null;
        
        // {9} is written to both r_user_id and user_id, and fund_id is resolved from the fund name
        // within comp_id.
        string insert_sql = @"insert into transactions
(cus_id,date_,""in"",out,remarks,bill_id,fund_id,curr_id,r_user_id,user_id,comp_id,cc_cus_id) 
values('{0}','{1}','{2}','{3}','{4}','{5}'
            ,(select id from customers where name='{6}' and comp_id={7}),{8},{9},{9},{7},{10})";

        int result1 = f.excute_query_update_del(insert_sql, parameters1);

        if (result1 > 0)
        {
            reset_fields(false);

            refresh_gv();
        }
    }

    /// <summary>
    /// Skips the reload unless acc_name holds a numeric id, so free text typed in the box never
    /// reaches the b_id parameter.
    /// </summary>
    void refresh_gv()
    {

        if (acc_name.Value == null || acc_name.Text.ToString().Length == 0)
            return;

        if (!is_number(acc_name.Value.ToString()))
            return;

        SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
        SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = acc_name.Value.ToString();

        ASPxGridView1.DataBind();
    }

    public void ListnerMethod(string message)
    {
        remarks.Text = message;
    }

    /// <summary>
    /// Walks add_account's nested callback panel, popup and panel to prefill the new name, passes
    /// comp_id through cpVal, and opens the popup on the next render.
    /// </summary>
    void add_account_screen(string acc_name_add)
    {
        get_user_info();

        var callback = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        var popup = callback.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        var panel = popup.FindControl("ASPxPanel1") as ASPxPanel;

        var tb_acc = panel.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox cb_acc = panel.FindControl("acc_parent_add") as ASPxComboBox;
        var btn_add = panel.FindControl("btn_add") as ASPxButton;
        var hf_comp_id = panel.FindControl("hf_comp_id") as ASPxHiddenField;

        hf_comp_id.Set("cpVal", comp_id);
        popup.ShowOnPageLoad = true;
        tb_acc.Text = acc_name_add;
        cb_acc.Focus();
    }

    /// <summary>
    /// Currency "0" needs no price. For any other currency the price popup is prefilled with the
    /// currency name and the transaction date.
    /// </summary>
    void add_currency_price()
    {
        if (curr.Value.ToString() == "0")
            return;

        var callback = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        var popup = callback.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        var panel = popup.FindControl("ASPxPanel1") as ASPxPanel;

        var tb_curr = panel.FindControl("curr_name_") as ASPxTextBox;
        var tb_date = panel.FindControl("curr_price_date_") as ASPxTextBox;
        var tb_price = panel.FindControl("curr_price_value") as ASPxSpinEdit;
        var hf_comp_id = panel.FindControl("hf_comp_id") as ASPxHiddenField;
        hf_comp_id.Set("cpVal", comp_id);

        popup.ShowOnPageLoad = true;

        tb_curr.Text = curr.Text;
        tb_date.Text = date_.Text;
        tb_price.Focus();
    }

    /// <summary>
    /// A parameter sets b_id directly, but only when acc_name also holds a numeric id. With no
    /// parameter, b_id falls back to "0" when no account is chosen.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        get_user_info();

        if (e.Parameters.Length > 0)
        {
            if (!is_number(acc_name.Value.ToString()))
                return;

            SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
            SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = e.Parameters.ToString();

            ASPxGridView1.DataBind();

            return;
        }

        SqlDataSource_gv.SelectParameters["comp_id"].DefaultValue = comp_id;
        SqlDataSource_gv.SelectParameters["b_id"].DefaultValue = (acc_name.Value == null ? "0" : acc_name.Value.ToString());
        ASPxGridView1.DataBind();
    }



    protected void ASPxGridView1_RowDeleted(Object sender,
           DevExpress.Web.Data.ASPxDataDeletedEventArgs e)
    {
    }

    /// <summary>
    /// "-200" switches to edit mode and "-300" resets the form. Other values resolve the account
    /// and check the currency price before they reach add_tran.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();

        if (e.Parameter.Length > 0)
        {
            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
                fund_name.Text = hf.Get("cbVal").ToString();
                return;
            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
                return;
            }

            // A typed name that matches no customer opens the add-account popup. A name that does
            // match is replaced by its id, so add_tran and refresh_gv get a number.
            if (!is_number(acc_name.Value.ToString()))
            {
                if (check_cus_exist(acc_name.Text,comp_id) == 0)
                {
                    add_account_screen(acc_name.Text);
                    return;
                }

                fun f = define_db();

                string q = string.Format("select id from customers where comp_id={0} and name='{1}'",
                    comp_id, sql_text(acc_name.Text));

                acc_name.Value = f.excute_query(q);
            }

            // cpHasError is sent to the client when the price popup is opened instead of saving.
            if (curr.Value.ToString()  != "0")
            {

                if (check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    ASPxGridView1.JSProperties["cpHasError"] = true;

                    add_currency_price();
                    return;
                }
            }

            add_tran(e.Parameter.ToString());

            // Cleared after each save attempt so that a reload does not reopen the old row.
            Session["tr_row"] = null;
        }
    }

    /// <summary>
    /// Creates a fund account under parent 211 from the typed name, then makes it the current fund
    /// both on screen and under cbVal.
    /// </summary>
    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
        account_money.Validate();

        if (account_money.Text.Length > 0)
        {
            fun f = define_db();

            int result = f.excute_query_update_del(string.Format("insert into customers(name,acc_p_id,comp_id) values('{0}',211,{1})",
                sql_text(account_money.Text), comp_id));

            if (result > 0)
            {
                fund_name.Text = account_money.Text;
                ASPxPopupControl1.ShowOnPageLoad = false;
                ASPxRadioButtonList1.DataBind();
                hf.Set("cbVal", account_money.Text);
                account_money.Text = "";
                remarks.Focus();
            }
        }
    }

    /// <summary>
    /// Deletes through its own SQL with the same company, bill_id -1 and check_user limits as
    /// add_tran's delete branch.
    /// </summary>
    protected void ASPxGridView1_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DB.fun f = define_db();
        if (!pageDelete)
        {
            e.Cancel = true;
            redirect_login();
            return;
        }

        string sql = string.Format(@"delete from transactions where id={0} 
and comp_id={1} and check_user(r_user_id,{2}) and bill_id=-1",
            e.Keys["id"], comp_id, user_id);

        int result = f.excute_query_update_del(sql);

        if (result > 0)
            refresh_gv();

        // Always cancelled, so the grid's data source never runs its own delete, whether the SQL
        // removed a row or not.
        e.Cancel = true;
    }

    /// <summary>
    /// Only the cr_amount and db_amount columns go through format_number; every other column keeps
    /// its default text.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, DevExpress.Web.ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "cr_amount" || e.Column.FieldName == "db_amount")
            e.DisplayText = base.format_number(e.Value);
    }

    /// <summary>
    /// Doubles single quotes so that a value fits inside a quoted SQL literal, e.g. it's becomes
    /// it''s. A null value is returned as null.
    /// </summary>
    static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }
}
