public partial class userControls_setting_others
{
    protected global::DevExpress.Web.ASPxRadioButtonList printer_type, avg_type, cash_type_rl, bank_type_rl;
    protected global::DevExpress.Web.ASPxMemo thermal_remarks, account_remarks;
    protected global::DevExpress.Web.ASPxComboBox thermal_printer_name;
    protected global::DevExpress.Web.ASPxCheckBox qty_nevgative, cost_price, doc_negative, item_price_edit, paid_amount, bill_type, qr_bill, print_bill, cost_center, end_date;
}
