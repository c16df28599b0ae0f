public partial class userControls_report_other_template
{
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::DevExpress.Web.ASPxGridViewExporter Exporter;
}
