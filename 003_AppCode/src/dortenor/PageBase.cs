/*
 * Holds the page base class and the static permission and user lookups that ControlBase shares.
 * get_permissions turns the signed-in user's role rows into four flags. read_user_info copies the
 * user's id, company and branch into Session. reset_sessions_info runs that lookup and sends
 * anonymous or unknown users to the login page with the current address.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;

namespace dortenor
{
    public class PageBase : Page
    {
        public bool pageView, pageAdd, pageEdit, pageDelete;

        public void VerifyPermission(int page_id)
        {
            bool[] p = get_permissions(page_id);
            pageView = p[0]; pageAdd = p[1]; pageEdit = p[2]; pageDelete = p[3];
        }

        public void reset_sessions_info()
        {
            // Response.Redirect with one argument ends the request, so nothing after this runs for
            // a signed-out user.
            if (!read_user_info())
                Response.Redirect("~/Account/Login.aspx?url=" + Server.UrlEncode(Request.Url.AbsoluteUri));
        }

        public DB.fun define_db()
        {
            return ControlBase.define_db2();
        }

        // view, add, edit, delete rights (priv_id 1..4) of the signed-in user's role on a page
        public static bool[] get_permissions(int page_id)
        {
            bool[] p = new bool[4];
            HttpContext c = HttpContext.Current;
            // An anonymous user gets all four flags false, and no query runs.
            if (!c.User.Identity.IsAuthenticated)
                return p;
            DataTable dt = ControlBase.define_db2().Get_Data(string.Format(@"select b.priv_id from users u,role_privilege a,page_privilege b
where u.name='{0}' and a.role_id=u.role_id and b.id=a.page_priv_id and b.page_id={1}", c.User.Identity.Name.Replace("'", "''"), page_id));
            // Each priv_id sets one slot, so priv_id 3 sets p[2], the edit flag, and duplicate
            // rows only set it again. A priv_id outside 1..4 throws IndexOutOfRangeException.
            if (dt != null)
                foreach (DataRow r in dt.Rows)
                    p[Convert.ToInt32(r[0]) - 1] = true;
            return p;
        }

        // fills Session user_id, comp_id, br_id from the signed-in user; false when nobody is signed in
        public static bool read_user_info()
        {
            HttpContext c = HttpContext.Current;
            if (!c.User.Identity.IsAuthenticated)
                return false;
            DataTable dt = ControlBase.define_db2().Get_Data("select id,comp_id,br_id from users where name='" + c.User.Identity.Name.Replace("'", "''") + "'");
            // A signed-in name with no users row also gives false and leaves Session as it was.
            if (dt == null || dt.Rows.Count == 0)
                return false;
            c.Session["user_id"] = dt.Rows[0]["id"].ToString();
            c.Session["comp_id"] = dt.Rows[0]["comp_id"].ToString();
            c.Session["br_id"] = dt.Rows[0]["br_id"].ToString();
            return true;
        }
    }
}

/// <summary>
/// This adds nothing to dortenor.PageBase; it lets code outside that namespace use the name
/// PageBase without a using directive.
/// </summary>
public class PageBase : dortenor.PageBase
{
}
