/*
 * Edits currencies in one grid and their dated price rows in a second grid, with edit rights taken
 * from the CURRENCY permission. Choosing a currency sends its id through a custom callback, which
 * filters the second grid's data source and stores the id in Session["curr_id"], so new rows
 * default to that currency and today's date. Every insert, update or delete in the second grid
 * starts a background thread that runs the database function update_curr_trs.
 */
using System;
using System.Web.UI;

using dortenor;

using DevExpress.Web;
using DevExpress.Data;
using DevExpress.Web.Data;

public partial class userControls_currency : ControlBase
{
   

    protected void Page_Load(object sender, EventArgs e)
    {


        // The permission is checked on every request, including postbacks and callbacks, not only
        // on the first load.
        VerifyPermission(TransType.CURRENCY); 
        if (!IsPostBack)
        {
            VerifyPermission(TransType.CURRENCY);

            ASPxGridView1.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView1.SettingsDataSecurity.AllowEdit = pageEdit;

            ASPxGridView2.SettingsDataSecurity.AllowInsert = pageAdd;
            ASPxGridView2.SettingsDataSecurity.AllowEdit = pageEdit;
            ASPxGridView2.SettingsDataSecurity.AllowDelete = pageDelete;

            ASPxGridView1.DataBind();


        }

    }

    protected void ASPxGridView2_InitNewRow(object sender, ASPxDataInitNewRowEventArgs e)
    {
        e.NewValues["f_date"] = DateTime.Now.Date;


        // A missing curr_id or "0" leaves the currency blank. Any other value must be an integer,
        // or int.Parse throws.
        if (Session["curr_id"] != null && !Session["curr_id"].ToString().Equals("0"))
            e.NewValues["curr_id"] = int.Parse(Session["curr_id"].ToString());
    }

    protected void ASPxGridView1_FocusedRowChanged(object sender, EventArgs e)
    {
       
    }
    protected void ASPxGridView2_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {


        // Any non-empty parameter is treated as a currency id and fills both curr_id and curr_id2
        // in the select query before the rebind.
        if (e.Parameters.Length > 0)
        {
            SqlDataSource2.SelectParameters["curr_id"].DefaultValue = e.Parameters.ToString();
            SqlDataSource2.SelectParameters["curr_id2"].DefaultValue = e.Parameters.ToString();

            Session["curr_id"] = e.Parameters.ToString();

            ASPxGridView2.DataBind();

        }
    }
   
    


    protected void ASPxGridView1_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

        // The name editor gets focus, and every text editor gets the editor_KeyDown client
        // handler; non-text editors return early.
        if (e.Column.FieldName.Equals("name"))
            e.Editor.Focus();


        ASPxTextBox txtBox = e.Editor as ASPxTextBox;
        if (txtBox == null) return;
        txtBox.ClientSideEvents.KeyDown = "editor_KeyDown";
    }

    protected void ASPxGridView2_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {

       

        // Same pattern as the first grid, except that price gets focus and the handler is
        // editor_KeyDown2.
        if (e.Column.FieldName.Equals("price"))
            e.Editor.Focus();


        ASPxTextBox txtBox = e.Editor as ASPxTextBox;
        if (txtBox == null) return;
        txtBox.ClientSideEvents.KeyDown = "editor_KeyDown2";
    }


    protected void ASPxGridView2_RowUpdated(object sender, ASPxDataUpdatedEventArgs e)
    {
        // Inserted, updated and deleted rows all start the same recalculation.
        update_curr_tr_thread();

    }
    protected void ASPxGridView2_RowInserted(object sender, ASPxDataInsertedEventArgs e)
    {
        update_curr_tr_thread();
    }
    protected void ASPxGridView2_RowDeleted(object sender, ASPxDataDeletedEventArgs e)
    {
        update_curr_tr_thread();
    }









    private void update_curr_tr()
    {

        define_db().excute_query_update_del("select update_curr_trs()");


    }
    private void update_curr_tr_thread()
    {


        // The thread is started and never joined, so the request returns without waiting for
        // update_curr_trs to finish.
        System.Threading.ThreadStart updateThreadStart = new System.Threading.ThreadStart(update_curr_tr);
        System.Threading.Thread updateThread = new System.Threading.Thread(updateThreadStart);

        // Start the thread
        updateThread.Start();

    }
}
