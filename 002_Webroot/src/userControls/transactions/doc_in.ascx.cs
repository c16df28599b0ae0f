/*
 * Edits one cash voucher (bill_id -3) against a single fund or bank account. Its rows are staged
 * in tr_p_temps, keyed by session and user, edited through a batch-editing grid, and copied into
 * transactions on save. Page_Load clears the session's staging rows, then either reloads the
 * remembered document (Session doc_tr_id) into staging through get_temp_TRS or prepares a new one
 * through reset_fields. Later actions arrive as callback parameters dispatched in
 * ASPxCallbackPanel1_Callback, which routes save, delete, type change and print to bill_save,
 * bill_delete and update_doc_total. Grid edits reach staging through insert_row, update_row and
 * delete_row. The hidden field hf_opt's cbVal holds 1 for a new document and 2 for an existing
 * one, and several steps branch on it.
 */
using System;
using System.Data;
using System.Security.Cryptography;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Web.Profile;
using System.Linq;
using DevExpress.Web;
using DevExpress.Web.Data;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http.Headers;
using System.Data.SqlTypes;

public partial class userControls_transactions_doc_in : dortenor.ControlBase
{
    /// <summary>
    /// Placeholder values; get_user_info overwrites all three from the session on each load,
    /// callback and batch update before any query uses them.
    /// </summary>
    string comp_id = "0";
    string user_id = "1";
    string br_id = "0";
    private DB.fun f;
    /// <summary>
    /// Opened in Page_Load and closed in Page_Unload; reset_table and get_temp_TRS run on it, while
    /// most other helpers use their own DB.fun from define_db.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Format template whose {0} is the company id: lists customers whose acc_p_id text does not
    /// start with 211, with the parent account name and the phone (empty when gsm is null).
    /// </summary>
    string sql_search = @"
        select a.id,a.acc_id,a.doc_ref_no,a.acc_parent,a.phone
        from(
        select a.id,a.id_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name doc_ref_no,acc_p_id::text parent_id,
                (select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 1 acc_type,COALESCE(gsm,'') phone,
        a.email,a.address address
                from customers a
                where a.comp_id={0} and a.acc_p_id::text not like '211%'
      
        ) as a";

    /// <summary>
    /// Refilled on each RowValidating call with the grid fields that must not be empty.
    /// </summary>
    private List<string> col_names = new List<string>();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks and callbacks included, so the connection and the
        // session-based ids are ready before any handler runs.
        f = define_db();
        conn = new OdbcConnection(f.conn_string);
        conn.Open();
        get_user_info();
        VerifyPermission(2,conn);
        if (!IsPostBack)
        {
            get_user_info();
            VerifyPermission(2, conn);
            
            if (Session["mobile"]!=null)
                ASPxFormLayout1.SettingsAdaptivity.AdaptivityMode = FormLayoutAdaptivityMode.SingleColumnWindowLimit;

            // Clears this session's staging rows before anything is loaded, so rows left from an
            // earlier visit cannot mix into the document shown now.
            reset_table();
            // If the voucher type in the query string differs from the stored one, the remembered
            // document is dropped so that a voucher of the other type is not reopened.
            if (Session["tr_type"] != null && Session["tr_type"].ToString() != Request.QueryString["t"])
            {
                Session["doc_tr_id"] = null;
                Session["tr_type"] = Request.QueryString["t"];
            }

            if (Session["doc_tr_id"] != null && 
                Session["tr_type"]!=null &&
                Session["doc_tr_id"].ToString().Length > 0)
            {
                // Reopens the remembered document: its saved rows are copied into staging and the
                // form is bound in existing-document mode.
                tr_id.Text = Session["doc_tr_id"].ToString();
                get_temp_TRS(Session["session_id"].ToString(), comp_id, user_id,
                            tr_id.Text, Session["tr_type"].ToString());
                ASPxFormLayout1.DataBind();
                reset_fields(false);
                // An empty date after binding means nothing was loaded for that id, so the page
                // falls back to a new document.
                if (date_.Value == null)
                {
                    Session["doc_tr_id"] = null;
                    Session["tr_type"] = Request.QueryString["t"];
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                }
            }
            else
            {
                if (Request.QueryString["t"] != null)
                    Session["tr_type"] = Request.QueryString["t"];
                 ASPxFormLayout1.DataBind();
                reset_fields(true);
            }
            this.Page.Title = "سندات قبض/صرف";

            // sys_conf row 21 set to "1" turns on the cc_cus_id column.
            if(get_sys_conf("21")=="1")
                ASPxGridView1.Columns["cc_cus_id"].Visible = true;
            // Must follow reset_fields, which guarantees ASPxRadioButtonList3 has a value before
            // cheque_feature calls ToString on it.
            cheque_feature();
            update_title();
        }
       
    }

    /// <summary>
    /// pay_id value 1 shows the cheque number and date columns and relabels the fund field; any
    /// other value hides them and restores the fund caption.
    /// </summary>
    void cheque_feature()
    {
        if(ASPxRadioButtonList3.Value.ToString()=="1")
        {
            ASPxGridView1.Columns["cheque_no"].Visible = true;
            ASPxGridView1.Columns["cheque_date"].Visible = true ;
            ASPxFormLayout1.FindItemOrGroupByName("fund_name_").Caption ="ح/ البنك:-" ;
        }
        else
        {
            ASPxGridView1.Columns["cheque_no"].Visible = false;
            ASPxGridView1.Columns["cheque_date"].Visible = false;
            ASPxFormLayout1.FindItemOrGroupByName("fund_name_").Caption = "ح/ الصندوق:-";
        }
    }

