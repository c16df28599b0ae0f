/*
 * Code-behind for a page that returns stored bill data. A print query value is answered first,
 * ahead of the permission check: the page writes the json_ of the thr_bills row with that file
 * name if the row is at most two minutes old. Otherwise VERIFY_DOC rights are checked, and a bills
 * row matched by id and xml_file has that file streamed from UploadFiles as an XML attachment.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Http;
using System.Net;
using System.Web.Http;

public class pages_download_ : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Request.QueryString["print"] != null)
            {
                DB.fun dbP = define_db();
                // The epoch difference divided by 60 is minutes since date_, so a row written 90
                // seconds ago gives 1.5 and is returned.
                string jsonP = dbP.excute_query("select json_ from thr_bills where file_name=" + sql_quote(Request.QueryString["print"]) +
                    " and EXTRACT(EPOCH FROM (current_timestamp - date_))/60 <=2"
                    );
                Response.Write(jsonP);
                return;
            }

            VerifyPermission(TransType.VERIFY_DOC);
            if (!pageView)
                this.Response.Redirect("../Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));


            // id, fid and name must all be present and id must parse as a long, otherwise the page
            // ends with no output; the query also needs name to be exactly xml.
            if (Request.QueryString["id"] == null || Request.QueryString["fid"] == null || Request.QueryString["name"] == null)
                return;
            long id_;
            if (!long.TryParse(Request.QueryString["id"], out id_))
                return;
            DB.fun db_ = define_db();
            DataTable r_ = db_.Get_Data("select * from bills where id= " + id_ + " and xml_file='" + Request.QueryString["fid"].Replace("'", "''") +
                 "'  and 'xml'='"+ Request.QueryString["name"].Replace("'", "''") + "'");
            if (r_ == null || r_.Rows.Count == 0)
                return;
            download_file(r_.Rows[0]["xml_file"].ToString(),"application/xml",r_.Rows[0]["xml_file"].ToString());

        }
    }

    /// <summary>
    /// Strips one pair of enclosing quotes, doubles any left and re-wraps: o'k becomes 'o''k',
    /// 'abc' stays 'abc', null gives ''.
    /// </summary>
    private static string sql_quote(string value)
    {
        string v = value ?? "";
        if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
            v = v.Substring(1, v.Length - 2);
        return "'" + v.Replace("'", "''") + "'";
    }

    [HttpPost]
    public HttpResponseMessage AddBusinessUsersToBusinessUnit(Object request)
    {
         // Answers 401 Unauthorized for any request.
         return new HttpResponseMessage(HttpStatusCode.Unauthorized);
    }
    public void  send_data(string json_,string end_point, string file_name)
    {
        try
        {

            using (var client = new WebClient())
            {
                // The file name goes after /api/ on the given endpoint, and UploadString posts the
                // JSON body there.
                string URI = end_point + "/api/" + file_name;

                client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");



                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(URI, json_);

            }
            } catch (Exception ex) { throw ex; }
    }
    private void download_file(string r_filename, string doc_type, string d_filename)
    {
        string path = Server.MapPath("~/UploadFiles/" + r_filename);
        // A missing file gets a short text reply; otherwise the stored name serves as both disk
        // name and download name.
        if (!System.IO.File.Exists(path))
        {
            Response.SuppressContent = false;
            Response.Write("No file is found");
            Response.End();
            return;
        }
        
        Response.AddHeader("Content-Disposition", "attachment; filename=" + d_filename);

        Response.ContentType = doc_type;
        Response.TransmitFile(path);

        Response.End();
      
    }
    
}
