/*
 * Role-privilege editor. A combo box picks a role, and ASPxGridView1 lists pages through
 * SqlDataSource_priv filtered by that role's id. Each page row has a detail vertical grid, and
 * every created row opens its detail. Batch edits write four privilege flags per page to
 * role_privilege, and a popup callback adds new roles. GetData is a static helper that returns the
 * account_tree children and customers under one parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using System.Web.UI.WebControls;
using dortenor;
public partial class userControls_roles2 : ControlBase
{

    /// <summary>
    /// Unions customers under reportsTo (ids shifted by 1000000, with one type label) and
    /// account_tree children of reportsTo (another label), ordered by acc_id. The arguments are
    /// formatted directly into the SQL text; the result is null if Select does not return a
    /// DataView.
    /// </summary>
    public static System.Data.DataView GetData(int reportsTo, Object comp_id)
    {
        System.Web.UI.WebControls.SqlDataSource ds = new System.Web.UI.WebControls.SqlDataSource();
        ds.ConnectionString = System.Configuration.ConfigurationManager.
            ConnectionStrings["connectionString"].ConnectionString;
        ds.ProviderName = System.Configuration.ConfigurationManager.
            ConnectionStrings["connectionString"].ProviderName;
        ds.SelectCommand = string.Format(@"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id={1}

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", reportsTo, comp_id, reportsTo);

        return ds.Select(
          System.Web.UI.DataSourceSelectArguments.Empty) as System.Data.DataView;
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {

            // Selecting the first role on the first load gives the later handlers a non-null
            // ASPxComboBox1.Value to read.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
        }



    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
        ASPxGridView1.DataBind();

    }
    protected void ASPxGridView1_HtmlRowPrepared(object sender, DevExpress.Web.ASPxGridViewTableRowEventArgs e)
    {

    }
    /// <summary>
    /// Each changed row is saved through update_item; Handled = true stops the grid's own
    /// data-source update.
    /// </summary>
    protected void ASPxGridView1_BatchUpdate(object sender, DevExpress.Web.Data.ASPxDataBatchUpdateEventArgs e)
    {
        string role_id = ASPxComboBox1.Value.ToString();
        foreach (DevExpress.Web.Data.ASPxDataUpdateValues item in e.UpdateValues)
        {
            string ad = item.Keys[0].ToString();
            update_item(role_id, item.NewValues, item.Keys);
        }
        e.Handled = true;

    }


    protected void ASPxGridView2_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

    }
    /// <summary>
    /// The array holds the page id, the role id and flags p1..p4. For privilege ii (1..4), the
    /// transaction gets the page id as {0}, the role id as {1} and ii as {2}. The delete always
    /// runs first, and a flag of 1 then inserts a row; otherwise the delete repeats, so a
    /// page/privilege pair ends with at most one row. Rows for role 0 are never deleted. The flags
    /// must be boxed ints, because the (int) unboxing fails on anything else.
    /// </summary>
    private void update_item(string role_id, System.Collections.Specialized.OrderedDictionary NewValues, System.Collections.Specialized.OrderedDictionary Keys)
    {
        object[] a = new object[6];
        a[0] = Keys["id"];
        a[1] = role_id;
        a[2] = NewValues["p1"];
        a[3] = NewValues["p2"];
        a[4] = NewValues["p3"];
        a[5] = NewValues["p4"];

        string[] qs = new string[2];

        for (int ii = 1; ii <= 4; ii++)
        {
            qs[0] = @"delete from role_privilege where role_id={1} 
        and page_priv_id=(select id from page_privilege where page_id={0} and priv_id={2}) 
        and role_id<>0";
            if ((int)a[ii + 1] == 1)
                qs[1] = @"insert into role_privilege(role_id,page_priv_id)
                values({1} ,(select id from page_privilege where page_id={0} and priv_id={2}))";
            else
                qs[1] = qs[0];
            DB.fun db = define_db();
            db.ExecuteTransaction(qs, a[0], a[1], ii);

        }

    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView2_RowUpdating1(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {

    }
    protected void ASPxGridView2_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

    }
    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {

    }
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {


        DevExpress.Web.ASPxVerticalGrid detailGrid = sender as DevExpress.Web.ASPxVerticalGrid;
        // Stores the expanded row's page key in Session for the detail grid's data source.
        Session["page_id"] = ASPxGridView.GetDetailRowKeyValue(detailGrid).ToString();

        SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();

    }
    protected void ASPxGridView2_RecordUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)


    {
        string role_id = ASPxComboBox1.Value.ToString();
        string page_priv_id = e.Keys[0].ToString();
        int is_enable = (int)e.NewValues["enable_"];

        // Cancelling stops the data source from writing the vertical-grid record.
        e.Cancel = true;
    }
    protected void btOK_Click(object sender, EventArgs e)
    {
        pcLogin.ShowOnPageLoad = false;
    }
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {

        if (e.Parameter == "customsave")
        {
            DB.fun db = define_db();
            // The role name is written with single quotes doubled inside the SQL literal.
            db.excute_query_update_del(@"insert into roles(name) values('"
                + tbLogin.Text.Replace("'", "''") + "')");
            ASPxComboBox1.DataBind();
            ASPxGridView1.DataBind();
            // role_tab_active and cpRefresh are read by page and client code after the callback
            // returns.
            Session["role_tab_active"] = 1;
            pcLogin.ShowOnPageLoad = false;
            ASPxCallbackPanel1.JSProperties["cpRefresh"] = true;
            return;
        }

        // "0" rebinds the grid for the selected role; "refresh" first rebinds the combo, then
        // reloads the grid with every detail collapsed.
        if (e.Parameter == "0")
        {
            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();

        }
        else if (e.Parameter == "refresh")
        {

            ASPxComboBox1.DataBind();

            SqlDataSource_priv.SelectParameters["role_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.CollapseAll();
            ASPxGridView1.CollapseAll();



        }

    }

    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        // Every created row expands its detail row, so all details open whenever the grid renders.
        ASPxGridView1.DetailRows.ExpandRowByKey(e.KeyValue);
    }
    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
    {
        var rowIndex = e.VisibleIndex;
        // Rebinds the vertical grid inside the template of the row that changed; the lookup
        // returns null if the template has no ASPxGridView2 control.
        var detailGrid = ASPxGridView1.FindDetailRowTemplateControl(rowIndex, "ASPxGridView2") as ASPxVerticalGrid;
        detailGrid.DataBind();

    }

}
