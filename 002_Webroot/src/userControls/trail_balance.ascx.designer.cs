public partial class userControls_trail_balance
{
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
