/*
 * Checks the accounting reports of one seeded company against numbers worked out from its data.
 * The constructor seeds company 12 once per run, since xUnit builds a new instance for each test.
 * SignIn opens a page as that company's user, and Rows turns a page or a callback answer into
 * lines of |-joined cells for the tests to compare. DoubleClick sends a grid's custom callback
 * with a row focused and returns the redirect, which drill tests then load. Companies 13 and 14
 * are made inside their own tests.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using ExcelDataReader;
using UglyToad.PdfPig;
using Xunit;

// issue 12: trial balance, cost-centre statement, the thirteen other reports, statement print, exports. Company 12 and its
// user hold bills, vouchers, a journal entry and opening balances put straight into the database.
[Collection("app")]
public class ReportTests
{
    readonly App app;
    /// <summary>
    /// Static so it outlives each test's instance; the seed inserts rows with fixed ids.
    /// </summary>
    static bool seeded;
    const string tb = "ctl00$MainContent$trail_balance$ASPxGridView1";

    public ReportTests(App app)
    {
        this.app = app;
        if (seeded) return;
        seeded = true;
        // Two bills on the first centre: a sale of 4 at 20 (80 + tax 12 = 92) and an earlier
        // purchase of 10 at 10 (100 + tax 15 = 115). Each voucher is two rows, the second falling
        // back through coalesce to the cash account -3 when its name is empty; the USR voucher is
        // 10 dollars, and the two opening balances go against -13.
        app.Scalar(@"insert into companies(id,name) values(12,'شركة التقارير'); insert into branches(id,name,comp_id) values(12,'فرع التقارير',12);
insert into users(id,name,password,comp_id,br_id,role_id) values(12,'محاسب',crypt('1',gen_salt('bf')),12,12,0);
insert into customers(id,name,acc_p_id,comp_id) values(-3,'الصندوق الرئيسي',211,12),(-5,'المبيعات',41,12),(-6,'ضريبة القيمة المضافة',222,12),
(-13,'رصيد أول المدة',23,12),(-14,'المخزون',13,12);
insert into customers(name,acc_p_id,comp_id) values('عميل التقارير',123,12),('مورد التقارير',221,12);
insert into cc_customers(name,acc_p_id,comp_id,acc_no) values('مركز التقارير',1,12,1201),('مركز آخر',1,12,1202);
insert into items(name,unit_id,comp_id,o_br_id) values('صنف التقارير',0,12,12);
insert into currency(name,code_name) values('دولار التقارير','USR');
insert into currency_price(curr_id,price,f_date) select id,p,d::date from currency,(values(3.75,'2024-01-01'),(4,'2024-06-01')) v(p,d) where code_name='USR';
insert into bills(id,tr_type,date_,amount,tax_amount,cus_id,bill_type,bill_no2,curr_id,br_id,is_back,comp_id,user_id,r_user_id,cc_cus_id)
select 12500+t,t,d::date,a,x,(select id from customers where name=c and comp_id=12),2,1,0,12,0,12,12,12,(select min(id) from cc_customers where comp_id=12)
from (values(1,'2024-03-10',92,12,'عميل التقارير'),(2,'2024-03-01',115,15,'مورد التقارير')) v(t,d,a,x,c);
insert into bill_transactions(bill_id,item_id,qty,cost_price,sls_u_price,unit_id,u_val,e_date)
select 12500+t,(select id from items where comp_id=12),q,c,s,0,1,'2025-01-01' from (values(1,4,0,20),(2,10,10,0)) v(t,q,c,s);
insert into transactions(p_id,p_ref_no,cus_id,""in"",out,curr_id,p_curr_id,bill_id,tr_type,date_,p_date,remarks,p_remarks,comp_id,user_id,r_user_id,fund_id)
select p,1,coalesce((select id from customers where name=c and comp_id=12),-3),i,o,(select coalesce(max(id),0) from currency where code_name=u),0,b,t,d::date,d::date,r,r,12,12,12,f
from (values(12001,'عميل التقارير',-1,50,'',-3,5,'2024-03-15','دفعة',null),(12001,'',1,50,'',-3,5,'2024-03-15','دفعة',null),
(12002,'مورد التقارير',1,20,'',-2,0,'2024-03-20','سداد المورد',null),(12002,'',-1,20,'',-2,0,'2024-03-20','سداد المورد',null),
(12003,'عميل التقارير',-1,10,'USR',-3,5,'2024-04-01','بالدولار',null),(12003,'',1,10,'USR',-3,5,'2024-04-01','بالدولار',null),
(null,'عميل التقارير',1,30,'',-1,0,'2024-01-01','افتتاحي',-13),(null,'مورد التقارير',-1,40,'',-1,0,'2024-01-02','افتتاحي',-13)) v(p,c,i,o,u,b,t,d,r,f)");
    }

    Web SignIn(string url)
    {
        var web = new Web(app);
        web.SignIn("محاسب", "1");
        web.Get(url);
        return web;
    }

    // a page, or the new HTML of a callback's answer
    static string Html(string body) => body.StartsWith("0|{") ? JsonDocument.Parse(body[2..]).RootElement.GetProperty("h").GetString() : body;

    // the data rows of the grids, cells joined by |
    static string Rows(string html)
    {
        html = Html(html);
        // Only rows with a data-i attribute count; tags inside a cell are stripped, entities
        // decoded and the text trimmed. Singleline lets a cell span lines and the lazy matches
        // stop at each row's own closing tag; no data rows give an empty string.
        return string.Join("\n", Regex.Matches(html, "<tr data-i=\"\\d+\"[^>]*>(.*?)</tr>", RegexOptions.Singleline).Select(r => string.Join("|",
            Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>", RegexOptions.Singleline).Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()))));
    }

    // a double click on a row: the callback '1' with that row focused; the page it redirects to, if any
    static string DoubleClick(Web web, string grid, int row)
    {
        // f is the grid's focused row; an answer holding r is a redirect whose url is returned,
        // and anything else comes back whole.
        string body = web.Callback(grid, "CUSTOMCALLBACK|1", (grid, "{\"f\":" + row + "}"));
        return body.StartsWith("{\"r\"") ? JsonDocument.Parse(body).RootElement.GetProperty("r").GetString() : body;
    }

    [Fact]
    public void Trial_balance_between_two_dates_balances_an_empty_range_shows_nothing_and_an_account_s_statement_prints()
    {
        var web = SignIn("/pages/report_trail_balance.aspx");
        string all = Rows(web.Html);
        // Columns are debit, credit, debit balance and credit balance: the customer's 122 is the
        // opening 30 plus the sale's 92, and 87.50 is the voucher of 50 plus 10 dollars at 3.75;
        // the supplier's 155 is 115 + 40, less 20 paid gives 135.
        Assert.Contains("العملاء|122|87.50|34.50|0\nعميل التقارير|122|87.50|34.50|0", all);
        Assert.Contains("مورد التقارير|20|155|0|135", all);
        Assert.Contains("الفارق 0<", web.Html);

        string range = web.Callback(tb, "TOOLBAR|Refresh", (tb + "$f_date", "2024-03-01"), (tb + "$t_date", "2024-03-12"));
        // Only the two bills fall in this range: debits 92 + 100 + 15 = 207 match credits 115 + 12
        // + 80 = 207, and tax nets 15 − 12 = 3.
        Assert.Equal("العملاء|92|0|92|0\nعميل التقارير|92|0|92|0\nالمخزون|100|0|100|0\nالمخزون|100|0|100|0\nالموردون|0|115|0|115\nمورد التقارير|0|115|0|115\n" +
            "الضرائب|15|12|3|0\nضريبة القيمة المضافة|15|12|3|0\nالمبيعات|0|80|0|80\nالمبيعات|0|80|0|80", Rows(range));
        Assert.Contains("الفارق 0<", Html(range));
        Assert.Equal(Rows(range), Rows(web.Callback(tb, "TOOLBAR|Refresh")));   // the dates typed stay

        string empty = web.Callback(tb, "TOOLBAR|Refresh", (tb + "$f_date", "2024-05-01"), (tb + "$t_date", "2024-05-31"));
        Assert.Equal("", Rows(empty));
        app.Scalar(@"insert into companies(id,name) values(14,'شركة بلا قيود'); insert into users(id,name,password,comp_id,br_id,role_id) values(14,'جديد',crypt('1',gen_salt('bf')),14,12,0)");
        var fresh = new Web(app);   // كشف الحساب on a balance with no rows stays on it
        // Company 14 has no postings, so its trial balance has no row to open a statement for.
        fresh.SignIn("جديد", "1", "/pages/report_trail_balance.aspx");
        fresh.Post(("__EVENTTARGET", tb), ("__EVENTARGUMENT", "TOOLBAR|Edit"));
        Assert.Equal((HttpStatusCode.OK, "/pages/report_trail_balance.aspx"), (fresh.Status, fresh.Url));

        web.Get("/pages/report_trail_balance.aspx");
        // Row 0 is the parent العملاء, row 1 the customer under it, as in the full listing above.
        Assert.StartsWith("0|{", DoubleClick(web, tb, 0));   // a parent node has no statement
        Assert.Equal("/pages/report_customer_details.aspx", DoubleClick(web, tb, 1));
        web.Get("/pages/report_customer_details.aspx");   // the account's statement over all dates, from its print link
        web.Follow("طباعة");
        App.PdfHas(web.Bytes, "كشف حساب", "عميل التقارير", "2024-01-01", "رصيد افتتاحي", "2024-03-15", "دفعة");
        Assert.Equal("private", web.CacheControl);   // no shared cache keeps it
    }

    [Fact]
    public void A_list_exports_to_pdf_xls_and_xlsx_files_that_open()
    {
        // a company whose sum keeps a decimal place (50.0, shown as 50)
        app.Scalar(@"insert into companies(id,name) values(13,'شركة التصدير'); insert into users(id,name,password,comp_id,br_id,role_id) values(13,'مصدر',crypt('1',gen_salt('bf')),13,12,0);
insert into customers(id,name,acc_p_id,comp_id) values(-3,'صندوق التصدير',211,13);
insert into transactions(cus_id,""in"",out,date_,comp_id) values(-3,1,12.5,'2024-01-01',13),(-3,1,37.5,'2024-01-01',13)");
        var web = new Web(app);
        web.SignIn("مصدر", "1");
        // ExcelDataReader needs the code-page encodings that .NET Core leaves out to read .xls
        // files.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        foreach (string kind in new[] { "PDF", "XLS", "XLSX" })
        {
            web.Get("/pages/report_trail_balance.aspx");
            web.Post(("__EVENTTARGET", tb), ("__EVENTARGUMENT", "TOOLBAR|ExportTo" + kind));
            if (kind == "PDF") { App.PdfHas(web.Bytes, "ميزان المراجعة", "صندوق التصدير", "50"); continue; }
            using var reader = ExcelReaderFactory.CreateReader(new MemoryStream(web.Bytes));
            var rows = new List<string>();
            while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) is double d ? d.ToString(CultureInfo.InvariantCulture) : "'" + reader.GetValue(i))));
            Assert.Contains("'صندوق التصدير|50|0|50|0", rows);   // numbers written as numbers (texts are marked ')
        }
    }

    [Fact]
    public void Cost_centre_statement_shows_its_lines_with_a_running_balance_and_prints()
    {
        // The lowest id is the centre the seeded bills were given.
        string cc = app.Scalar("select min(id) from cc_customers where comp_id=12").ToString();
        string url = "/pages/report_cost_details.aspx?id=" + cc + "&name=" + Uri.EscapeDataString("مركز التقارير");
        var web = SignIn(url);
        // The running balance adds debits and takes credits: 100, +15 = 115, −80 = 35, −12 = 23,
        // shown below as a debit of 23.
        Assert.Equal("ريال سعودي|01/03/2024|1|مشتريات آجل||100|0|100\nريال سعودي|01/03/2024|1|مشتريات آجل||15|0|115\n" +
            "ريال سعودي|10/03/2024|1|مبيعات آجل||0|80|35\nريال سعودي|10/03/2024|1|مبيعات آجل||0|12|23", Rows(web.Html));
        Assert.Contains("( مدين 23  )", web.Html);

        const string p = "ctl00$MainContent$cost_details_list$";
        // Row 0 is the purchase bill 12502, which opens with its line of 10.
        web.Get(DoubleClick(web, p + "ASPxGridView1", 0));   // a bill row opens that bill with its lines
        Assert.Equal("/pages/add_bill.aspx?t=2", web.Url);
        Assert.Contains("value=\"12502\"", web.Html);
        Assert.Contains("value=\"10.0000\"", web.Html);
        web.Get(url);
        // Callback 200 prints from the typed dates; the from-date falls after the purchase,
        // leaving the sale's 80 and 12, 92 credit.
        string print = web.Callback(p + "ASPxCallbackPanel1", "200", (p + "f_date", "2024-03-05"), (p + "t_date", ""));
        Assert.Contains("\"cp_redirect_url\":\"print_cost.aspx\"", print);
        web.Get("/pages/print_cost.aspx");
        App.PdfHas(web.Bytes, "كشف مركز تكلفة", "مركز التقارير", "مبيعات آجل", "80", "12", "92", "دائن");
        Assert.DoesNotContain("100", App.PdfText(web.Bytes));   // the purchase falls before the dates

        web.Get(url);   // printed with no centre chosen in the box: the centre shown
        Assert.Contains("print_cost.aspx", web.Callback(p + "ASPxCallbackPanel1", "200", (p + "cus_name", ""), (p + "cus_name$V", "")));
        web.Get("/pages/report_cost_details.aspx");   // another centre chosen in the box shows its own lines
        // The other centre is taken as the next id after the first, the two having been inserted
        // together.
        string other = web.Callback(p + "ASPxCallbackPanel1", "100", (p + "cus_name", "مركز آخر"), (p + "cus_name$V", (int.Parse(cc) + 1).ToString()));
        Assert.Contains("مركز آخر :", Html(other));
        Assert.Equal("", Rows(other));
        web.Post(("__EVENTTARGET", p + "ASPxGridView1"), ("__EVENTARGUMENT", "TOOLBAR|Edit"));   // فتح المستند with no line
        Assert.Equal(HttpStatusCode.OK, web.Status);
    }

    // each report's rows against the data; a drill row opens the report from a double click on that row of the one before
    [Theory]
    [InlineData("id=1&name=ر", -1, @"^فرع التقارير\|صنف التقارير\|4\|80\|40\|40\|6$")]
    [InlineData("id=1&name=ر", 0, @"^1\|10/03/2024\|4\|20\|10\|40$")]
    [InlineData("id=3&name=ر", -1, @"^فرع التقارير\|عميل التقارير\|صنف التقارير\|4\|80\|40\|40$")]
    [InlineData("id=3&name=ر", 0, @"^1\|[^|]+\|4\|20\|10\|40$")]
    [InlineData("id=4&name=ر", -1, @"^البضاعة\|60\|0\nالعملاء\|34.50\|0\nالموردون\|0\|135\nالضرائب\|3\|0$")]
    [InlineData("id=5&name=ر", -1, @"\nعميل التقارير\|دولار التقارير\|37.50\|10\|2.50\n")]
    [InlineData("id=6&name=ر&t=2", -1, @"^فرع التقارير\|مورد التقارير\|مورد التقارير\|صنف التقارير\|آجل\|10\|100$")]
    [InlineData("id=6&name=ر&t=1", 0, @"^1\|[^|]+\|آجل\|صنف التقارير\|4\|80$")]
    [InlineData("id=9&name=ر&t=1", -1, @"^فرع التقارير\|1\|[^|]+\|عميل التقارير\|آجل\|.*\|12\|92\|ريال سعودي$")]
    [InlineData("id=10&name=ر", -1, @"\n01/03/2024\|المخزون\|. 100\|مشتريات آجل#1\|ريال سعودي\n.*\n02/01/2024\|رصيد أول المدة\|. 40\|")]
    [InlineData("id=11&name=ر", -1, @"^1\|20/03/2024\|ريال سعودي\|20\|سداد المورد$")]
    [InlineData("id=12&name=ر", -1, @"^فرع التقارير\|صنف التقارير\|حبة\|2025-01-01\|10\|4\|6$")]
    [InlineData("id=12&name=ر", 0, @"^1\|مشتريات\|حبة\|01/03/2024\|10\|0\|10\n1\|مبيعات\|حبة\|10/03/2024\|0\|4\|-4$")]
    public void Each_other_report_shows_rows_that_match_the_data(string query, int drillRow, string rows)
    {
        // A drillRow of -1 keeps the first report; otherwise that row is double-clicked and the
        // page it redirects to is loaded and checked.
        var web = SignIn("/pages/report_other_template.aspx?" + query);
        if (drillRow >= 0) web.Get(DoubleClick(web, "ctl00$MainContent$report_other_template$ASPxGridView1", drillRow));
        Assert.Equal(HttpStatusCode.OK, web.Status);
        // Singleline lets .* in a pattern cross rows. In the patterns, goods of 60 are 100 bought
        // less 4 sold at an average of 10, and the dollar row's 2.50 is 10 × (4 − 3.75).
        Assert.Matches(new Regex(rows, RegexOptions.Singleline), Rows(web.Html));
    }
}
