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
        Assert.StartsWith("/Account/Login.aspx?url=", web.Url);
        Assert.Equal(1L, app.Scalar("select count(*) from pg_tables where tablename='logs'"));   // reached through the DSN

        web.Post(("user_name", "admin"), ("password", "wrong"), ("btn_login", "دخول"));
        Assert.Contains("غير صحيحة", web.Html);

        app.Scalar("update sys_conf set value_='2020-01-02' where id=22");
        web.Post(("user_name", "admin"), ("password", "admin"), ("btn_login", "دخول"));
        Assert.Equal("/Default.aspx", web.Url);
        Assert.Contains("Ver 1.0", web.Html);
        Assert.Matches("color:Red;[^>]*>2020-01-02<", web.Html);
    }
}
