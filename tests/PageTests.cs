/*
 * Signs in as the admin and as a user whose role has no rights, then opens each listed page with
 * both sessions. The admin must get the page with no redirect; the user must be sent to sign-in
 * with the page as its return url, except on the three pages that check no right.
 */
using System.Net;
using Xunit;

// the pages whose content the first commit does not hold, and the stock pages: each checks its right (logs, upgrade and contact_us check none)
[Collection("app")]
public class PageTests(App app)
{
    [Fact]
    public void Each_page_opens_for_the_admin_and_sends_a_user_without_its_right_to_sign_in()
    {
        // on conflict do nothing lets the inserts run again on the shared database; the password
        // is stored as a bcrypt hash through crypt.
        app.Scalar("insert into roles(id,name) values(90,'بلا صلاحيات') on conflict do nothing;" +
            "insert into users(id,name,password,role_id,comp_id,br_id) values(90,'nobody',crypt('1',gen_salt('bf')),90,1,0) on conflict do nothing");
        var admin = new Web(app);
        admin.SignIn();
        var nobody = new Web(app);
        nobody.SignIn("nobody", "1");
        foreach (string page in ("units unit_item item_price report_move report_adj report_inv report_offer report_daily add_daily report_customer_details " +
            "report_customer_details2 report_costs report_total_accounts report_balance_sheet report_accounts report_items_balance report_items_details " +
            "report_opening reports_others account_tree2 backup_db logs upgrade contact_us under " +
            "add_move add_adj add_inv add_offer add_inv_check print_move print_adj print_inv print_offer print_inv_check").Split(' '))
        {
            string url = "/pages/" + page + ".aspx";
            admin.Get(url);
            Assert.True(admin.Status == HttpStatusCode.OK && admin.Url == url, page);
            nobody.Get(url);
            // The return url is escaped in the query, so it is unescaped before its end is
            // compared.
            Assert.True(page is "logs" or "upgrade" or "contact_us" ? nobody.Url == url
                : nobody.Url.StartsWith("/Account/Login.aspx?url=") && Uri.UnescapeDataString(nobody.Url).EndsWith(url), page);
        }
    }
}
