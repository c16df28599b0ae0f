/*
 * Imports a spreadsheet into excel_log, one row per sheet row, keyed by the signed-in user.
 * Page_Load reads the company and user ids from the session, and on the first load it makes sure
 * the table exists and empties this user's rows. An upload is checked by extension, saved under a
 * random name and read through Excel interop, replacing the user's rows. A grid callback with
 * parameter "1" then asks the database function validate_excel to check them. Success with rows
 * present moves on to items.aspx; otherwise the grid shows the rows and the client gets a failure
 * flag.
 */
#region Using Directives

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Web.Data;
#endregion

public partial class userControls_excel_import : dortenor.ControlBase
{
    /// <summary>
    /// The files are stored here under random names; MapPath turns this app-relative path into the
    /// disk path they are saved to.
    /// </summary>
    public const string UploadDirectory = "~/UploadFiles/";

    /// <summary>
    /// These defaults are replaced from the session on every load and again in process_data,
    /// because a control instance does not outlive its request.
    /// </summary>
    private string comp_id = "0";
    private string user_id = "1";

    protected void Page_Load(object sender, EventArgs e)
    {

        base.reset_sessions_info();
        // A missing comp_id or user_id session key makes ToString throw a NullReferenceException
        // here.
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();


        // Only the first load builds the table and clears old rows; postbacks and callbacks keep
        // the rows so the grid can show them.
        if (!IsPostBack)
        {
            base.reset_sessions_info();
            comp_id = Session["comp_id"].ToString();
            user_id = Session["user_id"].ToString();




            create_table();
            ASPxGridView1.DataBind();
            ASPxGridView1.ClientVisible = false;
         

        }
    }

    void create_table()
    {

        DB.fun db = define_db();


        //table columns
        string str = "create table if not exists excel_log(id serial,f1 text,f2 text,f3 text,f4 text,f5 text,f6 text,f7 text,f8 text,user_id integer,error text)";
        // The user id is written into the text, and ExecuteTransaction is called without args, so
        // command leaves both statements as they are.
        string str2 = "delete from excel_log where user_id=" + user_id;

        db.ExecuteTransaction(new string[] { str ,str2});
        
        // This runs outside the transaction, so when f9 and f10 already exist the failure is only
        // logged by excute_query and does not undo the create and delete above.
        db.excute_query("alter table excel_log add f9 text,add f10 text");



    }


