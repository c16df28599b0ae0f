public partial class _Test
{
    protected global::DevExpress.Web.ASPxButton ASPxButton1;
}
