using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;

using dortenor;

public partial class userControls_excel_import_account : dortenor.ControlBase
{
    const string UploadDirectory = "~/UploadFiles/";
    private string comp_id = "0";
    private string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {

        reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        if (!IsPostBack)
        {

            reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();


            create_table();

            ASPxGridView1.DataBind();


            ASPxGridView1.ClientVisible = false;

        }


    }
    /// <summary>
    /// This is the same excel_log table as the items import, but this create lacks f9 and f10. This
    /// file writes only f1..f6.
    /// </summary>
    private void create_table()
    {
        DB.fun db = define_db();
        string qs1 = @"create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,
                        f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
        string qs2 = @"delete from excel_log where user_id=" + user_id;

        db.ExecuteTransaction(new string[] { qs1, qs2});
    }
    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {
        string extension = System.IO.Path.GetExtension(e.UploadedFile.FileName);

        // Only the client's extension is kept and the rest of the name is random, so same-named
        // uploads do not collide.
        string randomFileName = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), extension);
        string resultFileUrl = UploadDirectory + randomFileName;
        string resultFilePath = MapPath(resultFileUrl);

        e.UploadedFile.SaveAs(resultFilePath);
        string fileName = e.UploadedFile.FileName;
        string fileUrl = ResolveClientUrl(resultFileUrl);
        // Integer division truncates: 1,500 bytes shows as "1 KB".
        long fileSize = e.UploadedFile.ContentLength / 1024;

        e.CallbackData = fileName + "|" + fileUrl + "|" + (fileSize.ToString() + " KB");
        process_data(resultFilePath);
    }
    private void process_data(string file_name)
    {

        reset_sessions_info();

        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();
        // Each upload starts its own Excel COM instance, and the finally block quits it.
        Microsoft.Office.Interop.Excel.Application ExcelObj = new Microsoft.Office.Interop.Excel.ApplicationClass();

        if (ExcelObj != null)
        {
            Microsoft.Office.Interop.Excel.Workbook theWorkbook = null;
            try
            {
            // The workbook opens read-only, with tab as the delimiter for text files.
            theWorkbook =
             ExcelObj.Workbooks.Open(file_name, 0, true, 5, "", "", true,
                                                    Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t",
                                                    false, false, 0, true, 1, 0);

            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)theWorkbook.Sheets[1];



            Microsoft.Office.Interop.Excel.Range range = worksheet.UsedRange;

            int rowsNum = range.Rows.Count;
            int ColumnsNum = range.Columns.Count;




            DB.fun db = define_db();
            // This user's rows from an earlier upload are cleared before the new rows are
            // inserted.
            db.excute_query_update_del(@"delete from excel_log where user_id=" + user_id);

            // Row 1 is the header row and is skipped.
            for (int rw = 2; rw <= rowsNum; rw++)
            {
                // Slots 0..5 hold f1..f6 and slot 6 holds user_id. user_id is written unquoted
                // into the insert. f4 and f5 stay "0" when the sheet has fewer columns.
                string[] f = new string[7];
                f[3] = "0";
                f[4] = "0";
                f[6] = user_id;

                for (int cl = 1; cl <= ColumnsNum && cl <= 6; cl++)   // f1..f6; f[6] is the user id
                {
                    Microsoft.Office.Interop.Excel.Range cell = (worksheet.Cells[rw, cl]) as Microsoft.Office.Interop.Excel.Range;


                    string str = cell.get_Value(System.Reflection.Missing.Value) == null ? "" : cell.get_Value(System.Reflection.Missing.Value).ToString().Trim();

                    // Quotes are doubled because each value goes inside a quoted SQL literal.
                    f[cl - 1] = str.Replace("'", "''");
                }

                // Every row in the used range is inserted, blank ones included.
                string qs = String.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,user_id) values('{0}',
            '{1}','{2}','{3}','{4}','{5}',{6})", f);
                db.excute_query_update_del(qs);


            }


            }
            finally
            {
                if (theWorkbook != null)
                    theWorkbook.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                ExcelObj.Quit();
            }
        }


    }
    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {
        DB.fun db = define_db();
        if (e.Parameters.Length > 0 && e.Parameters.ToString().Equals("1"))
        {
            // A "0" from validate_excel_account with at least one staged row redirects to
            // add_account_tree.aspx. Any other result rebinds the grid and sets cpFailure.
            if (db.excute_query("select validate_excel_account(" + comp_id + "," + user_id + ")").Equals("0"))
            {
                if (db.excute_query(" select count(*) from excel_log where user_id=" + Session["user_id"].ToString()) != "0")
                {
                    ASPxWebControl.RedirectOnCallback("add_account_tree.aspx");
                }
            }
            else
            {
                ASPxGridView1.DataBind();

                ASPxGridView1.JSProperties["cpFailure"] = true;

            }

        }
    }
    protected void ASPxButton1_Command(object sender, CommandEventArgs e)
    {
        Response.Redirect("~/UploadFiles/Account_Sample.xlsx");
    }
}
