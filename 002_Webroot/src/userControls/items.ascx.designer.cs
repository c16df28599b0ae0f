public partial class userControls_items
{
    protected global::DevExpress.Web.ASPxHiddenField hf;
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView4;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource_unit_item;
    protected global::DevExpress.Web.ASPxPopupControl popup_add;
    protected global::DevExpress.Web.ASPxTextBox item_type_add;
    protected global::DevExpress.Web.ASPxPopupControl ASPxPopupControl2;
    protected global::DevExpress.Web.ASPxTextBox unit_add;
}
