/*
 * Exercises the voucher editor, the voucher list and report 11 through grid callbacks, and checks
 * both their answers and the rows left in tr_p_temps and transactions. Each test makes fresh
 * accounts with Account and filters its counts and sums by those ids, so rows from other tests do
 * not change them.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using Xunit;

// issue 11: receipt and payment vouchers (add_doc), their list (report_docs), the voucher and journal prints
[Collection("app")]
public class VoucherTests(App app)
{
    /// <summary>
    /// These are naming-container prefixes, joined to control names to form the posted field names.
    /// </summary>
    const string doc = "ctl00$MainContent$doc_in$", grid = doc + "ASPxGridView1", list = "ctl00$MainContent$docs_list$ASPxGridView1";

    // a new account under an account_tree node; its id
    string Account(string name, int parent) =>
        app.Scalar($"insert into customers(name,acc_p_id,acc_no,comp_id) values('{name}',{parent},get_acc_no({parent},1),1) returning id").ToString();

    /// <summary>
    /// Wraps every row as an insert. For example, one anonymous row becomes
    /// BATCH|{"insert":[{...}]}.
    /// </summary>
    static string Lines(params object[] rows) => "BATCH|" + JsonSerializer.Serialize(new { insert = rows });

    [Fact]
    public void A_receipt_voucher_takes_lines_by_account_refuses_one_without_amount_and_is_not_saved_without_a_licence()
    {
        string a = Account("عميل السند", 123), b = Account("مصروف السند", 31);
        // Counts sessions on the acc database other than this query's own, so the end of the test
        // can check that the page released what it opened.
        long conns() => (long)app.Scalar("select count(*) from pg_stat_activity where datname='acc' and pid<>pg_backend_pid()");
        long before = conns();
        var web = new Web(app);
        web.SignIn(url: "/pages/add_doc.aspx?t=5");
        Assert.Contains("سند قبض", web.Html);

        string r = web.Callback(grid, Lines(new { cus_name = a, curr_name = "0", amount = "100" }, new { cus_name = b, curr_name = "0", amount = "50.5" }));
        // The answer is parsed from its third character on, and its h markup holds the total 100 +
        // 50.5 = 150.5.
        Assert.Contains("<td>150.5</td>", JsonDocument.Parse(r[2..]).RootElement.GetProperty("h").GetString());   // the grid's total
        // Both lines sit on the out side with in_ set to -1.
        Assert.Equal("2,150.5,-1", app.Scalar($"select count(*)||','||sum(out)||','||max(in_) from tr_p_temps where cus_id in ({a},{b})"));

        // A line with no amount comes back marked required and is not stored, so the count stays
        // at two.
        Assert.Contains("*Required", web.Callback(grid, Lines(new { cus_name = a, curr_name = "0" })));
        Assert.Equal(2L, app.Scalar($"select count(*) from tr_p_temps where cus_id in ({a},{b})"));
        web.Callback(doc + "ASPxCallbackPanel1", "حساب جديد");   // a name that is no account yet: the lines stay
        Assert.Equal(2L, app.Scalar($"select count(*) from tr_p_temps where cus_id in ({a},{b})"));

        // Saving answers with a redirect to the contact page and writes no transactions.
        Assert.Equal("{\"r\":\"/pages/contact_us.aspx\"}", web.Callback(doc + "ASPxCallbackPanel1", "1"));
        Assert.Equal(0L, app.Scalar($"select count(*) from transactions where cus_id in ({a},{b})"));
        App.WaitFor(() => conns() <= before, 10);   // the page's connection is closed after each request
    }

    [Fact]
    public void Payment_lines_may_not_exceed_the_fund_balance_when_sys_conf_14_is_0()
    {
        string fund = Account("صندوق الصرف", 211), c = Account("مورد الصرف", 221);
        // Gives the fund a balance of 75 through a single transaction.
        app.Scalar($@"insert into transactions(p_id,cus_id,""in"",out,curr_id,bill_id,date_,tr_type,cash_id,r_user_id,comp_id) values(8000,{fund},1,75,0,-3,current_date,5,{fund},0,1)");
        // The finally block sets row 14 back to 1 even when an assertion fails, because other
        // tests share the database.
        app.Scalar("update sys_conf set value_='0' where id=14");
        try
        {
            var web = new Web(app);
            web.SignIn(url: "/pages/add_doc.aspx?t=6");
            web.Callback(doc + "ASPxCallbackPanel1", "14", (doc + "ASPxRadioButtonList3", "1"));   // by cheque
            var chosen = new[] { (doc + "fund_name", "صندوق الصرف"), (doc + "fund_name$V", "صندوق الصرف") };
            // The amount of 100 exceeds the 75 available, so the line is refused and the answer
            // shows the remaining amount.
            Assert.Contains("المتبقي: 75", web.Callback(grid, Lines(new { cus_name = c, curr_name = "0", amount = "100" }), chosen));
            Assert.Contains("رقم الشيك", web.Callback(grid, Lines(new { cus_name = c, curr_name = "0", amount = "50" }), chosen));   // the cheque columns stay
            // After the accepted 50 only 25 remains, so 30 is refused and the stored total stays
            // at 50.
            Assert.Contains("المتبقي: 25", web.Callback(grid, Lines(new { cus_name = c, curr_name = "0", amount = "30" }), chosen));
            Assert.Equal("50", app.Scalar($"select sum(out)::text from tr_p_temps where cus_id={c}"));
        }
        finally { app.Scalar("update sys_conf set value_='1' where id=14"); }
    }

    [Fact]
    public void Vouchers_and_a_journal_entry_in_the_database_are_listed_opened_for_edit_and_printed()
    {
        string a = Account("عميل القائمة", 123), b = Account("مورد القائمة", 221);
        // Voucher 9001 has customer lines of 110 and 50 and a fund line of 160. Entry 9002 moves
        // 70 between the two accounts with bill_id -2.
        app.Scalar($@"insert into transactions(p_id,p_amount,p_remarks,p_ref_no,cus_id,""in"",out,curr_id,p_curr_id,bill_id,remarks,date_,p_date,tr_type,cash_id,user_id,r_user_id,comp_id,pay_id) values
(9001,160,'تحصيل',41,{a},-1,110,0,0,-3,'دفعة','2024-03-01','2024-03-01',5,-3,0,0,1,0),(9001,160,'تحصيل',41,{b},-1,50,0,0,-3,'','2024-03-01','2024-03-01',5,-3,0,0,1,0),
(9001,160,'تحصيل',41,-3,1,160,0,0,-3,'قبض#41','2024-03-01','2024-03-01',5,-3,0,0,1,0),
(9002,70,'تسوية',1,{a},1,70,0,0,-2,'تسوية','2024-03-03','2024-03-03',0,null,0,0,1,0),(9002,70,'تسوية',1,{b},-1,70,0,0,-2,'تسوية','2024-03-03','2024-03-03',0,null,0,0,1,0)");
        var web = new Web(app);
        web.SignIn(url: "/pages/report_docs.aspx");
        Assert.Contains("<td>9001</td><td>41</td><td>2024-03-01</td><td>قبض</td><td>الصندوق الرئيسي</td><td>160</td>", web.Html);
        // Wraps the visible index that the grid gave row 9001 as the row value the toolbar
        // commands are posted with.
        string row = JsonSerializer.Serialize(new { f = int.Parse(Regex.Match(web.Html, "data-i=\"(\\d+)\" data-k=\"9001\"").Groups[1].Value) });

        // Edit opens the receipt editor with its number and reference filled in and both accounts
        // selected.
        web.Post(("__EVENTTARGET", list), ("__EVENTARGUMENT", "TOOLBAR|Edit"), (list, row));
        Assert.Equal("/pages/add_doc.aspx?t=5", web.Url);
        Assert.Equal(("9001", "41"), (web.Fields()[doc + "tr_id"], web.Fields()[doc + "doc_ref_no"]));
        Assert.Contains("selected>عميل القائمة<", web.Html);
        Assert.Contains("selected>مورد القائمة<", web.Html);

        web.Get("/pages/report_docs.aspx");
        Assert.Contains("print_doc.aspx", web.Callback(list, "TOOLBAR|Print", (list, row)));
        web.Get("/pages/print_doc.aspx");
        App.PdfHas(web.Bytes, "سند قبض", "عميل القائمة", "مورد القائمة", "110", "50", "160");

        // report 11's double click on the entry opens add_daily, whose link prints it
        const string r11 = "ctl00$MainContent$report_other_template$ASPxGridView1";
        web.Get("/pages/report_other_template.aspx?id=11&name=ق");
        string entry = "{\"f\":" + Regex.Match(web.Html, "data-i=\"(\\d+)\" data-k=\"9002\"").Groups[1].Value + "}";
        // The callback answers with add_daily as a redirect target rather than moving the page
        // itself.
        Assert.Contains("\"cp_redirect_url\":\"add_daily.aspx\"", web.Callback(r11, "CUSTOMCALLBACK|1", (r11, entry)));
        web.Get("/pages/add_daily.aspx");
        web.Follow("طباعة");
        App.PdfHas(web.Bytes, "قيد يومي", "عميل القائمة", "مورد القائمة", "70", "تسوية");
    }
}
