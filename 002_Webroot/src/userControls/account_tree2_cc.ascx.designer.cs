public partial class userControls_account_tree2_cc
{
    protected global::DevExpress.Web.ASPxComboBox ASPxComboBox1, ASPxComboBox2;
    protected global::DevExpress.Web.ASPxTreeView treeView;
    protected global::DevExpress.Web.ASPxGridView ASPxGridView1;
    protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
}
