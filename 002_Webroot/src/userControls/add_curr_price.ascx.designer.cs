public partial class userControls_add_curr_price
{
    protected global::DevExpress.Web.ASPxPopupControl ASPxPopupControl_add_curr;
    protected global::DevExpress.Web.ASPxTextBox curr_name_, curr_price_date_;
    protected global::DevExpress.Web.ASPxSpinEdit curr_price_value;
    protected global::DevExpress.Web.ASPxHiddenField hf_comp_id;
}