    /// <summary>
    /// Each of the three session keys must be present, since ToString on a missing entry throws.
    /// </summary>
    void get_user_info()
    {
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        br_id = Session["br_id"].ToString();
    }
    protected void Page_Init(object sender, EventArgs e)
    {
    }
    protected void Page_Unload(object sender, EventArgs e)
    {
        if (conn != null)
            conn.Close();
    }
    /// <summary>
    /// b is true for an existing document: its buttons then follow the edit, delete and view
    /// permissions. A new document shows only the add button, subject to pageAdd. The cbVal written
    /// at the end is what set_doc_no and bill_save branch on.
    /// </summary>
    public void hide_controls(bool b)
    {
        btn_add.ClientVisible = true;
        btn_delete.ClientVisible = b;
        btn_print.ClientVisible = b;

        btn_add.UseSubmitBehavior = false;
        btn_delete.UseSubmitBehavior = false;
        btn_print.UseSubmitBehavior = false;
        if (b)
            remarks.Focus();
        if (b)
        {
            btn_add.ClientVisible = pageEdit;
            btn_delete.ClientVisible = pageDelete;
            btn_print.ClientVisible = pageView;

        }
        else
            btn_add.ClientVisible = pageAdd;

        if (!b)
            hf_opt.Set("cbVal", "1");
        else
            hf_opt.Set("cbVal", "2");
    }

    /// <summary>
    /// Shows the currency price list only when get_tr_currency_list returns rows for bill -3 in
    /// this session.
    /// </summary>
    void check_currency()
    {
        DB.fun f = define_db();
        DataTable dt = f.get_tr_currency_list("-3",
                           Session["user_id"].ToString(), Session["session_id"].ToString());
        if (dt != null && dt.Rows.Count > 0)
            curr_price_list.ClientVisible = true;
        else
            curr_price_list.ClientVisible = false;
    }

    /// <summary>
    /// Removes every staging row of this session whose user passes check_user for the current user.
    /// </summary>
    void reset_table()
    {
        string sp = string.Format("delete from tr_p_temps where check_user(user_id,{0}) and session_id='{1}' ",
                            user_id, Session["session_id"]);

        f.excute_query_update_del_b(sp, conn);
    }

