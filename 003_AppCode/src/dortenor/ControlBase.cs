/*
 * A base class for user controls that gives them the same permission flags, session setup and
 * database access as pages. It delegates the permission and user lookups to PageBase's static
 * helpers. Every helper here builds a fresh DB.fun through define_db2. It also has number
 * formatting, plus count and id lookups for customers, items and currency rates, which quote names
 * by doubling single quotes.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using DevExpress.Web;

namespace dortenor
{
    public class ControlBase : UserControl
    {
        public bool pageView, pageAdd, pageEdit, pageDelete;

        public void VerifyPermission(int page_id)
        {
            bool[] p = PageBase.get_permissions(page_id);
            pageView = p[0]; pageAdd = p[1]; pageEdit = p[2]; pageDelete = p[3];
        }

        public void VerifyPermission(int page_id, OdbcConnection conn)
        {
            // conn is not used; this gives the same flags as the one-argument overload.
            VerifyPermission(page_id);
        }

        public void reset_sessions_info()
        {
            if (!PageBase.read_user_info())
                redirect_login();
        }

        public void redirect_login()
        {
            // RedirectOnCallback also redirects during a DevExpress callback. The url parameter
            // carries the current absolute address, encoded, so the login page can return to it.
            ASPxWebControl.RedirectOnCallback(VirtualPathUtility.ToAbsolute("~/Account/Login.aspx") + "?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }

        public DB.fun define_db()
        {
            return define_db2();
        }

        public static DB.fun define_db2()
        {
            DB.fun f = new DB.fun();
            // A missing "connectionString" entry makes the indexer give null, so this line throws
            // NullReferenceException.
            f.conn_string = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
            return f;
        }

        public string get_sys_conf(string id)
        {
            // A null setting becomes the empty string, so callers never see null.
            return define_db().get_sys_conf(id) ?? "";
        }

        public string format_number(object v)
        {
            double d;
            if (v == null || !double.TryParse(v.ToString(), out d))
                return Convert.ToString(v);
            // With a point as the decimal separator, 1234 gives "1,234.00" and then "1,234", while
            // 1234.5 stays "1,234.50". A value that does not parse is returned as its plain
            // string, and null gives "".
            return string.Format("{0:N2}", d).Replace(".00", "");
        }

        public bool is_number(string s)
        {
            double d;
            return double.TryParse(s, out d);
        }

        public int check_cus_exist(string name, string comp_id)
        {
            return int.Parse(define_db().excute_query("select count(*) from customers where name='" + name.Replace("'", "''") + "' and comp_id=" + comp_id));
        }

        public int check_item_exist(string name, string comp_id)
        {
            return int.Parse(define_db().excute_query("select count(*) from items where name='" + name.Replace("'", "''") + "' and comp_id=" + comp_id));
        }

        public int check_curr_price_exist(string curr_id, string date)
        {
            // This counts rate rows whose range covers the date. A null t_date counts as reaching
            // the date itself, so an open-ended rate that starts on or before the date is counted.
            return int.Parse(define_db().excute_query(string.Format("select count(*) from currency_price where curr_id={0} and '{1}'::date between f_date and COALESCE(t_date,'{1}'::date)", curr_id, date.Replace("'", "''"))));
        }

        public object get_cus_id(string value, string comp_id)
        {
            return define_db().excute_query("select id from customers where name='" + value.Replace("'", "''") + "' and comp_id=" + comp_id);
        }
    }
}
