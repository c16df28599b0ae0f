/*
 * Code-behind for a user control with two DevExpress grids. On the first load it hides the "new"
 * column of ASPxGridView1 when the session holds a user_id other than "0". Each grid's text
 * editors get a client-side keydown handler, with a different handler per grid, and new rows in
 * ASPxGridView2 start with is_active set to 1.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
public partial class userControls_comp_branch : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // The column is hidden only on the initial request; a missing user_id or a user_id of "0"
        // leaves it visible.
        if (!IsPostBack && Session["user_id"] != null && !Session["user_id"].ToString().Equals("0"))
        {
            ASPxGridView1.Columns["new"].Visible = false;

        }

    }
    protected void detailGrid_DataSelect(object sender, EventArgs e)
    {

    }
    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();
        // Editors that are not an ASPxTextBox make the cast return null, and they get no keydown
        // hook.
        DevExpress.Web.ASPxTextBox editor = e.Editor as DevExpress.Web.ASPxTextBox;

        if (editor == null)
            return;
        editor.ClientSideEvents.KeyDown = "editor_KeyDown";

    }
    protected void ASPxGridView2_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();
        DevExpress.Web.ASPxTextBox editor = e.Editor as DevExpress.Web.ASPxTextBox;

        if (editor == null)
            return;
        editor.ClientSideEvents.KeyDown = "editor_KeyDown2";


    }
    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {

    }
    protected void ASPxGridView2_InitNewRow(object sender, DevExpress.Web.Data.ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["is_active"] = 1;
    }
}
