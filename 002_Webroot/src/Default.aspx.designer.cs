public partial class _Default
{
    protected global::DevExpress.Web.ASPxRadioButtonList ASPxRadioButtonList2;
    protected global::DevExpress.Web.ASPxLabel last_backup_date, last_backup, app_ver, app_support;
    protected global::System.Web.UI.WebControls.LinkButton update_link;
}
