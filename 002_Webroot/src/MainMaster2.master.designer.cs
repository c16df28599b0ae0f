public partial class MainMaster2
{
    protected global::DevExpress.Web.ASPxMenu ASPxMenu1;
    protected global::DevExpress.Web.Bootstrap.BootstrapMenu ASPxNavBar2;
}
