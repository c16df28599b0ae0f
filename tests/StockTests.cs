using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// issue 13: the stock pages (transfer, adjustment, count, offer, reconciliation), the page methods their editors call, their prints
[Collection("app")]
public class StockTests
{
    readonly App app;

    // sugar: 40 pieces opening stock, 5 moved to another branch; rice: 7 bought, 3 written off; a count, an offer (documents of stock13), a reconciliation table;
    // stock13 may view the stock pages and prints (ids 2, 6, 7, 8, 13)
    public StockTests(App app)
    {
        this.app = app;
        // xUnit runs this constructor before every test against a shared database, so each insert
        // ignores conflicts and the check table row is added only once.
        app.Scalar(@"insert into units(name) values('كرتون') on conflict do nothing;
insert into branches(id,name,comp_id) values(13,'فرع جدة',1) on conflict do nothing;
insert into items(id,name,unit_id,comp_id,o_qty,o_cost,o_br_id,o_date) values(1301,'سكر ناعم',0,1,40,2,0,'2025-01-01'),(1302,'أرز بسمتي',0,1,0,0,0,null) on conflict do nothing;
insert into unit_item(item_id,unit_id,u_val) values(1301,(select id from units where name='كرتون'),10) on conflict do nothing;
insert into bills(id,tr_type,date_,br_id,to_br_id,adj_id,comp_id,user_id,r_user_id,bill_type,bill_no2,amount,curr_id) values
 (1301,2,'2025-02-01',0,null,null,1,1,1,1,1,21,0),(1303,3,'2025-03-01',0,13,null,1,1301,1301,0,11,5,0),(1304,4,'2025-03-02',0,null,1,1,1301,1301,0,12,6,0) on conflict do nothing;
insert into bill_transactions(id,bill_id,item_id,qty,qty_pr,cost_price,u_val,unit_id) values
 (1301,1301,1302,7,7,3,1,0),(1303,1303,1301,5,5,0,1,0),(1304,1304,1302,3,3,2,1,0) on conflict do nothing;
insert into bills2(id,tr_type,date_,br_id,comp_id,user_id,r_user_id,bill_type,bill_no2,amount,curr_id,param2) values
 (1305,7,'2025-03-03',0,1,1301,1301,0,13,9,0,null),(1306,8,'2025-03-04',0,1,1301,1301,1,14,20,0,'زبون') on conflict do nothing;
insert into bill_transactions2(id,bill_id,item_id,qty,qty_pr,sls_u_price,u_val,unit_id) values
 (1305,1305,1301,9,9,0,1,0),(1306,1306,1302,4,4,5,1,0) on conflict do nothing;
create table if not exists stock_check13(br_id int,br_name text,item_name text,unit_item text,inv_qty numeric,br_qty numeric,diff_qty numeric,e_date date);
insert into stock_check13 select 0,'الفرع الرئيسي','سكر ناعم','حبة',33,35,-2,null where not exists(select 1 from stock_check13);
insert into roles(id,name) values(1301,'مخزن') on conflict do nothing;
insert into role_privilege select 1301,id from page_privilege where page_id in (2,6,7,8,13) and priv_id=1 on conflict do nothing;
insert into users(id,name,password,role_id,comp_id,br_id) values(1301,'stock13',crypt('1',gen_salt('bf')),1301,1,0) on conflict do nothing");
    }

    /// <summary>
    /// Every user created here has the password 1.
    /// </summary>
    Web SignIn(string user)
    {
        var web = new Web(app);
        web.SignIn(user, "1");
        return web;
    }

    // after the editor has loaded the stock balance: the quantity of the item in the unit asked (column qty_col of the answer)
    [Theory]
    [InlineData("add_move", 2)]
    [InlineData("add_adj", 2)]
    [InlineData("add_inv", 2)]
    [InlineData("add_offer", 1)]
    public void ProcessRequest_qty_answers_the_stock_in_the_database(string page, int qty_col)
    {
        // Page methods need a signed-in user with the page's view right, and the page is loaded
        // first, as the editor does.
        var web = SignIn("stock13");
        web.Get("/pages/" + page + ".aspx");
        string[] qty(string item, string unit)
        {
            var a = new Dictionary<string, object> { ["item_id_"] = item, ["unit_name_"] = unit, ["curr_name_"] = "0", ["tr_type_"] = "3", ["is_back_"] = false, ["branch_id_"] = "0" };
            // The offer page takes b_tr_id. The others take the date fields instead.
            if (page == "add_offer") a["b_tr_id"] = "0"; else { a["item_date_"] = ""; a["end_date_flag"] = false; }
            string answer = web.PostJson("/pages/" + page + ".aspx/ProcessRequest_qty", JsonSerializer.Serialize(a));
            // ASP.NET page methods wrap their result in "d".
            return JsonDocument.Parse(answer).RootElement.GetProperty("d").EnumerateArray().Select(e => e.GetString()).ToArray();
        }
        // Sugar is 40 opening less 5 moved to branch 13, which is 35 pieces. A carton holds 10, so
        // the answer is 3.5. The count of 9 in bills2 does not reduce it.
        Assert.Equal("3.5", qty("1301", "كرتون")[qty_col]);
        // Rice is 7 bought less 3 written off, which is 4. The offer of 4 does not reduce it.
        Assert.Equal("4", qty("1302", "حبة")[qty_col]);
    }

    // a signed-in user without the view right of the bill (ids 15, 16) and count (id 8) pages gets nothing from their page methods
    [Fact]
    public void Page_methods_answer_nothing_without_the_view_right_of_their_page()
    {
        // Role 1302 has no role_privilege rows, so this user has no page rights.
        app.Scalar("insert into users(id,name,password,role_id,comp_id,br_id) values(1302,'clerk13',crypt('1',gen_salt('bf')),1302,1,0) on conflict do nothing");
        var web = SignIn("clerk13");
        // The method still answers 200, with a null result rather than an error.
        Assert.Equal("{\"d\":null}", web.PostJson("/pages/add_bill.aspx/ProcessRequest_qty", JsonSerializer.Serialize(new { item_id_ = "1301", unit_name_ = "كرتون",
            curr_name_ = "0", tr_type_ = "1", is_back_ = false, branch_id_ = "0", b_tr_id = "0", item_date_ = "", end_date_flag = false })));
        Assert.Equal("{\"d\":null}", web.PostJson("/pages/add_inv.aspx/ProcessRequest_item_id", "{\"item_name_\":\"سكر ناعم\"}"));
    }

    // the editor names the document in the session and links its print, which streams its PDF
    [Theory]
    [InlineData("add_move.aspx?id=1303", "print_move", "تحويل مخزني|فرع جدة|سكر ناعم|5")]
    [InlineData("add_adj.aspx?id=1304", "print_adj", "تسوية مخزنية|عجز|أرز بسمتي|3|2|6")]
    [InlineData("add_inv.aspx?id=1305", "print_inv", "جرد مخزني|سكر ناعم|9")]
    [InlineData("add_offer.aspx?id=1306", "print_offer", "زبون|أرز بسمتي|4|5|20")]
    [InlineData("add_inv_check.aspx?p_br_id=0&p_table=stock_check13&p_f_bill_no=1&p_t_bill_no=2&p_date=2024-03-05", "print_inv_check", "مطابقة مخزنية|سكر ناعم|33|35|-2")]
    public void Each_print_is_a_pdf_of_the_document_its_editor_named(string editor, string print, string lines)
    {
        var web = SignIn("stock13");
        web.Get("/pages/" + editor);
        // The print reads the document from the session that the editor filled, so the editor must
        // be opened first in this session.
        web.Follow("طباعة");
        Assert.Equal("/pages/" + print + ".aspx", web.Url);
        byte[] pdf = web.Bytes;
        string text = App.PdfText(pdf, "\n");
        foreach (string line in lines.Split('|'))   // Arabic comes out in visual order, right to left
            Assert.Contains(Regex.IsMatch(line, @"\p{IsArabic}") ? new string(line.Reverse().ToArray()) : line, text);
    }
}
