/*
 * Prepares the application's home page: on the first request it runs a maintenance pass over the
 * database, then fills the theme picker, the last-backup date and the version labels. update_db
 * runs on a separate thread that is joined at once under a lock on the page type, so concurrent
 * first loads wait for each other instead of running maintenance in parallel. The
 * application-state keys db_date, block_date and update_date hold the day each maintenance step
 * last ran or succeeded, so later loads that day can skip it. Changing the theme writes it to
 * sys_conf row 23 and reloads the page.
 */
using System;
using System.Web;
using System.Web.UI;
using dortenor;
using System.Threading;
using System.Configuration;
using DevExpress.Web;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Data.Common;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using System.Management;
using System.Drawing;

public partial class _Default : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Everything below runs only on the first GET, not on postbacks such as the theme change.
        if (!IsPostBack)
        {
            // Must finish before the labels below are filled, since it may rerun the SQL scripts
            // and the update check first.
            update_db_thread();
            reset_sessions_info();
            DB.fun db = define_db();

            // Row 23 holds the theme name that ASPxRadioButtonList2_ValueChanged stores and
            // applies as the global theme.
            ASPxRadioButtonList2.Value = db.get_sys_conf("23");
            string last_backup_date_ = db.get_sys_conf("22");
            if (last_backup_date_ != null && last_backup_date_.Length > 0)
            {
                last_backup_date.Text = last_backup_date_;
                // Both sides are yyyy-mm-dd text and today's date comes from the database server
                // clock, so a stored backup date from any other day turns both labels red.
                if (!last_backup_date_.Equals(db.excute_query("select to_char(now(),'yyyy-mm-dd')")))
                {
                    last_backup_date.ForeColor = Color.Red;
                    last_backup.ForeColor = Color.DarkRed;
                }
            }
            
            // Latest version from app_notif; it fills the {0} slot of the app_update format
            // string, with app_name as {1}.
            string ver_ = db.excute_query("select ver from app_notif where app_id=3");
            app_ver.Text = "Ver " + ConfigurationManager.AppSettings["app_ver"];
            app_support.Text = ConfigurationManager.AppSettings["app_support"];
            // An empty app_support setting hides the label instead of leaving a blank.
            if (app_support.Text.Length == 0)
                app_support.Visible = false;
            update_link.Text = string.Format(ConfigurationManager.AppSettings["app_update"],ver_, ConfigurationManager.AppSettings["app_name"]);

        }

    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Cleared first so a desktop request in the same session does not keep a mobile flag from
        // an earlier request.
        Session["mobile"] = null;
        if (Request.Browser.IsMobileDevice)
        {
            // The master page can only be switched during PreInit, which is why this check is here
            // and not in Page_Load.
            MasterPageFile = "~/Main2.Master";
            Session["mobile"] = "1";
        }
    }
    private void read_hard_disk_SR()
    {
        // Queries WMI on the web server itself, not the client; each drive is written straight
        // into the response, fields ending in *** and drives ending in ###.
        ManagementObjectSearcher searcher_item = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"); // Class for storage device
        foreach (ManagementObject share in searcher_item.Get())
        {
            Response.Write("Model : " + share["Model"].ToString() + "***");
            Response.Write("Type : " + share["InterfaceType"].ToString() + "***");
            Response.Write("Media Type : " + share["MediaType"].ToString() + "***");
            Response.Write(" Serial Number : " + share["SerialNumber"].ToString() + "###");
        }
    }

    private void update_db_thread()
    {
        ThreadStart threadDelegate = new ThreadStart(update_db);
        Thread newThread = new Thread(threadDelegate);
        // Locking on the type object serializes all page instances in the app domain, and Join
        // inside the lock keeps it held until update_db has finished, so the call is effectively
        // synchronous.
        lock (typeof(_Default))
        {
            newThread.Start();
            newThread.Join();
        }
    }
    private void update_db()
    {
        DB.fun d = define_db();
        // The logs table is created on demand, and rows dated yesterday or earlier are purged, so
        // it only keeps today's entries.
        d.excute_query_update_del("create table if not exists logs(id serial,name text unique,date_ date default date (now()));");
        d.excute_query_update_del("delete from logs where date_<=date(now())-1;");
        
        // Returns the version name only if the database has a row equal to this build's
        // DB.fun.app_ver, otherwise null, which forces the scripts below to run.
        string db_ver = d.excute_query("select name from app_ver where name='" + DB.fun.app_ver + "'");

        // Scripts rerun when no run is recorded yet, the database lacks this build's version row,
        // or the day has changed since the last run.
        if (Application["db_date"] == null || db_ver == null || db_ver != DB.fun.app_ver || Application["db_date"].ToString() != DateTime.Now.ToShortDateString())
        {
            Application["db_date"] = DateTime.Now.ToShortDateString();
            
            // The four script files are read in this order.
            d.read_xml_file(Server.MapPath("sql\\sql.xml"));
			d.read_xml_file(Server.MapPath("sql\\fn.xml"));
            d.read_xml_file(Server.MapPath("sql\\all.xml"));
            d.read_xml_file(Server.MapPath("sql\\tree.xml"));
        }
        // block_done is a static flag shared by all requests; the date is only stored once the
        // check reports success, so an unsuccessful check is repeated on the next load.
        if (Application["block_date"] == null || DB.fun.block_done == false || Application["block_date"].ToString() != DateTime.Now.ToShortDateString())
        {
            // A stored date from an earlier day clears the static flag so the black-list check
            // runs again today.
            if (Application["block_date"] != null)
                if (Application["block_date"].ToString() != DateTime.Now.ToShortDateString())
                    DB.fun.block_done = false;
            // read_imei is called first because check_black_list_mac takes the static DB.fun.imei
            // value.
            d.read_imei();
            d.check_black_list_mac(DB.fun.imei);
            if (DB.fun.block_done)
                Application["block_date"] = DateTime.Now.ToShortDateString();
        }
        // Same per-day pattern for the update check: skip it when today's check has already
        // succeeded.
        if (Application["update_date"] != null && DB.fun.update_done == true && Application["update_date"].ToString() == DateTime.Now.ToShortDateString())
            return;
        if (Application["update_date"] != null)
            if (Application["update_date"].ToString() != DateTime.Now.ToShortDateString())
                DB.fun.update_done = false;
        d.check_app_notify();
        string ver_ = d.excute_query("select ver from app_notif where app_id=3");
        if (DB.fun.update_done)
            Application["update_date"] = DateTime.Now.ToShortDateString();
        // The link is shown only when both versions are known and differ; e.g. db_ver 5 with ver_
        // 6 shows it, while an empty ver_ leaves it hidden.
        if ((ver_ != null) && (ver_.Length > 0) && (db_ver != null) && (db_ver.Length>0) &&(ver_!=db_ver))
        {
            update_link.Visible = true;
            update_link.Text = string.Format(ConfigurationManager.AppSettings["app_update"], ver_, ConfigurationManager.AppSettings["app_name"]);
        }

    }
    protected void ASPxRadioButtonList2_ValueChanged(object sender, EventArgs e)
    {
        DB.fun db = define_db();
        // Quotes are doubled before the value is embedded in the SQL literal.
        db.excute_query_update_del("update sys_conf set value_='" + Convert.ToString(ASPxRadioButtonList2.Value).Replace("'", "''") + "' where id=23");
        DevExpress.Web.ASPxWebControl.GlobalTheme = ASPxRadioButtonList2.Value.ToString();
        // Redirecting reloads the page so every control renders with the newly set global theme.
        Response.Redirect("~/Default.aspx");
    }
    protected void update_link_Click(object sender, EventArgs e)
    {

    }
}
