/*
 * Drives the bill editor and the bills list through the shared App fixture, using Web clients that
 * sign in and then send callbacks and page-method calls the way the pages' scripts do. The
 * constructor runs before each test and seeds a pen and a notebook that has a 12-piece carton,
 * written with on conflict do nothing so repeated runs add no duplicates. Editor opens
 * add_bill.aspx on a new bill. Listed inserts a finished sale straight into bills and
 * bill_transactions and selects its row in the list, so the list, edit, delete and print tests
 * start from a known bill. The refusal and print tests restore the sys_conf and company rows they
 * change in finally blocks.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using Xunit;

// issue 7: sales and purchase bills: the editor (lines, totals, refusals, the licence), the list, the prints
[Collection("app")]
public class BillTests
{
    readonly App app;
    /// <summary>
    /// Form field names of the editor's grid and callback panel and of the list grid, as the
    /// WebForms master page prefixes them; callbacks are addressed by these names.
    /// </summary>
    const string U = "ctl00$MainContent$bill_edit1$", Grid = U + "ASPxGridView1", Panel = U + "ASPxCallbackPanel1",
        List = "ctl00$MainContent$bills_list1$ASPxGridView1";

    // two items: a pen sold by the piece (3) and a notebook also sold by the carton of 12 (8 a piece); e-invoicing off
    public BillTests(App app)
    {
        this.app = app;
        app.Scalar(@"insert into units(name,code) values('كرتون','CT') on conflict do nothing;
insert into items(name,item_type_id,unit_id,comp_id,o_br_id,o_qty,o_cost,o_date,e_date) values('قلم رصاص',1,0,1,0,100,2,'2026-01-01','2027-06-30'),
('دفتر مدرسي',1,0,1,0,50,5,'2026-01-01',null) on conflict do nothing;
insert into unit_item(item_id,unit_id,u_val,barcode) select id,(select id from units where name='كرتون'),12,'6281234' from items where name='دفتر مدرسي' on conflict do nothing;
insert into item_price(item_id,unit_id,curr_id,sls_u_price) select id,0,0,case when name='قلم رصاص' then 3 else 8 end from items
where name in ('قلم رصاص','دفتر مدرسي') on conflict do nothing;
update sys_conf set value_='0' where id=18");
    }

    /// <summary>
    /// Looks items up by name, so the ids fit whatever the shared database has already assigned.
    /// </summary>
    string Id(string item) => app.Scalar($"select id from items where name='{item}'").ToString();

    Web Editor(string t = "1")
    {
        var web = new Web(app);
        // Signing in with url sends the client straight on to a new bill (id=0); t selects the
        // bill kind, and Listed uses t=1 for a sale.
        web.SignIn(url: $"/pages/add_bill.aspx?t={t}&id=0");
        return web;
    }

    // a line added in the grid and saved with the grid's batch
    static string Line(Web web, string item, string unit, int qty, decimal price) =>
        web.Callback(Grid, "BATCH|" + JsonSerializer.Serialize(new { insert = new[] { new { item_id = item, unit_id = unit, qty = "" + qty, item_price = "" + price, tax_id = "1" } } }));

    /// <summary>
    /// A callback answer is "0|" followed by JSON; its "h" property holds the HTML the control
    /// rendered again.
    /// </summary>
    static string Html(string callback) => JsonDocument.Parse(callback[2..]).RootElement.GetProperty("h").GetString();

    [Fact]
    public void A_sale_is_entered_line_by_line_with_its_totals_tax_and_discount()
    {
        var web = Editor();
        Assert.Contains("PageMethods.get_path(), 'ProcessRequest_qty'", web.Html);
        string page = web.Url;
        // Page methods are posted to the page path plus "/" plus the method name, and the answer
        // is wrapped in "d".
        JsonElement Call(string name, object args) => JsonDocument.Parse(web.PostJson(page.Split('?')[0] + "/" + name, JsonSerializer.Serialize(args))).RootElement.GetProperty("d");
        // the carton's barcode finds the notebook and its unit; the item's units; the carton's price; the pen's expiry date in stock
        var found = Call("ProcessRequest_item_id", new { item_name_ = "6281234" });
        // The barcode finds the notebook and comes back as id, item name and the carton's unit
        // name.
        Assert.Equal(Id("دفتر مدرسي") + " دفتر مدرسي كرتون", string.Join(" ", found.EnumerateArray()));
        Assert.Equal("حبة كرتون", string.Join(" ", Call("ProcessRequest_units", new { item_id_ = int.Parse(Id("دفتر مدرسي")) }).EnumerateArray()));
        var price = Call("ProcessRequest_qty", new { item_id_ = Id("دفتر مدرسي"), unit_name_ = "كرتون", curr_name_ = "0", tr_type_ = "1",
            is_back_ = false, branch_id_ = "0", b_tr_id = "0", item_date_ = "", end_date_flag = false });
        // The carton price is per piece times the unit value: 8 × 12 = 96.
        Assert.Equal("96", price[0].GetString());
        // The calculation is rebuilt before the expiry query, which then reports the pen's opening
        // stock dated 2027-06-30.
        app.Scalar("select recreate_items_calc()");
        Assert.Equal("2027-06-30", Call("ProcessRequest_end_date", new { br_id_ = 0, item_id_ = int.Parse(Id("قلم رصاص")) })[0].GetString());

        // 10 pens at 3 and 2 cartons at 96, both with 15% tax, then 10 off
        web.Get(page);
        Line(web, Id("قلم رصاص"), "حبة", 10, 3);
        Line(web, Id("دفتر مدرسي"), "كرتون", 2, 96);
        string h = Html(web.Callback(Panel, "2", (U + "discount", "10")));
        // 10 × 3 + 2 × 96 = 222; tax 15% of 222 = 33.30; 222 + 33.30 − 10 = 245.30.
        Assert.Contains("الإجمالي= 222\nالضريبة=   33.30\nالخصم   =  10\nالصافي  =  245.30", h);
        // The newest line's session is this editor's. Prices are kept per piece, so the carton's
        // 96 is stored as 96 / 12 = 8.
        Assert.Equal("3 8", app.Scalar($"select string_agg(price::float8::text,' ' order by no_) from items_temp where session_id=(select session_id from items_temp order by no_ desc limit 1)"));
    }

    [Fact]
    public void A_line_without_an_item_with_an_unknown_one_past_the_stock_or_under_the_cost_is_refused()
    {
        var web = Editor();
        // A line with no item is refused with "*Required" in the callback's "v".
        Assert.StartsWith("0|{\"v\":\"*Required\"", Line(web, null, "حبة", 1, 3));
        string unknown = Line(web, "مسطرة", "حبة", 1, 3);
        Assert.Contains("\"v\":\"مسطرة:Not found\"", unknown);
        // The flag cpAddAccount tells the page to offer adding the unknown name as a new item.
        Assert.Contains("\"cpAddAccount\":true", unknown);
        // the editor then offers the item in the quick-add popup
        string h = Html(web.Callback(Panel, "مسطرة"));
        // The lookahead matches the popup tag only when it carries no hidden attribute, so the
        // popup is shown.
        Assert.Matches("id=\"[^\"]*add_item_ASPxPopupControl2\"(?![^>]*hidden)", h);
        Assert.Contains("add_item$acc_name_add\" value=\"مسطرة\"", h);

        // With sys_conf rows 7 and 13 at 0 the editor refuses these lines; finally sets the rows
        // back to 1 for the other tests.
        app.Scalar("update sys_conf set value_='0' where id in (7,13)");
        try
        {
            web = Editor();   // the stock of the branch is read with the page
            // The constructor gave the pen 100 pieces of stock, so 101 goes past it.
            Assert.Contains("\"v\":\"الكمية المتاحة : 100\"", Line(web, Id("قلم رصاص"), "حبة", 101, 3));
            // The notebook costs 5 a piece, so a carton costs 12 × 5 = 60, and a price of 50 is
            // under cost.
            Assert.Contains("\"v\":\"سعر التكلفة : 60\"", Line(web, Id("دفتر مدرسي"), "كرتون", 1, 50));
            // Neither refused line was written to items_temp.
            Assert.Equal(0L, app.Scalar($"select count(*) from items_temp where item_id in ({Id("قلم رصاص")},{Id("دفتر مدرسي")}) and qty in (101,1)"));
        }
        finally { app.Scalar("update sys_conf set value_='1' where id in (7,13)"); }
    }

    [Fact]
    public void A_line_in_a_unit_named_with_an_apostrophe_is_added_and_changed()
    {
        // The doubled apostrophe is SQL escaping inside the literal; the unit holds 13 pens.
        app.Scalar(@"insert into units(name,code) values('Baker''s dozen','BD') on conflict do nothing;
insert into unit_item(item_id,unit_id,u_val) select id,(select id from units where name='Baker''s dozen'),13 from items where name='قلم رصاص' on conflict do nothing");
        var web = Editor();
        // The new row's key is taken from the data-k attribute of the grid the callback rendered
        // again.
        string key = Regex.Match(Html(Line(web, Id("قلم رصاص"), "Baker's dozen", 2, 39)), "data-k=\"(\\d+)\"").Groups[1].Value;
        // The batch update sends only qty, so the unit and the price must stay as they were.
        web.Callback(Grid, "BATCH|" + JsonSerializer.Serialize(new { update = new[] { new { key, values = new { qty = "3" } } } }));
        // 39 for a unit of 13 is kept as 3 a piece; after the update the line is qty 3, u_val 13,
        // price 3.
        Assert.Equal("3 13 3", app.Scalar($"select qty::float8||' '||u_val::float8||' '||price::float8 from items_temp where no_={key}"));
    }

    [Fact]
    public void Saving_printing_or_deleting_without_a_licence_lands_on_contact_us_and_writes_nothing()
    {
        var web = Editor("2");
        Line(web, Id("دفتر مدرسي"), "كرتون", 3, 60);
        object bills = app.Scalar("select count(*) from bills");
        // Each of these panel commands must answer with the redirect and nothing else.
        foreach (string p in new[] { "1", "5", "13", "-1" })
            Assert.Equal("{\"r\":\"/pages/contact_us.aspx\"}", web.Callback(Panel, p));
        // The number of bills is unchanged, so nothing was written.
        Assert.Equal(bills, app.Scalar("select count(*) from bills"));
        web.Get("/pages/contact_us.aspx");
        Assert.Equal(HttpStatusCode.OK, web.Status);
    }

    // a sale as bill_save writes it: 10 pens and 2 cartons, 15% tax, 10 off
    Web Listed(int id)
    {
        // Totals: pens 10 × 3 = 30 with tax 4.5, cartons 2 × 12 × 8 = 192 with tax 28.8; 222 +
        // 33.3 − 10 = 245.3. Each test passes its own id because the database is shared.
        app.Scalar($@"insert into bills(id,tr_type,date_,due_date,amount,discount_id,d_amount,tax_amount,tran_status,bill_type,bill_no2,remarks,curr_id,br_id,
cash_id,is_back,bill_no,comp_id,user_id,r_user_id,param2,time_) values({id},1,'2026-12-01','2026-12-01',245.3,1,10,33.3,2,1,{id},'بيع تجربة',0,0,-3,0,0,1,0,0,'عميل نقدي','10:00:00');
insert into bill_transactions(bill_id,item_id,item_type_id,qty,qty_t,qty_pr,sls_u_price,curr_id,unit_id,u_val,base_unit,tax_id,t_val,tax_type_id,discount_id,d_val)
select {id},id,1,10,10,10,3,0,0,1,0,1,4.5,1,1,5 from items where name='قلم رصاص'
union all select {id},id,1,2,2,2,8,0,(select id from units where name='كرتون'),12,0,1,28.8,1,1,5 from items where name='دفتر مدرسي'");
        var web = new Web(app);
        web.SignIn(url: "/pages/report_bills.aspx?t=1");
        // data-i is the row's index in the grid, found from the bill's key in data-k.
        string row = Regex.Match(web.Html, $"data-i=\"(\\d+)\" data-k=\"{id}\"").Groups[1].Value;
        // The grid's own field carries the focused row as {"f":index}, so later commands act on
        // this bill.
        web.Callback(List, "REFRESH", (List, "{\"f\":" + row + "}"));   // the row clicked: the grid's state holds it
        return web;
    }

    [Fact]
    public void A_bill_is_listed_opened_for_edit_and_deleted()
    {
        var web = Listed(9301);
        Assert.Matches("<td>9301</td><td>01/12/2026</td><td>عميل نقدي</td><td>نقدي</td><td>245.30</td><td>10</td>", web.Html);
        // Opening the focused bill for edit answers with a redirect to the editor.
        string edit = web.Callback(List, "CUSTOMCALLBACK|1");
        Assert.Equal("{\"r\":\"/pages/add_bill.aspx?t=1\"}", edit);
        web.Get("/pages/add_bill.aspx?t=1");
        Assert.Contains("doc_ref_no\" value=\"9301\"", web.Html);
        Assert.Contains("الإجمالي= 222\nالضريبة=   33.30\nالخصم   =  10\nالصافي  =  245.30", web.Html);
        // The editor loads the bill's two lines back into items_temp, per piece, under its newest
        // session.
        Assert.Equal(2L, app.Scalar("select count(*) from items_temp where price in (3,8) and qty in (10,2) and session_id=(select session_id from items_temp order by no_ desc limit 1)"));

        // a seller who may delete sales deletes nothing of a bill another user entered
        app.Scalar(@"insert into roles(id,name) values(91,'مبيعات فقط') on conflict do nothing;
insert into role_privilege(role_id,page_priv_id) select 91,id from page_privilege where page_id=15 on conflict do nothing;
insert into users(id,name,password,role_id,comp_id,br_id) values(91,'بائع',crypt('1',gen_salt('bf')),91,1,0) on conflict do nothing");
        var seller = new Web(app);
        seller.SignIn("بائع", "1", "/pages/report_bills.aspx?t=1");
        seller.Callback(List, "DELETEROW|9301");
        // One bill row and two lines remain: 1 + 2 = 3.
        Assert.Equal(3L, app.Scalar("select (select count(*) from bills where id=9301)+(select count(*) from bill_transactions where bill_id=9301)"));

        web.Get("/pages/report_bills.aspx?t=1");
        // The admin's delete removes the row from the grid the list renders again, and the bill
        // and its lines from the database.
        Assert.DoesNotContain("data-k=\"9301\"", Html(web.Callback(List, "DELETEROW|9301")));
        Assert.Equal(0L, app.Scalar("select (select count(*) from bills where id=9301)+(select count(*) from bill_transactions where bill_id=9301)"));
    }

    [Fact]
    public void A_bill_prints_as_an_a4_pdf_on_the_receipt_printer_and_as_json()
    {
        var web = Listed(9302);
        try
        {
            // The print command answers by sending the page to print_bill.aspx, which streams the
            // PDF.
            Assert.Contains("\"cp_redirect_url\":\"print_bill.aspx\"", web.Callback(List, "TOOLBAR|Print"));
            using (var pdf = PdfDocument.Open(web.GetBytes("/pages/print_bill.aspx")))
            {
                string text = pdf.GetPage(1).Text.Normalize(NormalizationForm.FormKC);
                // The item names come reversed because Arabic is in visual order; 34.50 = 30 + 4.5
                // and 220.80 = 192 + 28.8.
                foreach (string s in new[] { "ملق", "رتفد", "34.50", "220.80", "222", "33.30", "245.30" }) Assert.Contains(s, text);
            }

            // a logo three times as wide as high (red, its bottom fifth blue) is drawn whole on the receipt
            app.Scalar("update companies set logo=decode('iVBORw0KGgoAAAANSUhEUgAAAB4AAAAKCAYAAACjd+4vAAAABGdBTUEAALGPC/xhBQAAAAFzUkdCAK7OHOkAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAACNJREFUOI1j/M/A8J9hAADTQFg6avGoxcPTYkYGhv8jKx8DAHRlBA+waJhnAAAAAElFTkSuQmCC','base64') where id=1;" +
                "update sys_conf set value_='1' where id=10; update sys_conf set value_='thermal' where id=9");
            // With sys_conf 10 at 1 and 9 naming the printer, the same print command goes to the
            // receipt printer.
            string receipt = app.PrintThermal(() => web.Callback(List, "TOOLBAR|Print"));
            // WaitFor retries while opening or reading the PDF throws, until its first page shows
            // the net 245.3.
            App.WaitFor(() => { using var r = PdfDocument.Open(receipt); return r.GetPage(1).Text.Contains("245.3"); }, 30);
            // Only opaque pixels (alpha over 200) are sorted by colour; finding both red and blue
            // means the blue bottom fifth was not cut off.
            var logo = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(App.Root, "002_Webroot/UploadFiles/logo.jpg")), StbImageSharp.ColorComponents.RedGreenBlueAlpha).Data
                .Chunk(4).Where(p => p[3] > 200).Select(p => p[0] > 200 ? "red" : p[2] > 200 ? "blue" : "").Where(c => c != "").Distinct().Order();
            Assert.Equal("blue red", string.Join(" ", logo));

            app.Scalar("update sys_conf set value_='2' where id=10");
            // With sys_conf 10 at 2 the print answer names a file in p.cp_print_file instead of a
            // PDF.
            string file = JsonDocument.Parse(web.Callback(List, "TOOLBAR|Print")[2..]).RootElement.GetProperty("p").GetProperty("cp_print_file").ToString();
            var bill = JsonDocument.Parse(new Web(app).Get("/pages/download_.aspx?print=" + file)).RootElement;
            Assert.Equal("9302 245.3 222.0 33.3 10", string.Join(" ", new[] { "bill_no", "amount", "total", "tax_amount", "d_amount" }.Select(k => bill.GetProperty(k).GetString())));
            // Each item is named by its unit and its name, with the quantity as a decimal.
            Assert.Equal("حبة قلم رصاص/10.0, كرتون دفتر مدرسي/2.0", string.Join(", ", bill.GetProperty("items").EnumerateArray().Select(i => i.GetProperty("name") + "/" + i.GetProperty("qty"))));
        }
        finally { app.Scalar("update companies set logo=null where id=1; update sys_conf set value_='0' where id=10; update sys_conf set value_='' where id=9; delete from bill_transactions where bill_id=9302; delete from bills where id=9302"); }
    }
}
