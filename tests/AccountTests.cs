using System.Text.RegularExpressions;
using Xunit;

// issue 10: chart of accounts, cost centres, currencies, opening balances, settings, companies
[Collection("app")]
public class AccountTests(App app)
{
    /// <summary>
    /// Convert.ToString turns a null or DBNull result into an empty string, which the currency test
    /// relies on to read a range with no end date.
    /// </summary>
    string S(string sql) => Convert.ToString(app.Scalar(sql));

    /// <summary>
    /// Signs a fresh client in with the page as its return address and asserts it landed there, so
    /// a refused sign-in or a missing privilege fails here rather than in a later callback.
    /// </summary>
    Web Open(string page)
    {
        var web = new Web(app);
        web.SignIn(url: page);
        Assert.Equal(page, web.Url);
        return web;
    }

    [Fact]
    public void An_account_and_a_customer_under_it_are_added_with_their_numbers_and_the_customer_is_renamed()
    {
        var web = Open("/pages/add_account_tree.aspx");
        const string g = "ctl00$MainContent$uc_test$ASPxGridView1";
        // PostgreSQL binds + tighter than ||, so this is '12' followed by the child count plus
        // one: with three children under 12, the expected number is 124.
        string main = S("select '12'||count(*)+1 from account_tree where parent_id=12");
        Assert.Contains("data-cmd=\\\"update\\\"", web.Callback(g, "ADDNEWROW"));   // the edit row's own save
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "عملاء الجملة"), (g + "$E1$V", "12"), (g + "$E2$V", "0"));
        Assert.Equal("عملاء الجملة", S($"select name from account_tree where id={main} and parent_id=12"));

        web.Callback(g, "ADDNEWROW");
        // Parent main with type 1 asks the server to fill the number editor E3, and Fields reads
        // it back from the page as main followed by 1.
        web.Callback(g, $"CUSTOMCALLBACK|{main}|1", (g + "$E1$V", main), (g + "$E2$V", "1"));
        Assert.Equal(main + "1", web.Fields()[g + "$E3"]);
        string html = web.Callback(g, "UPDATEEDIT", (g + "$E0", "مؤسسة النور"), (g + "$E1$V", main), (g + "$E2$V", "1"), (g + "$E4", "0500000000"));
        // The saved row's cells read name, parent name, type and number, in that order.
        Assert.Contains($"مؤسسة النور\\u003c/td\\u003e\\u003ctd\\u003eعملاء الجملة\\u003c/td\\u003e\\u003ctd\\u003eفرعي\\u003c/td\\u003e\\u003ctd\\u003e{main}1", html);
        Assert.Contains("مؤسسة النور", web.Callback(g, "EXPAND|" + main));   // the detail rows of the main account

        string id = S("select id from customers where name='مؤسسة النور'");
        // Customer rows are keyed by the customer id plus 1000000, so customer 7 is edited as
        // 1000007, and the rename lands in customers rather than account_tree.
        web.Callback(g, "STARTEDIT|" + (1000000 + int.Parse(id)));
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "مؤسسة النور للتجارة"));
        Assert.Equal("مؤسسة النور للتجارة", S($"select name from customers where id={id}"));

        // ten main accounts under it and one under its first: the next one under it takes the first number that no account holds
        app.Scalar($"insert into account_tree(id,name,parent_id) select ('{main}'||n)::int,'حساب '||n,{main} from generate_series(1,10) n union all select {main}11,'حساب فرعي',{main}1");
        web.Callback(g, "ADDNEWROW");
        web.Callback(g, $"CUSTOMCALLBACK|{main}|0", (g + "$E1$V", main), (g + "$E2$V", "0"));
        // Counting ten children would give main followed by 11, but the account under main
        // followed by 1 already holds that number, so the server suggests main followed by 12;
        // with main 124 that is 12412.
        Assert.Equal(main + "12", web.Fields()[g + "$E3"]);
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "حساب جديد"), (g + "$E1$V", main), (g + "$E2$V", "0"));
        Assert.Equal(main + "12", S("select id from account_tree where name='حساب جديد'"));
    }

    [Fact]
    public void A_cost_centre_group_and_a_child_are_added_renamed_and_found_by_search()
    {
        var web = Open("/pages/account_tree2_cc.aspx");
        const string uc = "ctl00$MainContent$cc$", g = uc + "ASPxGridView1";
        string root = "";
        // Type 0 adds a group and 1 a centre, and E2 0 places each at the top, as the parent_id=0
        // query below expects; root keeps only the last reply, which lists all three.
        foreach (var (name, type) in new[] { ("المشاريع", "0"), ("الإدارة العامة", "1"), ("الفروع", "0") })   // groups and a centre side by side
        {
            web.Callback(g, "ADDNEWROW");
            root = web.Callback(g, "UPDATEEDIT", (g + "$E0", name), (g + "$E1$V", type), (g + "$E2$V", "0"));
        }
        // The keys are read from the data-k attributes of the escaped reply; three keys, all
        // distinct, show that the side-by-side group and centre rows are neither repeated nor
        // share a key.
        var keys = Regex.Matches(root, "data-k=\\\\\"(\\d+)").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(3, keys.Distinct().Count());
        Assert.Equal(3, keys.Count);
        string group = S("select id from cc_account_tree where name='المشاريع' and parent_id=0 and comp_id=1");

        // Choosing the group by name makes it the parent of the next new row, which is why the
        // UPDATEEDIT below sends no parent editor.
        web.Callback(g, "CUSTOMCALLBACK|المشاريع");   // the group chosen in the tree
        web.Callback(g, "ADDNEWROW");
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "مشروع البرج"), (g + "$E1$V", "1"));
        // A centre is stored in cc_customers and numbered as its group followed by 1.
        Assert.Equal(group + "1", S($"select acc_no from cc_customers where name='مشروع البرج' and acc_p_id={group}"));
        web.Callback(g, $"STARTEDIT|{group}1");
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "مشروع البرج الشمالي"));
        Assert.Equal("مشروع البرج الشمالي", S($"select name from cc_customers where acc_no={group}1"));

        // The search panel and the combo box's filter callback both find the renamed centre; the
        // combo replies with a [name, number] pair.
        Assert.Contains("مشروع البرج الشمالي", web.Callback(uc + "ASPxCallbackPanel1", "1"));
        Assert.Contains($"[\"مشروع البرج الشمالي\",\"{group}1\"]", web.Callback(uc + "ASPxComboBox2", "F|الشمالي|0|10"));

        // likewise for a group under a group with ten children and a child under its first
        string branches = S("select id from cc_account_tree where name='الفروع' and comp_id=1");
        app.Scalar($"insert into cc_account_tree(id,name,parent_id,comp_id) select ('{branches}'||n)::int,'فرع '||n,{branches},1 from generate_series(1,10) n union all select {branches}11,'فرع فرعي',{branches}1,1");
        web.Callback(g, "CUSTOMCALLBACK|الفروع");
        web.Callback(g, "ADDNEWROW");
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "فرع جديد"), (g + "$E1$V", "0"));
        // As with accounts, numbers 1 to 11 under the group are already held, so the new group
        // gets branches followed by 12.
        Assert.Equal(branches + "12", S("select id from cc_account_tree where name='فرع جديد' and comp_id=1"));
    }

    [Fact]
    public void A_currency_and_two_rates_are_added_and_reprice_a_foreign_currency_transaction()
    {
        var web = Open("/pages/currency.aspx");
        const string g1 = "ctl00$MainContent$uc_test$ASPxGridView1", g2 = "ctl00$MainContent$uc_test$ASPxGridView2";
        web.Callback(g1, "ADDNEWROW");
        web.Callback(g1, "UPDATEEDIT", (g1 + "$E0", "دولار أمريكي"), (g1 + "$E1", "USD"));
        string curr = S("select id from currency where code_name='USD'");
        // A transaction in the new currency dated 2024-03-01 starts with price 0, because the
        // currency has no rate yet.
        string tr = S($"insert into transactions(cus_id,\"in\",out,curr_id,bill_id,date_,comp_id) values(-3,1,100,{curr},-3,'2024-03-01',1) returning id");
        string price = $"select curr_price::text from transactions where id={tr}";
        Assert.Equal("0", S(price));

        web.Callback(g2, "CUSTOMCALLBACK|" + curr);
        web.Callback(g2, "ADDNEWROW");
        web.Callback(g2, "UPDATEEDIT", (g2 + "$E0", "3.75"), (g2 + "$E1", "2024-01-01"));
        // WaitFor polls until the transaction's price follows the new rate or the limit of 20 runs
        // out.
        App.WaitFor(() => S(price) == "3.75", 20);
        web.Callback(g2, "ADDNEWROW");
        string html = web.Callback(g2, "UPDATEEDIT", (g2 + "$E0", "3.8"), (g2 + "$E1", "2024-02-15"));
        Assert.Contains("2024-01-01\\u003c/td\\u003e\\u003ctd\\u003e2024-02-14", html);   // the first range ends where the second starts
        // 2024-03-01 falls in the range that starts on 2024-02-15, so the later rate applies.
        App.WaitFor(() => S(price) == "3.8", 20);

        // Deleting the later rate reopens the earlier range, and the transaction falls back to
        // 3.75.
        web.Callback(g2, "DELETEROW|" + S($"select id from currency_price where curr_id={curr} and f_date='2024-02-15'"));
        Assert.Equal("", S($"select t_date from currency_price where curr_id={curr}"));   // the earlier range has no end again
        App.WaitFor(() => S(price) == "3.75", 20);
    }

    [Fact]
    public void An_opening_balance_from_the_database_is_shown_and_deleted_and_a_new_one_is_refused_without_a_licence()
    {
        string cus = S("insert into customers(name,acc_p_id,acc_no,comp_id) values('عميل افتتاحي',123,'',1) returning id");
        string tr = S($@"insert into transactions(cus_id,""in"",out,remarks,bill_id,fund_id,curr_id,date_,r_user_id,user_id,comp_id)
values({cus},1,250,'رصيد سابق',-1,-13,0,'2024-01-01',0,0,1) returning id");
        var web = Open("/pages/add_open_tr.aspx");
        const string uc = "ctl00$MainContent$uc_test$", g = uc + "ASPxGridView1";
        var acc = new[] { (uc + "acc_name", "عميل افتتاحي"), (uc + "acc_name$V", cus) };
        // The account picker's text and value go with each grid callback so that the grid lists
        // that account's rows.
        string grid = web.Callback(g, "CUSTOMCALLBACK|" + cus, acc);
        Assert.Contains("250\\u003c/td\\u003e\\u003ctd\\u003e0\\u003c/td\\u003e\\u003ctd\\u003eريال سعودي\\u003c/td\\u003e\\u003ctd\\u003eرصيد سابق", grid);
        Assert.Matches("مدين[^\u0600-\u06FF]*دائن[^\u0600-\u06FF]*العملة", grid);   // "in" 1 is the debit, as the trial balance reads it
        Assert.Matches("value=\"1\"[^>]*>مدين", web.Html);

        var add = acc.Append((uc + "amount", "100")).Append((uc + "date_", "2024-01-05")).ToArray();
        // Saving a new balance answers with a redirect to the contact page and writes nothing, as
        // the count below confirms.
        Assert.Equal("{\"r\":\"/pages/contact_us.aspx\"}", web.Callback(uc + "ASPxCallbackPanel1", "1", add));
        Assert.Equal("1", S($"select count(*) from transactions where bill_id=-1 and cus_id={cus}"));

        Assert.DoesNotContain("رصيد سابق", web.Callback(g, "DELETEROW|" + tr, acc));
        Assert.Equal("0", S($"select count(*) from transactions where id={tr}"));

        // a user whose role may view, add and edit opening balances but not delete them
        app.Scalar(@"insert into roles(id,name) values(1004,'بلا حذف'); insert into role_privilege select 1004,id from page_privilege where page_id=4 and priv_id<4;
insert into users(id,name,password,role_id,comp_id,br_id) values(1004,'opener',crypt('1',gen_salt('bf')),1004,1,0)");
        string own = S($@"insert into transactions(cus_id,""in"",out,bill_id,fund_id,curr_id,date_,r_user_id,user_id,comp_id) values({cus},1,80,-1,-13,0,'2024-01-02',1004,1004,1) returning id");
        var user = new Web(app);
        user.SignIn("opener", "1", "/pages/add_open_tr.aspx");
        user.Callback(g, "CUSTOMCALLBACK|" + cus, acc);
        // The refused delete sends the client to Login.aspx and leaves the row in place, even
        // though this user added it.
        Assert.Contains("Login.aspx", user.Callback(g, "DELETEROW|" + own, acc));
        Assert.Equal("1", S($"select count(*) from transactions where id={own}"));
    }

    [Fact]
    public void A_setting_saved_on_the_settings_page_is_read_by_the_opening_balance_page()
    {
        const string ccColumn = "<th[^>]*>مركز التكلفة</th>";
        // Cost centres are off at the start, so the opening balance page shows no cost centre
        // column.
        Assert.DoesNotMatch(ccColumn, Open("/pages/add_open_tr.aspx").Html);

        var web = Open("/pages/others.aspx");
        const string s = "ctl00$MainContent$setting_others$";
        Assert.Contains("data-v=\"thermal\"", web.Html);   // the machine's printers
        // Browsers post only checked boxes, so every box already checked is sent again as 1;
        // otherwise the save would clear those settings.
        var keep = Regex.Matches(web.Html, "checked=\"checked\" type=\"checkbox\" name=\"([^\"]+)\"").Select(m => (m.Groups[1].Value, "1"));
        // The save button's field is posted as a browser posts it when the button is clicked.
        web.Post(keep.Append((s + "cost_center", "1")).Append((s + "ASPxFormLayout1_E2", "حفظ")).ToArray());
        Assert.Equal("1", S("select value_ from sys_conf where id=21"));

        web.Get("/pages/add_open_tr.aspx");
        Assert.Matches(ccColumn, web.Html);
        // The setting goes back to 0 so that later tests on the shared database see the page
        // without the column.
        app.Scalar("update sys_conf set value_='0' where id=21");
    }

    [Fact]
    public void A_company_and_a_branch_of_it_are_added_on_the_settings_page()
    {
        var web = Open("/pages/others.aspx");
        const string g = "ctl00$MainContent$comp_branch$ASPxGridView1";
        web.Callback(g, "ADDNEWROW");
        web.Callback(g, "UPDATEEDIT", (g + "$E0", "شركة الشمال"), (g + "$E1", "0111"));
        string comp = S("select id from companies where name='شركة الشمال' and gsm='0111'");

        string html = web.Callback(g, "EXPAND|" + comp);
        // The detail grid's name is read from the escaped EXPAND reply rather than built by hand.
        string detail = Regex.Match(html, "name=\\\\\"([^\\\\]*ASPxGridView2)\\\\\"").Groups[1].Value;
        web.Callback(detail, "ADDNEWROW");
        // E1 1 makes the branch active, which the query on is_active checks.
        web.Callback(detail, "UPDATEEDIT", (detail + "$E0", "فرع جدة"), (detail + "$E1", "1"));
        Assert.Equal("1", S($"select is_active from branches where name='فرع جدة' and comp_id={comp}"));
    }
}
