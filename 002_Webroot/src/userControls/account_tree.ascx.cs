/*
 * Shows a company's chart of accounts in a DevExpress grid, mixing tree accounts from account_tree
 * with customer accounts from customers, and handles adding, renaming and numbering them. The grid
 * events run their own SQL writes, then cancel the grid's built-in operation and rebind so the
 * change shows. Each data bind reruns DoSelect, which stores in Session["SelectResult"] the ids of
 * accounts that have children, and the detail-row button check reads that list. The company comes
 * from ASPxComboBox1. CellEditorInitialize keeps the acc_no editor in a field so that a custom
 * callback in the same request can fill in a suggested account number.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Data;
using System.Data;
using System.Collections;

public partial class userControls_account_tree : dortenor.ControlBase
{

    /// <summary>
    /// These are defaults only. Page_Load overwrites both from the session on every request, so any
    /// handler that runs after it sees the session's company and user.
    /// </summary>
    private string comp_id="0";
    private string user_id="1";

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; for example, O'Neil
    /// becomes O''Neil. A null stays null, and string.Format then writes it as an empty string.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    /// <summary>
    /// Builds the child list of one tree node from two sources: customers whose acc_p_id is
    /// reportsTo, and accounts whose parent_id is reportsTo. reportsTo is written into the SQL
    /// text, while comp_id goes in as the named select parameter. Customer ids are shifted by one
    /// million, so customer 5 appears as 1000005.
    /// </summary>
    public static DataView GetData(int reportsTo, object comp_id)
    {
        SqlDataSource SqlDataSource1 = new SqlDataSource();
        SqlDataSource1.ConnectionString =
          ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        SqlDataSource1.ProviderName =
          ConfigurationManager.ConnectionStrings["connectionString"].ProviderName;
        SqlDataSource1.SelectCommand = string.Format(
      @"select a.id+1000000 acc_id,name acc_name,acc_p_id::text parent_id,
(select b.name from account_tree b where b.id = a.acc_p_id ) acc_parent, 'فرعي' acc_type,gsm phone,a.email,a.address address
from customers a where a.acc_p_id={0} and a.comp_id=?

union
select 
id as acc_id, name as acc_name, parent_id::text,
(select b.name from account_tree b where b.id = a.parent_id ) acc_parent,'رئيسي' acc_type,'' phone,'' email,'' address
  from account_tree a where a.parent_id={2}  order by  acc_id ", reportsTo, comp_id,reportsTo);
        SqlDataSource1.SelectParameters.Add("comp_id", Convert.ToString(comp_id));
        // In SqlDataSource's default DataSet mode, Select returns a DataView; in any other mode
        // the as-cast gives null.
        DataView view = SqlDataSource1.Select(DataSourceSelectArguments.Empty) as DataView;
        return view;
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Setup and the permission check run on every request, callbacks included, before the
        // session values are read.
        reset_sessions_info();
        VerifyPermission(TransType.ACCOUNT_TREE);
        // Session comp_id and user_id must already be set, because a missing key makes ToString
        // throw.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(TransType.ACCOUNT_TREE);
            // Toolbar buttons follow the pageAdd and pageEdit flags, and Delete is hidden in every
            // case.
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("New").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Import").ClientVisible = pageAdd;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Edit").ClientVisible = pageEdit;
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // Binding the company combo and selecting its first item gives every later query a
            // company value.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
            Page.Title = "دليل الحسابات";
        }
    }

    /// <summary>
    /// Type "0" adds a tree account and type "1" adds a customer. Any other value leaves the event
    /// to the grid.
    /// </summary>
    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());
            // The new id is the parent id followed by the smallest free suffix n. The search runs
            // from the child count plus one up to twice the table size plus one. For example,
            // parent 12 with children 121-123 in a 10-row table tries n = 4..21 and takes 124,
            // because '124' is not yet an id.
            string str = "insert into account_tree(id,name,parent_id,p) values(('" + parent_id + "'||(select min(n) from generate_series((select count(*)+1 from account_tree where parent_id=" + parent_id + "),(select 2*count(*)+1 from account_tree)) n where '" + parent_id + "'||n not in (select id::text from account_tree)))::integer,'" + sql_text(e.NewValues["acc_name"]) + "'," + parent_id + ",1)";
            db.excute_query_update_del(str);
            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            // Cancelling stops the grid from running its own insert after this hand-written one,
            // and CancelEdit closes the edit form.
            e.Cancel = true;
        }
        else
            if (e.NewValues["acc_type"].ToString().Equals("1"))
            {
                DB.fun db = define_db();
                int parent_id = int.Parse(e.NewValues["parent_id"].ToString());
                // The company here comes from the combo, not from the comp_id field.
                string str = string.Format(@"insert into customers(name,gsm,address,email,acc_p_id,acc_no,comp_id,vat_no) 
             values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                 sql_text(e.NewValues["acc_name"])
                , sql_text(e.NewValues["phone"])
                , sql_text(e.NewValues["address"])
                , sql_text(e.NewValues["email"])
                , sql_text(e.NewValues["parent_id"])
                , sql_text(e.NewValues["acc_no"]), sql_text(ASPxComboBox1.Value)
                , sql_text(e.NewValues["vat_no"]));
                db.excute_query_update_del(str);
                ASPxGridView1.DataBind();
                ASPxGridView1.CancelEdit();
                e.Cancel = true;
            }
    }

    /// <summary>
    /// The branch is chosen by the row's old acc_type, so a type chosen in the editor does not
    /// change which table is written.
    /// </summary>
    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();
        // The key must be a boxed int, or the cast throws.
        int id = (int)e.Keys[0];
        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int new_parent_id; int.TryParse(Convert.ToString(e.NewValues["parent_id"]), out new_parent_id);
            // Rows with admin = 1 are excluded, so they keep their name.
            string str = string.Format(@"update account_tree set name='{0}' where id={1} and admin<>1", sql_text(e.NewValues["acc_name"]), id);
            db.excute_query_update_del(str);
            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else
            if (e.OldValues["acc_type"].ToString().Equals("1"))
            {
                DB.fun db = define_db();
                int new_parent_id = int.Parse(e.NewValues["parent_id"].ToString());
                // The placeholders are numbered out of order. Argument 5 is the row id matched
                // against id_no, 6 is acc_no and 7 is vat_no.
                string str = string.Format
           (@"update customers set name='{0}',gsm='{1}',address='{2}',email='{3}'

            ,acc_p_id='{4}',acc_no='{6}',vat_no='{7}' where id_no={5} and id>0",
          sql_text(e.NewValues["acc_name"])
         , sql_text(e.NewValues["phone"])
         , sql_text(e.NewValues["address"])
         , sql_text(e.NewValues["email"])
         , sql_text(e.NewValues["parent_id"])
         , id
         , sql_text(e.NewValues["acc_no"])
         , sql_text(e.NewValues["vat_no"]));
                db.excute_query_update_del(str);
                ASPxGridView1.DataBind();
                ASPxGridView1.CancelEdit();
                e.Cancel = true;
            }
    }

    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        // Rows whose key is not in the list built by DoSelect get no expand button. DoSelect must
        // have run first, otherwise the missing session entry makes the Contains call throw.
        if (!((ArrayList)Session["SelectResult"]).Contains((e).KeyValue))
          e.ButtonState = GridViewDetailRowButtonState.Hidden;

    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        // Rebuilding the list on every bind keeps the detail buttons in step with inserts and
        // edits.
        DoSelect();
    }
    void DoSelect()
    {
        // Collects ids of accounts that have a customer of the chosen company or have a child
        // account. The second half of the union has no company condition.
        string str = @"select  a.id from account_tree a,customers b 
        where a.id=b.acc_p_id and b.comp_id={0}
        union select a.id from account_tree a,account_tree b where a.id=b.parent_id";

        DB.fun db = define_db();
        ArrayList list = new ArrayList();
        DataTable dr = db.Get_Data(str, ASPxComboBox1.Value);
        foreach (DataRow oRow in dr.Rows)
            list.Add(oRow["id"]);

        Session["SelectResult"] = list;
    }

    /// <summary>
    /// This is set only when the grid builds its acc_no editor during the current request, and it
    /// is not kept between requests.
    /// </summary>
    private ASPxTextBox acc_no_edit = null;
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "acc_name")
            e.Editor.Focus();
        if (e.Column.FieldName == "acc_no")
            acc_no_edit = e.Editor as ASPxTextBox;
    }
    /// <summary>
    /// Each parameter selects an action. "0" rebinds and collapses the details, "-1" switches to
    /// the company chosen in ASPxComboBox1, and "parent|kind" puts a suggested account number into
    /// the open acc_no editor.
    /// </summary>
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        if (e.Parameters == "0")
        {
          ASPxGridView1.DataBind();
            ASPxGridView1.DetailRows.CollapseAllRows();
        }
        if (e.Parameters == "-1")
        {
            // The select parameter's default value carries the combo's company into SqlDataSource1
            // for this bind.
            SqlDataSource1.SelectParameters["comp_id"].DefaultValue = ASPxComboBox1.Value.ToString();
            ASPxGridView1.DataBind();
            ASPxGridView1.FocusedRowIndex = -1;
        }
        if (e.Parameters.Contains("|"))
        {
            string[] sid = e.Parameters.Split(new char[] { '|' });
            // This acts only while an edit form with an acc_no editor exists in this request.
            if (acc_no_edit is ASPxTextBox)
            {
                ASPxGridView1.DataBind();
                if (sid.Length == 2)
                {
                    long parent_no;
                    // A non-numeric parent stops the handler here, before the value is placed into
                    // SQL text.
                    if (!long.TryParse(sid[0], out parent_no))
                        return;
                    DB.fun db = define_db();
                    string sql = "";
                    // Kind "0" reuses the free-suffix search from RowInserting, so "12|0" can
                    // yield 124. Any other kind asks get_acc_no for the parent and the session's
                    // company.
                    if (sid[1] == "0")
                        sql = "select '" + sid[0] + "'||min(n) from generate_series((select count(*)+1 from account_tree where parent_id=" + sid[0] + "),(select 2*count(*)+1 from account_tree)) n where '" + sid[0] + "'||n not in (select id::text from account_tree)";
                    else
                    sql = "select get_acc_no("+ sid[0]+","+comp_id+")";
                    acc_no_edit.Text = db.excute_query(sql);
                }
            }
        }
    }
    protected void ASPxGridView1_ToolbarItemClick(object source, ASPxGridViewToolbarItemClickEventArgs e)
    {
        // Export items write the grid through Exporter, and Import moves to the Excel import page.
        switch (e.Item.Name)
        {
            case "ExportToPDF":
                {
                    DB.fun db = new DB.fun();
                    db.export_pdf(this, Exporter, "دليل الحسابات");
                    break;
                }
            case "ExportToXLS":
                Exporter.WriteXlsToResponse("دليل الحسابات");
                break;
            case "ExportToXLSX":
                Exporter.WriteXlsxToResponse("دليل الحسابات");
                break;
            case "Import":
                Response.Redirect("excel_import_account.aspx");
                break;
            default:
                break;
        }
    }

    protected void ASPxGridView1_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
    }
    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
        if(ASPxGridView1.FocusedRowIndex == -1)
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
        object typee = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "acc_type");
        // When no value comes back for the focused row, the handler stops before rebinding.
        if (typee == null)
            return;
        // Delete stays hidden for both account types.
        if (typee.ToString().Equals("0"))
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
        else
            ASPxGridView1.Toolbars.FindByName("toolbar").Items.FindByName("Delete").ClientVisible = false;
        ASPxGridView1.DataBind();
    }
}
