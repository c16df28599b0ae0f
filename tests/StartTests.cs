/*
 * Drives the running app through Web helpers whose sign-in carries over to their later requests,
 * and checks both the returned HTML and the database through app.Scalar. Rows written here, such
 * as the new role and user, persist in the shared app fixture.
 */
using System.Text.RegularExpressions;
using Xunit;

// the start of the program: dashboard, sign-in, role rights, theme
[Collection("app")]
public class StartTests(App app)
{
    [Fact]
    public void Dashboard_needs_sign_in_and_shows_version_and_backup_date()
    {
        var web = new Web(app);
        web.Get("/Default.aspx");
        // A request made before sign-in is sent to the login page, which carries the asked path in
        // its url parameter.
        Assert.StartsWith("/Account/Login.aspx?url=", web.Url);
        Assert.Equal(1L, app.Scalar("select count(*) from pg_tables where tablename='logs'"));   // reached through the DSN

        web.Post(("user_name", "admin"), ("password", "wrong"), ("btn_login", "دخول"));
        Assert.Contains("غير صحيحة", web.Html);

        // Sets sys_conf row 22 before sign-in, so the dashboard shows this date styled red.
        app.Scalar("update sys_conf set value_='2020-01-02' where id=22");
        web.Post(("user_name", "admin"), ("password", "admin"), ("btn_login", "دخول"));
        Assert.Equal("/Default.aspx", web.Url);
        Assert.Contains("Ver 1.0", web.Html);
        Assert.Matches("color:Red;[^>]*>2020-01-02<", web.Html);

        web.SignIn(url: "http://localhost:1/x");   // a link that leads to another site after sign-in: the dashboard
        Assert.Equal("/Default.aspx", web.Url);
        web.Get("/Account/Login.aspx?url=%2F%09%2Fevil.com");   // a browser drops the tab of "/<tab>/evil.com" and goes to //evil.com
        var f = web.Fields(); f["user_name"] = f["password"] = "admin"; f["btn_login"] = "دخول";
        // Redirects are not followed here, so the Location header of the login answer can be read
        // as it was sent.
        var sent = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }).PostAsync($"http://127.0.0.1:{app.Port}{web.Url}", new FormUrlEncodedContent(f)).Result;
        // The tab stays percent-encoded inside a path on the app's own host, so the redirect never
        // points at the other site.
        Assert.Equal($"http://127.0.0.1:{app.Port}/%09/evil.com", sent.Headers.Location.OriginalString);
    }

    [Fact]
    public void A_role_keeps_its_user_out_of_a_page_until_the_right_is_ticked()
    {
        var admin = new Web(app);
        admin.SignIn(url: "/pages/users.aspx");
        const string roles = "ctl00$MainContent$roles2$", users = "ctl00$MainContent$grid_users";
        // The custom save with a name in tbLogin creates the role, and its id is read back for the
        // new user.
        Assert.Contains("حفظ التغييرات", admin.Callback(roles + "ASPxCallbackPanel1", "customsave", (roles + "tbLogin", "كاشير")));   // the rights grid's save
        string role = app.Scalar("select id from roles where name='كاشير'").ToString();

        admin.Callback(users, "ADDNEWROW");
        // The edit form's fields are posted by editor index, and E2 takes the role id just
        // created.
        admin.Callback(users, "UPDATEEDIT", (users + "$E0", "سعيد"), (users + "$E1", "123"), (users + "$E2$V", role), (users + "$E3$V", "1"), (users + "$E4$V", "0"));
        Assert.Equal(1L, app.Scalar($"select count(*) from users where name='سعيد' and role_id={role}"));
        Assert.Equal(0L, app.Scalar("select count(*) from users where password in ('123','admin')"));   // kept as hashes

        var user = new Web(app);
        user.SignIn("سعيد", "123", "/pages/users.aspx");
        // The role has no rights ticked yet, so this user is sent back to the login page.
        Assert.StartsWith("/Account/Login.aspx", user.Url);

        // One batch save ticks p1 and p2 for rights row key 22 of the chosen role.
        admin.Callback(roles + "ASPxGridView1", "BATCH|{\"update\":[{\"key\":\"22\",\"values\":{\"p1\":1,\"p2\":1,\"p3\":0,\"p4\":0}}]}", (roles + "ASPxComboBox1$V", role));
        // the grid's own callback and its detail rows show the chosen role's rights, not the admin's
        string body = admin.Callback(roles + "ASPxGridView1", "REFRESH", (roles + "ASPxComboBox1$V", role));
        string h = System.Text.Json.JsonDocument.Parse(body[2..]).RootElement.GetProperty("h").GetString();
        Assert.Equal(2, Regex.Matches(h, "checked=").Count);
        // The cells of row key 22 after the first four read 1, 1, 0, 0, which matches p1 to p4 of
        // the batch save.
        Assert.Equal("1100", string.Concat(Regex.Matches(Regex.Match(h, "<tr data-i=\"21\" data-k=\"22\">.*?</table>", RegexOptions.Singleline).Value, ">(\\d)</td>").Skip(4).Select(m => m.Groups[1].Value)));
        Assert.Contains("ASPxGridView2", admin.Callback(roles + "ASPxGridView1", "EXPAND|22", (roles + "ASPxComboBox1$V", role)));   // a detail row expanded
        user.Get("/pages/users.aspx");
        Assert.Equal("/pages/users.aspx", user.Url);
    }

    [Fact]
    public void Choosing_a_theme_stores_it_and_applies_it()
    {
        var web = new Web(app);
        web.SignIn();
        // Posting the radio list's value stores the theme in sys_conf row 23 and renders it in the
        // page's data-theme attribute.
        web.Post(("ctl00$MainContent$ASPxRadioButtonList2", "Material"));
        Assert.Equal("Material", app.Scalar("select value_ from sys_conf where id=23"));
        Assert.Contains("data-theme=\"Material\"", web.Html);
    }
}
