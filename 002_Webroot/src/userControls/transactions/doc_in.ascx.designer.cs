public partial class userControls_transactions_doc_in
{
    protected global::DevExpress.Web.ASPxCallbackPanel ASPxCallbackPanel1;
    protected global::DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxRadioButtonList ASPxRadioButtonList2;
    protected global::DevExpress.Web.ASPxRadioButtonList ASPxRadioButtonList3;
    protected global::DevExpress.Web.ASPxComboBox fund_name;
    protected global::DevExpress.Web.ASPxTextBox tr_id;
    protected global::DevExpress.Web.ASPxTextBox doc_ref_no;
    protected global::DevExpress.Web.ASPxDateEdit date_;
    protected global::DevExpress.Web.ASPxComboBox curr;
    protected global::DevExpress.Web.ASPxButtonEdit amount;
    protected global::DevExpress.Web.ASPxTextBox remarks;
    protected global::DevExpress.Web.ASPxComboBox cc_cus_id;
    protected global::DevExpress.Web.ASPxTextBox h_comp_id;
    protected global::DevExpress.Web.ASPxLabel curr_price_list;
    protected global::DevExpress.Web.ASPxButton btn_add;
    protected global::DevExpress.Web.ASPxButton btn_delete;
    protected global::DevExpress.Web.ASPxButton btn_print;
    protected global::DevExpress.Web.ASPxHiddenField hf;
    protected global::DevExpress.Web.ASPxHiddenField hf_opt;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_accounts;
    protected global::userControls_add_account add_account;
    protected global::userControls_add_curr_price add_curr_price;
}