    /// <summary>
    /// Doubles single quotes so text can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    string sql_str(object v)
    {
        if (v == null)
            return null;
        return v.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Builds a statement that copies the header remarks into staging rows of this document that
    /// have no remarks of their own; insert_row and update_row run it only after their own write
    /// succeeds.
    /// </summary>
    string update_p_remarks()
    {
        return string.Format("update tr_p_temps set remarks='{2}' where (remarks is null or remarks='') and user_id={0} and session_id='{1}' and p_id='{3}' ",
                    user_id, Session["session_id"], sql_str(remarks.Text), sql_str(tr_id.Text));
    }

    /// <summary>
    /// Loads a saved document into staging. After clearing the session, it runs one transaction
    /// that deletes any staging rows of that p_id and copies the document's rows of this type from
    /// transactions_v. p_cc_cus_id is taken from whichever row of the same document carries one.
    /// </summary>
    void get_temp_TRS(string session_id,string comp_id_, string user_id_,string tr_id_,
                        string tr_type_)
    {
        reset_table();
        DB.fun f = define_db();
        string s= "delete from tr_p_temps where p_id={0} and session_id='{2}' \r\nand check_user(user_id,{3}) ";
        string st = @"
insert into tr_p_temps(p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
             ,curr_price,p_curr_price,curr_mod ,param1,param2,session_id,user_id,cc_cus_id,p_cc_cus_id,pay_id,cheque_no,cheque_date) 
             select  p_id,p_amount,date_,p_date,p_remarks,p_ref_no 
             ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,tr_type,cash_id
			 ,curr_price,p_curr_price,curr_mod ,param1,param2,'{2}','{3}' ,cc_cus_id,
(select bb.p_cc_cus_id from transactions_v bb
        where bb.p_id=a.p_id and bb.comp_id=a.comp_id and bb.p_cc_cus_id is not null) p_cc_cus_id
,pay_id,cheque_no,cheque_date
             from transactions_v a
where bill_id=-3 and p_id={0} and comp_id='{1}' and check_user(r_user_id,'{3}') 
 and tr_type={4}

";

        // Positional arguments fill the templates as {0} document id, {1} company, {2} session,
        // {3} user, {4} voucher type.
        f.ExecuteTransaction(new String[] { s,st }, conn, tr_id_, comp_id_, session_id, user_id_,tr_type_);
        // The copied rows include the fund's own counter row written by bill_save; removing it
        // leaves only the account rows in the grid, and a new counter row is generated on the next
        // save.
        delete_cash_transactions();
    }
    

    /// <summary>
    /// isNew clears the remembered id and staging, and resets date, currency, amount, remarks and
    /// id. Either way, the buttons and cbVal are switched to the matching mode.
    /// </summary>
    void reset_fields(bool isNew)
    {
        if (isNew)
        {
            Session["doc_tr_id"] = null;
            reset_table();
        }
       
        hide_controls(!isNew);
        DB.fun f = define_db();
        h_comp_id.Text = comp_id;
        // A new document with no fund chosen gets the customer named by sys_conf row 1, or
        // customer -3 if that lookup returns nothing.
        if (fund_name.Text.Length == 0 )
        {
            if (isNew)
            {
                fund_name.Text = f.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
                if (fund_name.Text.Length == 0)
                    fund_name.Text = f.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);
            }


        }

        if (isNew)
        {
            // An already chosen date or currency is kept; otherwise today's date and currency 0
            // are used.
            date_.Value = (date_.Value == null) ? DateTime.Now.Date : date_.Value;
            curr.Value = (curr.Value == null) ? 0 : curr.Value;
            amount.Text = "";
            remarks.Text = "";
            tr_id.Text = "";
        }

        if (doc_ref_no.Text.ToString().Length == 0)
            doc_ref_no.Focus();

        // Voucher type comes from the query string t when present, otherwise 5; update_title runs
        // only on the query-string path.
        if (ASPxRadioButtonList2.Value == null)
            if (Request.QueryString["t"] != null)
            {

                ASPxRadioButtonList2.Value = int.Parse(Request.QueryString["t"]);
                update_title();
            }
            else
                ASPxRadioButtonList2.Value = 5;
        ASPxRadioButtonList3.Value = (ASPxRadioButtonList3.Value == null) ? 0 : ASPxRadioButtonList3.Value;
        // With pay_id 1, a new document's fund is replaced by the customer of sys_conf row 24, or
        // customer -20 as a fallback, overriding the fund chosen above.
        if (ASPxRadioButtonList3.Value.ToString() == "1")
        {
            if (isNew)
            {
                fund_name.Text = f.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=24) and comp_id=" + comp_id);
                if(fund_name.Text.Length==0)
                    fund_name.Text = f.excute_query("select name from customers where id=-20 and comp_id=" + comp_id);

            }


        }
        // Only new documents get a fresh reference number and id here.
        if (isNew)
            set_doc_no(isNew);
    }


    /// <summary>
    /// Same default-fund lookup as reset_fields, chosen by pay_id, but it returns the name instead
    /// of filling the field.
    /// </summary>
    string get_def_fund_name()
    {
        DB.fun f = define_db();
        string s = "";
        if (ASPxRadioButtonList3.Value != null && ASPxRadioButtonList3.Value.ToString()=="1")
        {
            s = f.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=24) and comp_id=" + comp_id);
            if (s.Length == 0)
                s = f.excute_query("select name from customers where id=-20 and comp_id=" + comp_id);
        }
        else
        {
            s = f.excute_query("select name from customers where id=(select value_::integer from sys_conf where id=1) and comp_id=" + comp_id);
             if (s.Length == 0)
                s = f.excute_query("select name from customers where id=-3 and comp_id=" + comp_id);
        }

        return s;
    }
    /// <summary>
    /// Next reference number is one past the highest p_ref_no among the company's transactions of
    /// this type and this fund, e.g. existing 7 and 12 give 13. An empty result gives "1".
    /// </summary>
    void set_doc_no(bool force_update)
    {

        DB.fun f = define_db();
        string qu = String.Format(@"select max(COALESCE(p_ref_no,0)::numeric)+1  
                                    from transactions where comp_id={0} and 
                                    tr_type={1} and cash_id=(select id from customers where name='{2}' and comp_id={0})",
                                        comp_id, ASPxRadioButtonList2.Value.ToString(), sql_str(fund_name.Text));
        string m = f.excute_query(qu);

        doc_ref_no.Text = (m != null && m.Length != 0) ? m : "1" ;

        // A document id is assigned when none is set, or when a forced update happens on a new
        // document (cbVal 1); doc_tr_id2 comes from DB.fun and falls back to "1" when empty.
        if (tr_id.Text.Length == 0 ||
           (force_update && hf_opt.Get("cbVal").ToString() == "1"))
        {
            string doc_tr_id = f.doc_tr_id2;
            tr_id.Text = (doc_tr_id != null && doc_tr_id.Length != 0) ? doc_tr_id : "1" ;
        }

    }

    /// <summary>
    /// Writes one grid row into staging and returns the affected count. It returns 0 for rows
    /// missing account, amount or currency, and for rows whose account is the fund itself, which is
    /// represented only by the counter row made at save.
    /// </summary>
    int insert_row(OrderedDictionary NewValues)
    {
        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null)
            return 0;
        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;
        DB.fun f = define_db();
        object[] s = new object[20];
        s[0] = NewValues["cus_name"];
        s[1] = date_.Text;
        // Direction lives in in_: type 5 stores -1 and every other type stores 1.
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
            s[2] = "-1";
        else
            s[2] = "1";

        // The amount is stored unsigned, e.g. -250 becomes 250, because the sign is carried by
        // in_.
        s[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        s[4] = NewValues["remarks"];
        s[5] = "-3";
        s[6] = fund_name.Text;
        s[7] = comp_id;
        s[8] = NewValues["curr_name"];
        s[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        s[10] = user_id;
        s[11] = Session["session_id"];
        s[12] = curr.Value;
        s[13] = tr_id.Text;
        s[14] = remarks.Text;
        s[15] = doc_ref_no.Text;
        s[16] = NewValues["cc_cus_id"];
        // The cc_cus_id placeholder in the statement is unquoted, so a missing value is passed as
        // SqlBoolean.Null rather than as an empty string.
        if (s[16]==null)
            s[16]= SqlBoolean.Null;

        s[17] =int.Parse(ASPxRadioButtonList3.Value.ToString());

        s[18] = NewValues["cheque_no"];
        s[19] = NewValues["cheque_date"];
        if (s[17] == null)
            s[17] = SqlBoolean.Null;
        // Cheque dates are normalised to yyyy-MM-dd; an empty string becomes NULL through the CASE
        // expressions in the statement.
        if (NewValues["cheque_date"]!=null)
            s[19] = Convert.ToDateTime(NewValues["cheque_date"]).ToString("yyyy-MM-dd");
        else
            s[19] = "";
        // Placeholders follow the s indices. date_ and p_date both take the header date, p_curr_id
        // takes the header currency, and param2 is left empty.
        string st = @"insert into tr_p_temps(cus_id,date_,p_date,""in_"",out,remarks,bill_id,cash_id,
            curr_id,tr_type,user_id,session_id,param2,p_curr_id,p_id,p_remarks,p_ref_no
,cc_cus_id,pay_id,cheque_no,cheque_date)
            values('{0}',date('{1}'),date('{1}'),'{2}','{3}','{4}','{5}'
            ,(select id from customers where name='{6}' and comp_id={7}),{8},{9},{10},'{11}',''
            ,{12},'{13}','{14}','{15}',{16},{17},
(case when length('{18}')=0 then null else '{18}' end),
date(case when length('{19}')=0 then null else '{19}' end)
)
";

        string st2 = update_p_remarks();
        int result= f.excute_query_update_del(st, s);
        if (result > 0)
            f.excute_query_update_del(st2);
        return result;
    }
    /// <summary>
    /// Same rules as insert_row, but it rewrites the staging row whose no_ equals the grid key.
    /// Because s[16] holds the key, cc_cus_id, pay_id and the cheque fields sit one index later
    /// than in insert_row.
    /// </summary>
    int update_row(OrderedDictionary NewValues,OrderedDictionary Keys)
    {
        if (NewValues["cus_name"] == null || NewValues["amount"] == null || NewValues["curr_name"] == null )
            return 0;
        if (NewValues["cus_name"].ToString() == fund_name.Text)
            return 0;

        DB.fun f = define_db();
        object[] s = new object[21];
      
        s[0] = NewValues["cus_name"];
        s[1] = date_.Text;
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
            s[2] = "-1";
        else
            s[2] = "1";
        
        s[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        s[4] = NewValues["remarks"];
        s[5] = "-3";
        s[6] = fund_name.Text;
        s[7] = comp_id;
        s[8] = NewValues["curr_name"].ToString();
        s[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        s[10] = user_id;
        s[11] = Session["session_id"];

        s[12] = curr.Value;
        s[13] = tr_id.Text;
        s[14] = remarks.Text;
        s[15] = doc_ref_no.Text;
        s[16] = Keys["id"];

        s[17] = NewValues["cc_cus_id"];
        if (s[17] == null)
            s[17] = SqlBoolean.Null;

        s[18] = int.Parse(ASPxRadioButtonList3.Value.ToString());
        s[19] = NewValues["cheque_no"];
        s[20] = NewValues["cheque_date"];
        if (s[18] == null)
            s[18] = SqlBoolean.Null;
        if (NewValues["cheque_date"] != null)
            s[20] = Convert.ToDateTime(NewValues["cheque_date"]).ToString("yyyy-MM-dd");
        else
            s[20] = "";

        string st = @"update tr_p_temps set cus_id='{0}',
date_=date('{1}'),""in_""='{2}',out='{3}',
remarks='{4}',bill_id='{5}',cash_id=(select id from customers where name='{6}' and comp_id={7})
,curr_id='{8}',tr_type='{9}',user_id='{10}',session_id='{11}'
,p_date=date('{1}'),p_curr_id={12},p_remarks='{14}',cc_cus_id={17}
,pay_id={18},cheque_no=case when length('{19}')=0 then null else '{19}' end
,cheque_date=date(case when length('{20}')=0 then null else '{20}' end)
where no_='{16}' and session_id='{11}' and user_id={10};";

        string st2 = update_p_remarks();
        int result = f.excute_query_update_del(st, s);
        if (result > 0)
            f.excute_query_update_del(st2);
        return result;
     }

    /// <summary>
    /// Removes one staging row matched by no_ within this session and user. Only {10}, {11} and
    /// {12} of the array reach the statement, and nothing is deleted when the grid key is null.
    /// </summary>
    int delete_row( OrderedDictionary NewValues , OrderedDictionary Keys)
    {
        if(Keys["id"]==null)
            return 0;

        DB.fun f = define_db();
        object[] s = new object[13];

        s[0] = NewValues["cus_name"];
        s[1] = date_.Text;
        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
            s[2] = "-1";
        else
            s[2] = "1";
        s[3] = Math.Abs(double.Parse(NewValues["amount"].ToString()));
        s[4] = NewValues["remarks"];
        s[5] = "-3";
        s[6] = fund_name.Text;
        s[7] = comp_id;
        s[8] = NewValues["curr_name"];
        s[9] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        s[10] = user_id;
        s[11] = Session["session_id"];
        s[12] =NewValues["id"] ;

        string st = String.Format(@"delete from  tr_p_temps  where no_='{12}' and session_id='{11}'
        and user_id={10};", s);

     
        return f.excute_query_update_del(st);
    }

    void refresh_gv()
    {
        ASPxGridView1.DataBind();
    }

    protected void UserControlChild1_AccountAdded(object sender, EventArgs e)
    {
    }

    public void ListnerMethod(string message)
    {
        btn_add.Text = "focus";
    }

    /// <summary>
    /// Depth-first search: the parent's own FindControl is tried first, then each child subtree in
    /// order; the first match wins, and null is returned when none is found.
    /// </summary>
    public Control FindControlDeep(Control parent, string id)
    {
        Control result = parent.FindControl(id);
        if (result == null)
        {
            for (int i = 0; i < parent.Controls.Count; i++)
            {
                result = FindControlDeep(parent.Controls[i], id);
                if (result != null)
                    break;
            }
        }

        return result;
    }
    /// <summary>
    /// Opens the account-creation popup nested inside the add_account control, pre-filled with the
    /// typed name and tagged with the company id; an empty name does nothing.
    /// </summary>
    void add_account_screen(string doc_ref_no_add)
    {
        if (doc_ref_no_add.Length == 0)
            return;

        ASPxCallbackPanel cp = add_account.FindControl("ASPxCallbackPanel2") as ASPxCallbackPanel;
        ASPxPopupControl acc_popup = cp.FindControl("ASPxPopupControl2") as ASPxPopupControl;
        ASPxPanel acc_panel = acc_popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox acc_add = acc_panel.FindControl("acc_name_add") as ASPxTextBox;
        ASPxComboBox acc_parent = acc_panel.FindControl("acc_parent_add") as ASPxComboBox;
        ASPxHiddenField hf = acc_panel.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id);

        acc_popup.ShowOnPageLoad = true;
        acc_add.Text = doc_ref_no_add;
        acc_parent.Focus();
    }

    /// <summary>
    /// Opens the exchange-price popup for the selected currency and the document date, so a missing
    /// price can be entered before saving.
    /// </summary>
    void add_currency_price()
    {
        if (curr.Value.ToString()=="0")
            return; //the selected currency is the default one
        ASPxCallbackPanel cp = add_curr_price.FindControl("ASPxCallbackPanel_add_curr") as ASPxCallbackPanel;
        ASPxPopupControl acc_popup = cp.FindControl("ASPxPopupControl_add_curr") as ASPxPopupControl;
        ASPxPanel acc_panel = acc_popup.FindControl("ASPxPanel1") as ASPxPanel;
        ASPxTextBox curr_add = acc_panel.FindControl("curr_name_") as ASPxTextBox;
        ASPxTextBox date_add = acc_panel.FindControl("curr_price_date_") as ASPxTextBox;
        ASPxSpinEdit ex_price_add = acc_panel.FindControl("curr_price_value") as ASPxSpinEdit;
        ASPxHiddenField hf = acc_panel.FindControl("hf_comp_id") as ASPxHiddenField;
        hf.Set("cpVal", comp_id);

        acc_popup.ShowOnPageLoad = true;
        curr_add.Text = curr.Text;
        date_add.Text = date_.Text;
        ex_price_add.Focus();
    }
    protected void ASPxGridView1_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        refresh_gv();
    }

    /// <summary>
    /// Type 5 gets one pair of title and accounts captions; every other type gets the other pair.
    /// </summary>
    void update_title()
    {

        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";
        }
        else
        {
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";
        }
    }
    /// <summary>
    /// Pushes header values onto the staging rows: date, header currency, fund account (looked up
    /// by name), with prices and curr_mod zeroed. With new_p_id the statement also rewrites p_id,
    /// tr_type and in_ on every row of the session, which is how a type switch flips direction.
    /// </summary>
    void update_doc_total(bool new_p_id)
    {
        DB.fun f = define_db();
        string fund_ = "0";

        if (int.Parse(ASPxRadioButtonList2.Value.ToString()) == 5)
        {
            fund_ = "-1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند قبض";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "من حسابات:";
        }
        else
        {
            fund_ = "1";
            ASPxFormLayout1.FindItemOrGroupByName("form_title").Caption = "سند صرف";
            ASPxFormLayout1.FindItemOrGroupByName("form_accounts").Caption = "إلى حسابات:";
        }
        string s;
        if (!new_p_id)
            s = "update tr_p_temps set curr_price=0,p_date=date('{2}')," +
                "date_=date('{2}'),p_curr_id='{3}',p_curr_price=0,curr_mod=0," +
                "cash_id=(select id from customers where name='{4}'  and comp_id='{5}') " +
                "  where p_id={6} and session_id='{0}' and user_id={1}";
        else
            s = "update tr_p_temps set curr_price=0,p_date=date('{2}')," +
               "date_=date('{2}'),p_curr_id='{3}',p_curr_price=0,curr_mod=0," +
               "cash_id=(select id from customers where name='{4}'  and comp_id='{5}') " +
               "  , p_id={6},tr_type={7}" +
               ",in_={8} where session_id='{0}' and user_id={1}";
        
        // Arguments map to {0} session, {1} user, {2} date, {3} currency, {4} fund name, {5}
        // company, {6} document id, {7} type, {8} direction; the grid is rebound only when some
        // row changed.
        if (f.excute_query_update_del(s, Session["session_id"], user_id, date_.Text, curr.Value, fund_name.Text, comp_id,
               tr_id.Text, ASPxRadioButtonList2.Value.ToString(), fund_) > 0)
            refresh_gv();
    }
    /// <summary>
    /// Runs three statements in one transaction. The first removes the fund's counter rows: for
    /// type 5, account rows carry in_ -1, so a counter row with in_ 1 fails the match and is
    /// deleted. The second and third zero the row and header prices wherever the currency is 0.
    /// </summary>
    void delete_cash_transactions()
    {
        string s;
        s = string.Format(@"delete from tr_p_temps where bill_id=-3 and cus_id=cash_id 
               and in_<>(case when tr_type=6 then 1 when tr_type=5 then -1 else 0 end)
          and cash_id=
         (select id from customers where name = '" + sql_str(get_fund_name()) + "' and comp_id=" + comp_id + ") and session_id='{0}' and check_user(user_id,{1})",
                  Session["session_id"], user_id);

        string s2 = string.Format(@"update tr_p_temps set curr_price=0 where curr_id=0
    and session_id='{0}' and user_id={1}", Session["session_id"], user_id);

        string s3 = string.Format(@"update tr_p_temps set p_curr_price=0 where p_curr_id=0
           and session_id ='{0}'
        and check_user(user_id,{1})", Session["session_id"],
                     user_id);

        DB.fun f = define_db();
        f.ExecuteTransaction(new string[] { s, s2,s3 });
    }

    /// <summary>
    /// For an existing document, the fund is read from the first staging row by no_, so the stored
    /// fund wins over whatever the text field shows.
    /// </summary>
    public string get_fund_name() //get the name of fund account ,tried to mitigate multi user problem when there is no p_id
    {
        if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString().Length == 0)
            return fund_name.Text;

        DB.fun f = define_db();
        string sp = @"select b.name from tr_p_temps a,customers b where a.cash_id=b.id
                and p_id={0} and session_id='{1}' and user_id={2} and b.comp_id={3} order by no_ limit 1";
        return f.excute_query(sp, Session["doc_tr_id"], Session["session_id"], user_id, comp_id);
    }
    /// <summary>
    /// Saves staging into transactions. A reference number already used by another document of this
    /// fund is replaced first. A new document whose number still clashes is not saved. reset
    /// chooses between starting a new document and keeping this one open afterwards.
    /// </summary>
    void bill_save(bool reset)
    {
        DB.fun f = define_db();
        if (!f.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        if (f.get_doc_tr_id_check3(doc_ref_no.Text,int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, fund_name.Text, comp_id) > 0)
            set_doc_no(false);

        if (hf_opt.Get("cbVal").ToString() == "1")
            if (f.get_doc_tr_id_check2(doc_ref_no.Text, int.Parse(ASPxRadioButtonList2.Value.ToString()), tr_id.Text, comp_id) > 0)
                return;

        delete_cash_transactions();

        object[] s = new object[14];
        s[0] = tr_id.Text;
        // p_amount is the staged total of the document as computed by get_doc_account_pending.
        s[1] = f.get_doc_account_pending(Session["session_id"].ToString(), user_id,
                                        tr_id.Text, comp_id);
        s[2] = remarks.Text;
        s[3] = doc_ref_no.Text;
        s[4] = date_.Text;
        s[5] = "-3";
        s[6] = int.Parse(ASPxRadioButtonList2.Value.ToString());
        s[7] = fund_name.Text;
        s[8] = Session["session_id"];
        s[9] = user_id;
        s[10] = comp_id;
        s[11] = user_id;
        s[12] = cc_cus_id.Value ;
        if (s[12] == null)
            s[12] = SqlBoolean.Null;
        s[13] = ASPxRadioButtonList3.Value;
        if (s[13] == null)
            s[13] = SqlBoolean.Null;

        // When editing, the r_user_id already recorded on the saved rows is kept instead of the
        // current user.
        if (hf_opt.Get("cbVal").ToString() == "2" && Session["doc_tr_id"] != null && Session["doc_tr_id"].ToString() != "")
            s[11] = f.excute_query(@"select distinct r_user_id from transactions where p_id={0} and comp_id={10} 
   and bill_id=-3 and p_id<>0", s);

        // st stamps the header onto staging, st2 deletes the saved rows, st3 copies the staging
        // rows across, and st4 adds the counter row. All of them share one argument array, so
        // placeholder numbers must match s.
        string st = @"update tr_p_temps set
p_amount={1},p_remarks='{2}',p_ref_no='{3}',p_date=date('{4}'),date_=date('{4}'),bill_id='{5}',tr_type='{6}',
cash_id=(select id from customers where name='{7}' and comp_id='{10}'),pay_id={13}
where p_id={0} and session_id='{8}' and user_id='{9}'
";

        string st2 = @"delete from transactions 
where p_id={0} and comp_id='{10}' and bill_id=-3 and p_id<>0 ";

        string st3 = @"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
    ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
    p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod ,param1,param2,user_id,r_user_id,comp_id
,cc_cus_id,pay_id,cheque_no,cheque_date)

    select p_id,p_amount,p_remarks,p_ref_no
,cus_id,t_cus_id,out,in_,curr_id,p_curr_id,bill_id,remarks,date_,p_date,curr_price,p_curr_price,tr_type,
cash_id,curr_mod ,param1,param2,user_id,{11},{10} ,cc_cus_id,pay_id,cheque_no,cheque_date
     from tr_p_temps where p_id={0} and session_id='{8}' and user_id='{9}' ";
        // Adds one counter row (limit 1) on the fund account: out is the total, in_ is negated,
        // and remarks join the type name, '/' plus p_remarks when present, and '#' plus the
        // reference number, e.g. name/rent#13.
        string st4 = @"insert into transactions(p_id,p_amount,p_remarks,p_ref_no
          ,cus_id,t_cus_id,out,""in"",curr_id,p_curr_id,bill_id,remarks,date_,
          p_date,curr_price,p_curr_price,tr_type,cash_id,curr_mod,param2,user_id,r_user_id,comp_id
,p_cc_cus_id,pay_id)
          select p_id,p_amount,p_remarks,p_ref_no
          ,cash_id,t_cus_id
          ,'{1}',in_*-1,
          p_curr_id, p_curr_id
          , bill_id, 
(select name from tran_type where id={6})||
(case when p_remarks=null or p_remarks='' then '' else
'/' || p_remarks end)
          || '#' || p_ref_no,
          date_, p_date,
          p_curr_price, p_curr_price
          , tr_type, cash_id, curr_mod, param2,user_id,{11},{10},{12},{13}
           from tr_p_temps where p_id={0} and session_id='{8}' and user_id='{9}' 
order by p_id desc limit 1 ";

        int result = 0;
        // Editing needs pageEdit and replaces the saved rows; a new document needs pageAdd and
        // only inserts. Without add permission on a new document the user is sent to login, while
        // an edit without pageEdit just leaves result 0.
        if (hf_opt.Get("cbVal").ToString() == "2")
        {
            if (pageEdit)
                result = f.ExecuteTransaction(new string[] { st, st2, st3, st4 }, s);
        }
        else if (pageAdd)
                result = f.ExecuteTransaction(new string[] { st, st3, st4 }, s);
        else
        {
            redirect_login();
            return;
        }
        if (result > 0)
        {
            // Saving with reset remembers the id in doc_p_tr_id and opens a blank document;
            // otherwise the document stays open as doc_tr_id.
            if (reset)
            {
                Session["doc_p_tr_id"] = s[0];
                tr_id.Text = "";
                ASPxFormLayout1.DataBind();
                reset_fields(true);

            }
            else
            {
                Session["doc_tr_id"] = s[0] ;
                tr_id.Text = Session["doc_tr_id"].ToString();
                ASPxFormLayout1.DataBind();
                reset_fields(false);
            }


            refresh_gv();
        }
        // A prevPage item in the request context sends the client back there after saving.
        if (Context.Items["prevPage"] != null)
            ASPxWebControl.RedirectOnCallback(Context.Items["prevPage"].ToString());
    }


    /// <summary>
    /// Deletes the saved rows of this document and type after the license, empty-grid and
    /// permission checks. Arguments are positional, so the statement's {0}, {6} and {10} are the
    /// id, type and company. reset_fields(true) then clears staging.
    /// </summary>
    void bill_delete()
    {

        DB.fun f = define_db();
        if (!f.check_lisence())
        {
            ASPxWebControl.RedirectOnCallback("/pages/contact_us.aspx");
            return;
        }
        if (ASPxGridView1.VisibleRowCount == 0)
            return;
        if (!pageDelete)
        {
            redirect_login();
            return;
        }
        string s = @"delete from transactions 
where p_id={0} and comp_id='{10}' and bill_id=-3 and p_id<>0 and tr_type={6}
";

        int result = f.ExecuteTransaction(new string[] { s },
        tr_id.Text, GetTotalSummaryValue(),
       
        remarks.Text, doc_ref_no.Text,
        date_.Text, "-3", int.Parse(ASPxRadioButtonList2.Value.ToString()),
       fund_name.Text, Session["session_id"], user_id, comp_id
        );
        if (result > 0)
        {
            tr_id.Text = "";
            reset_fields(true);
            refresh_gv();
        }
    }

    void restore_fund_name()
    {
        if(hf.Contains("cbVal"))
            hf.Get("cbVal");
    }
    /// <summary>
    /// Each callback parameter selects one action: -200 existing-document buttons, -300 refresh, 1
    /// save-and-new, -1 delete, 2 header change, 3 fund change, 4 type change, 5 and 13 print, 14
    /// pay_id change. Any other non-numeric text that matches no customer opens account creation.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        get_user_info();
        restore_fund_name();

        if (e.Parameter.Length > 0)
        {

            if (e.Parameter.ToString().Equals("-200"))
            {
                hide_controls(true);
            }
            else if (e.Parameter.ToString().Equals("-300"))
            {
                reset_fields(false);
            }
            else if (e.Parameter.ToString().Equals("1"))
            {

                // A non-default currency with no exchange price for the document date opens the
                // price popup instead of saving.
                if (curr.Value.ToString() != "0" &&
                   check_curr_price_exist(curr.Value.ToString(), date_.Text.ToString()) == 0)
                {
                    add_currency_price();
                }
                else
                    bill_save(true);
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
                if (hf.Get("cbVal") != null)
                    update_doc_total(false);
                // Rebinds the account list with the new fund name as its fund_name parameter.
                SqlDataSource_accounts.SelectParameters["fund_name"].DefaultValue = fund_name.Text;
                SqlDataSource_accounts.DataBind();

            }
            else if (e.Parameter.ToString().Equals("4"))
            {

                Session["tr_type"] = ASPxRadioButtonList2.Value;
                // On a new document, a type change sends the client to add_doc.aspx with the new
                // type; an existing document just takes a new reference number. Staging rows are
                // rewritten with the new type either way.
                if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString()=="" )
                {
                    ASPxCallbackPanel1.JSProperties["cp_redirect2"] = true;
                    ASPxCallbackPanel1.JSProperties["cp_redirect_url2"] = "add_doc.aspx?t=" + ASPxRadioButtonList2.Value;
                }
                else
                    set_doc_no(false);
                update_doc_total(true);
            }
            else if (e.Parameter.ToString().Equals("5"))
            {
                print_bill();
            }
            else if (e.Parameter.ToString().Equals("13"))
            {
                print_bill2();
            }
            else if (e.Parameter.ToString().Equals("14"))
            {
                // Switching pay_id relabels the cheque fields. A new document is reset so the
                // default fund follows the new pay_id, then renumbered.
                cheque_feature();
                if (Session["doc_tr_id"] == null || Session["doc_tr_id"].ToString() == "")
                {
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                    set_doc_no(true);
                }
                else
                    set_doc_no(false);


            }
            else if (!is_number(e.Parameter.ToString()) &&
                check_cus_exist(e.Parameter.ToString(), comp_id) == 0)
            {

                if (ASPxRadioButtonList2.Value.ToString() != Request.QueryString["t"])//don't refresh  
                {
                    ASPxFormLayout1.DataBind();
                    reset_fields(true);
                }
                add_account_screen(e.Parameter.ToString());

            }
        }
    }


    /// <summary>
    /// Saves without reset so the id stays on the form, then asks the client through cp_redirect to
    /// open print_doc.aspx for that document and type.
    /// </summary>
    void print_bill()
    {
        bill_save(false);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["doc_p_tr_id"] = tr_id.Text;

        Session["tr_type"] = ASPxRadioButtonList2.Value;
        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
    }

    /// <summary>
    /// Saves with reset, so doc_p_tr_id set by bill_save names the just-saved document; no redirect
    /// happens when no id was stored.
    /// </summary>
    void print_bill2()
    {
        bill_save(true);
        if (hf_opt.Get("cbVal").ToString() == "2")
            Session["doc_p_tr_id"] = tr_id.Text;

        if (Session["doc_p_tr_id"] == null)
            return;
        Session["tr_type"] = ASPxRadioButtonList2.Value;
        ASPxCallbackPanel1.JSProperties["cp_redirect"] = true;
        ASPxCallbackPanel1.JSProperties["cp_redirect_url"] = "print_doc.aspx";
    }


    protected void account_money_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }


    protected void CancelEditing(System.ComponentModel.CancelEventArgs e)
    {
        e.Cancel = true;
        ASPxGridView1.CancelEdit();
    }



    /// <summary>
    /// Deletes run first. If RowValidating flagged an unknown account through cpHasErrors, inserts
    /// and updates are skipped and e.Handled stays false. Otherwise, rows are written through the
    /// staging helpers and Handled stops the grid from applying the changes itself.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, ASPxDataBatchUpdateEventArgs e)
    {
        get_user_info();
        restore_fund_name();
        ASPxGridView gridView = sender as ASPxGridView;
        foreach (ASPxDataDeleteValues values in e.DeleteValues)
            delete_row(values.Values, values.Keys);

        if (gridView.JSProperties.ContainsKey("cpHasErrors") && (bool)gridView.JSProperties["cpHasErrors"]) //this flag used for bulk adding
        {
            e.Handled = false;
            return;
        }
        foreach (ASPxDataInsertValues values in e.InsertValues)
            insert_row(values.NewValues);

        foreach (ASPxDataUpdateValues values in e.UpdateValues)
            update_row(values.NewValues, values.Keys);

        e.Handled = true;
    }

    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        
    }


    /// <summary>
    /// New grid rows default to the header currency, or 0 when none is chosen.
    /// </summary>
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        if (curr.Value == null)
            e.NewValues["curr_name"] = 0;
        else
            e.NewValues["curr_name"] = curr.Value;
    }

    protected void ASPxGridView1_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
    {
        update_row(e.NewValues , e.Keys);
    }

    /// <summary>
    /// Marks empty required cells. It skips rows whose account is the fund, and treats a
    /// non-numeric account value as not found, setting client flags that offer account creation.
    /// </summary>
    protected void ASPxGridView1_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        DB.fun f = define_db();
        col_names.Clear();
        col_names.Add("cus_name");
        col_names.Add("curr_name");
        col_names.Add("amount");
        foreach (GridViewColumn column in ASPxGridView1.Columns)
        {
            GridViewDataColumn dataColumn = column as GridViewDataColumn;
            if (dataColumn == null) continue;
            if (col_names.Contains(dataColumn.FieldName) && e.NewValues[dataColumn.FieldName] == null)
            {
                e.Errors[dataColumn] = "*Required";
            }
        }

        if (e.NewValues["cus_name"] == null)
            return;
        if (e.NewValues["cus_name"].ToString() == fund_name.Text)
            return;
        if (!is_number(e.NewValues["cus_name"].ToString()))
        {
            e.Errors[ASPxGridView1.Columns["cus_name"]] = e.NewValues["cus_name"].ToString() + ":Not found";

            ASPxGridView1.JSProperties["cpHasErrors"] = true;
            ASPxGridView1.JSProperties["cpAddAccount"] = true;
            ASPxGridView1.JSProperties["cpCusName"] = e.NewValues["cus_name"].ToString();
        }


        if (e.NewValues["amount"] == null)
            return;

        // For type 6, when sys_conf row 14 is "0", the row is checked against the fund balance.
        // Example: balance 1000, pending 700, an edited row going from 200 to 600 gives 500 + 600
        // = 1100, which exceeds 1000, so the error shows 500 remaining.
        if (Session["tr_type"] != null && Session["tr_type"].ToString() == "6")
        {
            string disable_ = f.excute_query("select value_ from sys_conf where id=14");
            if (disable_ == "0")
            {

                double acc_bal = f.get_account_bal(fund_name.Text,
                                    comp_id, curr.Value.ToString());
                double bill_total = 0;
                  bill_total= f.get_doc_account_pending(Session["session_id"].ToString(), user_id,
                                        tr_id.Text,comp_id);
                double row_amount = double.Parse(e.NewValues["amount"].ToString());
                if (!e.IsNewRow)
                    bill_total -= double.Parse(e.OldValues["amount"].ToString());
                double rem_bal = acc_bal - bill_total;
                if (bill_total + row_amount > acc_bal)
                    e.Errors[ASPxGridView1.Columns["amount"]] = "رصيد " + fund_name.Text + " المتبقي: " + rem_bal;
            }
        }
    }

    /// <summary>
    /// Keeps only the first error reported for each column.
    /// </summary>
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }



    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        delete_row(e.Values, e.Keys);
    }

   

    protected void ASPxGridView1_FocusedRowChanged(Object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Reads the summary item tagged C2_Sum; First throws if no such item exists, and the result is
    /// returned without sign.
    /// </summary>
    protected object GetTotalSummaryValue()
    {
        ASPxSummaryItem summaryItem = ASPxGridView1.TotalSummary.First(i => i.Tag == "C2_Sum");

        return Math.Abs(double.Parse(ASPxGridView1.GetTotalSummaryValue(summaryItem).ToString()));
    }



    protected void btnAdd_Load(object sender, EventArgs e)
    {
        ((ASPxButton)sender).Visible = !ASPxGridView1.IsEditing;
    }

    protected void ASPxGridView1_ParseValue(object sender, ASPxParseValueEventArgs e)
    {
    }


    
    protected void ASPxGridView1_StartRowEditing(object sender, ASPxStartRowEditingEventArgs e)
    {
    }

    /// <summary>
    /// The header amount must match the grid total text exactly, e.g. a total of 1500 rejects
    /// "1500.00" with the error *1500.
    /// </summary>
    protected void amount_Validation(object sender, ValidationEventArgs e)
    {
        string total= GetTotalSummaryValue().ToString();
        if (total.Length == 0)
        {
            e.IsValid = true;
            return;
        }
        if (!amount.Text.Equals(total))
        {
            e.IsValid = false;
            e.ErrorText ="*"+ total;
        }
        else
        {
            e.IsValid = true;
            if (amount.Text.Length==0)
                amount.Text= total;
        }
    }

    protected void amount_ButtonClick(object source, ButtonEditClickEventArgs e)
    {
    }

    protected void ASPxFormLayout1_DataBinding(object sender, EventArgs e)
    {
    }

    protected void ASPxFormLayout1_LayoutItemDataBound(object sender, LayoutItemDataBoundEventArgs e)
    {
    }

    protected void ASPxPager1_PageIndexChanged(object sender, EventArgs e)
    {
    }



    /// <summary>
    /// Only the amount column gets custom text, formatted by format_number.
    /// </summary>
    protected void ASPxGridView1_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName == "amount")
                e.DisplayText = format_number(e.Value);

    }
    /// <summary>
    /// Clears the fund link's target.
    /// </summary>
    protected void fund_name_Init(object sender, EventArgs e)
    {
        ASPxHyperLink hl = (ASPxHyperLink)sender;
        hl.NavigateUrl = "";
    }
}
