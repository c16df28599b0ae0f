public partial class userControls_currency
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1, ASPxGridView2;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
}
