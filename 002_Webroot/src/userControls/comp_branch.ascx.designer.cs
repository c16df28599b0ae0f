public partial class userControls_comp_branch
{
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
}
