/*
 * Manages a company's cost-centre tree through a virtual tree view, a grid of one node's children
 * and a search combo. Group nodes are held in cc_account_tree and leaf entries in cc_customers.
 * GetDataTable loads all nodes into Session["Nodes"], and the tree builds each level from that
 * cache on demand. Session["cc_parent_id"] holds the node whose children the grid shows: the
 * custom callback and each insert or update set it, refresh_gv_datasource copies it into
 * SqlDataSource1's parameters, and InitNewRow uses it as the default parent. Every query takes its
 * company from ASPxComboBox1's value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web;
using System.Data;
using System.Collections;
using DevExpress.Web.Data;
using DevExpress.Web.Internal;

public partial class userControls_account_tree2_cc : dortenor.ControlBase
{

    /// <summary>
    /// These are defaults. Page_Load replaces comp_id and user_id from the session on every
    /// request.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";
    /// <summary>
    /// This is a per-request copy of the selected parent; the lasting value is
    /// Session["cc_parent_id"].
    /// </summary>
    string parent_id = "0";

    /// <summary>
    /// Doubles single quotes so the value fits a quoted SQL literal; for example, a'b becomes a''b.
    /// A null stays null.
    /// </summary>
    private static string sql_text(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Setup and the permission check run on every request before the session is read.
        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        VerifyPermission(class_permision.chart);
        if (!IsPostBack)
        {
            reset_sessions_info();
            VerifyPermission(class_permision.chart);
            // Grid insert and edit rights follow the pageAdd and pageEdit flags.
            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;
           comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();
            // The first company must be selected before GetDataTable runs, because that method
            // reads the combo value.
            ASPxComboBox1.DataBind();
            ASPxComboBox1.SelectedIndex = 0;
            // Nodes are cached in the session so that later tree callbacks can build levels
            // without querying again.
            Session["Nodes"] = GetDataTable();
            treeView.DataBind();
            treeView.ExpandAll();
            populate_search_data();
            Page.Title = "مراكز التكلفة";
        }

    }

    private void Page_LoadComplete(object sender, EventArgs e)
    {
     
    }
    protected void Page_Init(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
        }
    }

    /// <summary>
    /// Called for each level the tree shows. The root has no NodeName and uses parent "0". A node
    /// is a leaf only if no row names it as parent; for example, rows 10 (parent 0) and 101 (parent
    /// 10) make node 10 expandable. Every row is checked against all rows, so the work grows with
    /// the square of the row count.
    /// </summary>
    protected void treeView_VirtualModeCreateChildren(object source, TreeViewVirtualModeCreateChildrenEventArgs e)
    {
        List<TreeViewVirtualNode> nodes = new List<TreeViewVirtualNode>();
        // Needs Session["Nodes"] to be filled. The names ID, Title and ParentID still find the
        // query's lower-case columns, because DataTable column lookup falls back to ignoring case
        // when no exact match exists.
        DataTable dt = Session["Nodes"] as DataTable;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string id = e.NodeName == null ? "0" : e.NodeName.ToString();
            if (dt.Rows[i]["ParentID"].ToString() == id)
            {
                TreeViewVirtualNode node = new TreeViewVirtualNode(dt.Rows[i]["ID"].ToString(), dt.Rows[i]["Title"].ToString());
                nodes.Add(node);
               
                // to show the "+" button to expand or collapse  
                node.IsLeaf = true;
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    if (dt.Rows[j]["ParentID"].ToString() == node.Name)
                    {
                        node.IsLeaf = false;
                        break;
                    }
                }
            }
        }
        e.Children = nodes;
    }
    private DataTable GetDataTable()
    {
        DataTable dt = new DataTable();       
        // Unions leaf entries, keyed by acc_no, with group nodes, keyed by id, all as text. A
        // leaf's first sort key is its parent's id, which equals that parent's own key, so leaves
        // sort next to their parent. Ties fall to the second key in descending order.
        string sql = 
      @"select a.acc_id id,a.acc_name title,a.parent_id parentid,a.id_no
from
(
select a.acc_no::text as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
(select b.name from cc_account_tree b where b.id = a.acc_p_id and a.comp_id=b.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
	,a.acc_no id_no
from cc_customers a
where a.comp_id={0}
union
select a.id::text,  a.id::text order_id
,id as acc_id, name as acc_name, parent_id::text,
(select b.name from cc_account_tree b where b.id = a.parent_id and a.comp_id=b.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
	,a.id
  from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
	) as a";
        DB.fun db = define_db();
        // The combo value fills the {0} company slots.
        dt = db.Get_Data(sql, ASPxComboBox1.Value.ToString());        
        return dt;
    }


    protected void ASPxGridView1_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        // Type "0" adds a group node and type "1" adds a leaf entry.
        if (e.NewValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int parent_id = int.Parse(e.NewValues["parent_id"].ToString());
            // The new id comes from get_acc_no_cc for the parent and company. {0} is the name and
            // {1} the company, and both are passed along with the statement.
            string str = "insert into cc_account_tree(id,name,parent_id,p,comp_id) values(get_acc_no_cc(" +
                parent_id + ",{1}),'{0}'," + parent_id + ",1,'{1}')";
            db.excute_query_update_del(str, e.NewValues["acc_name"], ASPxComboBox1.Value);
            // Remembering the parent keeps the grid on the same node after the refresh and
            // pre-fills the next new row.
            Session["cc_parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else
            if (e.NewValues["acc_type"].ToString().Equals("1"))
            {
                DB.fun db = define_db();
                int parent_id = int.Parse(e.NewValues["parent_id"].ToString());
                // Arguments 1-3 are passed as null so that the parent and company land on {4} and
                // {5}.
                string str = 
         @"insert into cc_customers(name,acc_p_id,comp_id,acc_no) 
             values('{0}','{4}','{5}',(select get_acc_no_cc({4},{5})) )";
                db.excute_query_update_del(str,
                    e.NewValues["acc_name"], null, null, null
                   , e.NewValues["parent_id"], ASPxComboBox1.Value);
                Session["cc_parent_id"] = e.NewValues["parent_id"];
                refresh_gv_datasource();
            
                // The node cache is reloaded so the next tree rebuild includes the new entry.
                Session["Nodes"] = GetDataTable();
                ASPxGridView1.CancelEdit();
                e.Cancel = true;
            }
        // cpParentValue hands the current parent to client script when the callback returns.
        ASPxGridView1.JSProperties["cpParentValue"] = Session["cc_parent_id"];
    }

    protected void ASPxGridView1_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        ASPxGridView1.DetailRows.CollapseAllRows();
        // The key must be a boxed int, or the cast throws.
        int id = (int)e.Keys[0];
        if (e.OldValues["acc_type"].ToString().Equals("0"))
        {
            DB.fun db = define_db();
            int new_parent_id = int.Parse(e.NewValues["parent_id"].ToString());
            // Rows with admin = 1 are not renamed, and the company must match.
            string str = @"update cc_account_tree set name='{0}' where id={1} and admin<>1
 and comp_id={2}";
            db.excute_query_update_del(str, e.NewValues["acc_name"], id, ASPxComboBox1.Value);
            Session["cc_parent_id"] = e.NewValues["parent_id"];
            refresh_gv_datasource();
            ASPxGridView1.DataBind();
            ASPxGridView1.CancelEdit();
            e.Cancel = true;
        }
        else
            if (e.OldValues["acc_type"].ToString().Equals("1"))
            {
                DB.fun db = define_db();
                int new_parent_id = int.Parse(e.NewValues["parent_id"].ToString());
                // Argument 5 is the row id compared with id_no, and arguments 1-3 fill no
                // placeholder.
                string str = string.Format
           (@"update cc_customers set name='{0}'
            ,acc_p_id='{4}' where id_no={5} and id>0",
          sql_text(e.NewValues["acc_name"]), null, null, null
         , e.NewValues["parent_id"]
         , id);
                db.excute_query_update_del(str);
                Session["cc_parent_id"] = e.NewValues["parent_id"];
                refresh_gv_datasource();
                ASPxGridView1.DataBind();
                ASPxGridView1.CancelEdit();
                e.Cancel = true;
            }
        ASPxGridView1.JSProperties["cpParentValue"] = Session["cc_parent_id"];
    }

    protected void ASPxGridView1_DetailRowGetButtonVisibility(object sender, ASPxGridViewDetailRowButtonEventArgs e)
    {
        // The detail button shows only for ids that DoSelect put in the session list.
        if (!((ArrayList)Session["SelectResult"]).Contains((e).KeyValue))
            e.ButtonState = GridViewDetailRowButtonState.Hidden;

    }
    protected void ASPxGridView1_DataBinding(object sender, EventArgs e)
    {
        DoSelect();
    }
    void DoSelect()
    {
        // Returns ids of group nodes in this company that have a leaf entry or a child group,
        // matched within the same company.
        string str = @"select  a.id from cc_account_tree a,cc_customers b 
        where a.id=b.acc_p_id and a.comp_id=b.comp_id  and b.comp_id={0}
        union select a.id from cc_account_tree a,cc_account_tree b where a.id=b.parent_id
 and a.comp_id=b.comp_id and a.comp_id={0}";

        DB.fun db = define_db();
        ArrayList list = new ArrayList();
        DataTable dr = db.Get_Data(str, ASPxComboBox1.Value);
        foreach (DataRow oRow in dr.Rows)
            list.Add(oRow["id"]);

        Session["SelectResult"] = list;
    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        if (e.Column.FieldName == "acc_name")
            e.Editor.Focus();
        // Every text editor gets the client editor_KeyDown handler, and other editors are skipped.
        ASPxTextBox textBox = e.Editor as ASPxTextBox;
        if (textBox == null)
            return;
        textBox.ClientSideEvents.KeyDown = "editor_KeyDown";
    }
    protected void ASPxGridView1_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // The parameter is a group name. Its id in this company becomes the grid's parent, or "-1"
        // when no group has that name. An empty parameter returns to the top level "0".
        if (e.Parameters.ToString().Length > 0)
        {
            DB.fun db = define_db();
            string sql = "select id from cc_account_tree where name='{0}' and comp_id={1} ";
            parent_id = db.excute_query(sql, e.Parameters.ToString(), ASPxComboBox1.Value);
            if (parent_id == null)
                parent_id = "-1";
            Session["cc_parent_id"] = parent_id;
        }
        else
            Session["cc_parent_id"] = "0";
        refresh_gv_datasource();
        ASPxGridView1.DataBind();
    }

    /// <summary>
    /// Copies Session["cc_parent_id"], or "0" when it is unset, into both of SqlDataSource1's
    /// parent select parameters before the grid binds.
    /// </summary>
    void refresh_gv_datasource()
    {
        if (Session["cc_parent_id"] == null)
            parent_id = "0";
        else
            parent_id = Session["cc_parent_id"].ToString();
        SqlDataSource1.SelectParameters["acc_p_id"].DefaultValue = parent_id;
        SqlDataSource1.SelectParameters["parent_id"].DefaultValue = parent_id;
     }
    protected void ASPxCallbackPanel1_Callback(object sender, CallbackEventArgsBase e)
    {
        // Any non-empty parameter reloads the node cache and rebuilds the tree fully expanded.
        if (e.Parameter.Length > 0)
        {
            Session["Nodes"] = GetDataTable();
            treeView.RefreshVirtualTree();
            treeView.DataBind();
            treeView.ExpandAll();
        }
    }
    protected void treeView_ExpandedChanging(object source, TreeViewNodeCancelEventArgs e)
    {
      
    }
    /// <summary>
    /// Matches the filter text anywhere in the id, name and parent name joined together. For
    /// example, the filter "10" matches id 101 or a name containing 10.
    /// </summary>
    protected void ASPxComboBox_OnItemsRequestedByFilterCondition_SQL(object source, ListEditItemsRequestedByFilterConditionEventArgs e)
    {
        DB.fun db = define_db();
        string sql = @"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from cc_account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from cc_customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from cc_account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
) as a where (a.acc_id::text||a.acc_name||a.acc_parent) like '%'||{1}||'%'";
        DataTable gt = db.Get_Data(sql, ASPxComboBox1.Value.ToString(), e.Filter);
        ASPxComboBox2.DataSource = gt;
        ASPxComboBox2.DataBind();
    }
    protected void ASPxComboBox_OnItemRequestedByValue_SQL(object source, ListEditItemRequestedByValueEventArgs e)
    {
      
    }


    protected void FilterMinLengthSpinEdit_ValueChanged(object sender, EventArgs e)
    {
        // Sets how many characters must be typed before ASPxComboBox2 starts filtering.
        ASPxComboBox2.FilterMinLength = (int)((ASPxSpinEdit)sender).Number;
    }
    /// <summary>
    /// Fills the search combo with every node of the company, unfiltered, on first load.
    /// </summary>
    void populate_search_data()
    {
        DB.fun db = define_db();
        string sql = @"
select a.acc_id,a.acc_name,a.acc_parent
from(
select a.acc_no as acc_id, acc_p_id::text order_id ,a.id order_id2,name acc_name,acc_p_id::text parent_id,
        (select b.name from cc_account_tree b where b.id = a.acc_p_id and b.comp_id=a.comp_id ) acc_parent, 1 acc_type,gsm phone, a.email,a.address address
        from cc_customers a
        where a.comp_id={0}
        union
        select a.id,  a.id::text order_id
        ,id as acc_id, name as acc_name, parent_id::text,
        (select b.name from cc_account_tree b where b.id = a.parent_id and b.comp_id=a.comp_id ) acc_parent,0 acc_type,'' phone,'' email,'' address
      from cc_account_tree a where a.comp_id={0}  order by  order_id,order_id2 desc
) as a";
        DataTable gt = db.Get_Data(sql, ASPxComboBox1.Value.ToString());
        ASPxComboBox2.DataSource = gt;
        ASPxComboBox2.DataBind();
    }
    protected void ASPxGridView1_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        // New rows default to a leaf entry under the current parent.
        e.NewValues["acc_type"] = 1;
        if (Session["cc_parent_id"] != null)
            e.NewValues["parent_id"] = Session["cc_parent_id"].ToString();
    }
}