    protected void ASPxUploadControl2_FileUploadComplete(object sender, DevExpress.Web.FileUploadCompleteEventArgs e)
    {


        //-----------------------------
        //دلوقتي بنحفظ التشكيله بي لوقتي
        string fileExtension = System.IO.Path.GetExtension(e.UploadedFile.FileName);
        // The extension match ignores case, so "Book.XLSX" is accepted; a name without an
        // extension gives "" and is rejected.
        if (!is_spreadsheet_extension(fileExtension))
        {
            e.IsValid = false;
            e.ErrorText = "Unsupported file type";
            return;
        }
        // The uploaded file's name never reaches the disk path; only its extension is kept on a
        // random name.
        string randomFileName = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), fileExtension);

        string filePath = UploadDirectory + randomFileName;

        string fileNameToSave = MapPath(filePath);

        e.UploadedFile.SaveAs(fileNameToSave);

        // returning some information about uploaded files

        string fileName = e.UploadedFile.FileName;
        string fileUrl = this.ResolveClientUrl(filePath);
        // Integer division truncates, so 1500 bytes gives "1 KB" and anything under 1024 bytes
        // gives "0 KB".
        long fileSizeInKB = e.UploadedFile.ContentLength / 1024;
        string fileSize = fileSizeInKB.ToString() + " KB";

        // The client receives "name|url|size". The file is already saved at this point, which
        // process_data needs because it opens the file from disk.
        e.CallbackData = fileName + "|" + fileUrl + "|" + fileSize;

        //---------------------
        //وبعدين نعدل علي الملف فعليا


        process_data(fileNameToSave);
    }


    private static bool is_spreadsheet_extension(string extension)
    {
        string[] allowed = { ".xls", ".xlsx", ".xlsm", ".xlsb", ".csv", ".txt", ".ods" };
        foreach (string ext in allowed)
        {
            if (string.Equals(ext, extension, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }


    /// <summary>
    /// This runs inside the upload callback, so the ids are read from the session again before the
    /// user's rows are replaced.
    /// </summary>
    void process_data(string file_name) {


        base.reset_sessions_info();
        comp_id = Session["comp_id"].ToString();
        user_id = Session["user_id"].ToString();


        // Starts an Excel instance through COM. The finally block below closes the workbook and
        // quits Excel even when reading throws.
        Microsoft.Office.Interop.Excel.Application ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
        if (ExcelApp != null)
        {


            Microsoft.Office.Interop.Excel.Workbook workBook = null;
            try
            {
            // Opens the saved copy read-only, so the import never writes back to the upload.
            workBook = ExcelApp.Workbooks.Open(  file_name,
                                                                                   0,
                                                                                   true,
                                                                                   5,
                                                                                   "",
                                                                                   "",
                                                                                   true,
                                                                                   Microsoft.Office.Interop.Excel.XlPlatform.xlWindows,
                                                                                   "\t",
                                                                                   false,
                                                                                   false,
                                                                                   0,
                                                                                   true,
                                                                                   1,
                                                                                   0);
            // Sheet indexes are one-based, so only the first sheet is read.
            Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Sheets[1];
            Microsoft.Office.Interop.Excel.Range range = sheet.UsedRange;

            // Row 1 is taken as the header, which is why the loop below starts at row 2.
            int noOfRow = range.Rows.Count;
            int noOfCol = range.Columns.Count;

            DB.fun db = define_db();
            // Each upload replaces this user's earlier rows rather than adding to them.
            db.excute_query_update_del("delete from excel_log where user_id=" + user_id);

          
            for (int i = 2; i <= noOfRow; i++)
            {


                // Slots 0 to 8 feed f1 to f9 and slot 9 feeds user_id. For a two-column row
                // "Pen","5", f3 and f4 get the preset "0" and f5 to f9 get "" because
                // string.Format writes null as empty. An empty third cell in a wider sheet
                // overwrites the preset with "".
                string[] str = new string[10];
                str[2] = "0";
                str[3] = "0";

                str[9] = user_id;

                for (int j = 1; j <= noOfCol && j <= 9; j++)   // f1..f9; str[9] is the user id
                {
                    Microsoft.Office.Interop.Excel.Range celll = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[i, j];
                    // An empty cell becomes "" and any other value becomes its trimmed text.
                    string col_value = celll.Value == null ? "" : celll.Value.ToString().Trim();

                    str[j - 1] = col_value.Replace("'", "''");

                   


                }//end for loop j

                // Through array covariance the string[] itself is the params object[], so {0} to
                // {9} map to its ten slots in order.
                string query1 = string.Format(@"insert into excel_log(f1,f2,f3,f4,f5,f6,f7,f8,f9,user_id) values('{0}',
            '{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')", str);

                // Rows whose first cell is empty, such as blank lines inside the used range, are
                // not stored.
                if (str[0].Length > 0)
                {
                    db.excute_query_update_del(query1);
                }

            }//end for loop i

            }
            finally
            {
                if (workBook != null)
                    workBook.Close(null, null, null);
                ExcelApp.Quit();
            }



        }//end if exist




    }


   

    protected void ASPxGridView1_CustomCallback(object sender, DevExpress.Web.ASPxGridViewCustomCallbackEventArgs e)
    {

        DB.fun db = define_db();

        //  benhandel az el call back 

        if (e.Parameters.Length > 0 && e.Parameters.ToString().Equals("1"))
        {

            // "0" from validate_excel means the user's rows passed. Any other result, including
            // null when the query fails, takes the else branch.
            if (db.excute_query("select validate_excel(" + comp_id + "," + user_id + ")").Equals("0"))
            {
                // When validation passes but the user has no rows, nothing happens and the
                // callback returns without a redirect.
                if (db.excute_query(" select count(*) from excel_log where user_id=" + Session["user_id"].ToString()) != "0")
                {

                    // RedirectOnCallback sends the browser on from inside the grid callback.
                    ASPxWebControl.RedirectOnCallback("items.aspx");
                    return;
                }
            }
            else
            {
                ASPxGridView1.DataBind();

                // The cp-prefixed JS property reaches the client grid, where script can react to
                // the failed check.
                ASPxGridView1.JSProperties["cpFailure"] = true;

                return;
            }

        }
    }

    protected void ASPxButton1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Sends the browser to the sample workbook that shows the expected column layout.
        Response.Redirect("~/UploadFiles/Items_Sample.xlsx");
    }
}
