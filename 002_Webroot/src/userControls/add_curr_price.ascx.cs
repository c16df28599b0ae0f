using System;
using DevExpress.Web;
using dortenor;

// quick-add of a currency rate from the date of a bill, voucher or opening balance
public partial class userControls_add_curr_price : ControlBase
{
    protected void ASPxCallbackPanel_add_curr_Callback(object sender, CallbackEventArgsBase e)
    {
        define_db().excute_query_update_del(string.Format("insert into currency_price(curr_id,price,f_date) values((select id from currency where name='{0}'),{1},'{2}')",
            curr_name_.Text.Replace("'", "''"), curr_price_value.Number, curr_price_date_.Text.Replace("'", "''")));
        ASPxPopupControl_add_curr.ShowOnPageLoad = false;
    }
}
