using System;
using DevExpress.Web;
using dortenor;

// quick-add of an account from the account combos of bills, vouchers and opening balances
public partial class userControls_add_account : ControlBase
{
    protected virtual string insert_sql
    {
        // {1} is the parent account and {2} the company; the account number comes from get_acc_no
        // for that pair.
        get { return "insert into customers(name,acc_p_id,acc_no,comp_id) values('{0}',{1},get_acc_no({1},{2}),{2})"; }
    }

    protected void ASPxCallbackPanel2_Callback(object sender, CallbackEventArgsBase e)
    {
        // The company is read from the hidden field that the opening page set under "cpVal".
        define_db().excute_query_update_del(insert_sql, acc_name_add.Text, acc_parent_add.Value, hf_comp_id.Get("cpVal"));
        ASPxPopupControl2.ShowOnPageLoad = false;
    }
}
