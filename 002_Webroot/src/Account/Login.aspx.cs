/*
 * Signs a user in by checking the name and password with CustomUserManager, then sets a forms-auth
 * cookie that lasts only for the browser session.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public class Account_Login : Page
{
    protected TextBox user_name, password;
    protected Label message;

    protected void btn_login_Click(object sender, EventArgs e)
    {
        if (!new CustomUserManager().Find(user_name.Text, password.Text))
        {
            message.Text = "اسم المستخدم أو كلمة المرور غير صحيحة";
            return;
        }
        FormsAuthentication.SetAuthCookie(user_name.Text, false);
        string url = Request.QueryString["url"];
        Uri to;
        Response.Redirect(string.IsNullOrEmpty(url) || !Uri.TryCreate(Request.Url, url, out to) || to.Authority != Request.Url.Authority ? "~/Default.aspx" : to.AbsoluteUri);
    }
}
