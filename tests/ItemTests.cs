/*
 * Drives the items page through grid and panel callbacks and form posts, then checks the answers
 * it sends back and the rows left in the database. Items() gives each test its own signed-in
 * session on the page, and Add and Unit build on it, so a unit made by Unit is passed to Add by
 * its id. The barcode test reads the PDFs that the toolbar commands return, and the two import
 * theories upload a CSV sheet through Import before the page's check runs. All tests share the App
 * of the "app" collection, so rows inserted by one test are still there for the next.
 */
using System.Text;
using UglyToad.PdfPig;
using Xunit;

// items, their units, barcode labels, and the item and account imports
[Collection("app")]
public class ItemTests(App app)
{
    /// <summary>
    /// Posted field names are a control's unique id plus a suffix, so the panel's fields and the
    /// grid's editors are all built from this prefix.
    /// </summary>
    const string uc = "ctl00$MainContent$items$", grid = uc + "ASPxGridView1";

    /// <summary>
    /// Each call starts a new session, signed in and opened on the items page.
    /// </summary>
    Web Items()
    {
        var web = new Web(app);
        web.SignIn(url: "/pages/items.aspx");
        return web;
    }

    // an item made on the page with a second unit (the base unit is حبة, id 0)
    static string Add(Web web, string name, string unit2, string factor)
    {
        // Two callbacks: ADDNEWROW opens the new row's editor, checked by its save command, then
        // UPDATEEDIT posts editor values by column index, with E0 the name, E10$V the second
        // unit's id and E11 its factor, the rest fixed. The answer is returned so callers can look
        // for the refreshed list or the error.
        Assert.Contains("data-cmd=\\\"update\\\"", web.Callback(grid, "ADDNEWROW"));   // the edit row's own save
        return web.Callback(grid, "UPDATEEDIT", (grid + "$E0", name), (grid + "$E1$V", "1"), (grid + "$E2", "1"), (grid + "$E5", "2024-01-01"),
            (grid + "$E8$V", "0"), (grid + "$E10$V", unit2), (grid + "$E11", factor));
    }

    string Unit(Web web, string name)
    {
        // Adds the unit through the panel's callback with argument 2, then reads its id back by
        // name, as text ready to post in an editor.
        web.Callback(uc + "ASPxCallbackPanel1", "2", (uc + "unit_add", name));
        return app.Scalar($"select id from units where name='{name}'").ToString();
    }

    [Fact]
    public void Items_with_a_second_unit_are_listed_and_an_empty_name_is_refused()
    {
        var web = Items();
        string box = Unit(web, "صندوق"), pack = Unit(web, "رزمة");
        Add(web, "مسمار", box, "100");
        string list = Add(web, "ورق", pack, "-500");
        Assert.Contains("مسمار", list);
        Assert.Contains("ورق", list);
        // Counted before the nameless add, so an equal count afterwards shows the refused row was
        // not inserted.
        long count = (long)app.Scalar("select count(*) from items");
        string answer = Add(web, "", box, "3");
        Assert.Contains("اسم الصنف مطلوب", answer);
        Assert.Contains("\"cpError\":\"1\"", answer);
        Assert.Equal(count, app.Scalar("select count(*) from items"));

        // the bill's item search and unit list
        string found = web.PostJson("/pages/add_bill.aspx/ProcessRequest_item_id", "{\"item_name_\":\"مسمار\"}");
        Assert.Matches("\\[\"\\d+\",\"مسمار\",\"حبة\"\\]", found);
        // The first digits in the answer are the id, since the match above puts it first in the
        // array.
        string id = System.Text.RegularExpressions.Regex.Match(found, "\\d+").Value;
        Assert.Equal("{\"d\":[\"حبة\",\"صندوق\"]}", web.PostJson("/pages/add_bill.aspx/ProcessRequest_units", "{\"item_id_\":" + id + "}"));
        // The factor was posted as -500 and is stored as 500.
        Assert.Equal(500m, app.Scalar($"select u_val from unit_item a join items i on i.id=a.item_id where i.name='ورق' and a.unit_id={pack}"));
    }

    [Fact]
    public void An_item_used_in_a_bill_is_not_deleted_and_keeps_its_units()
    {
        // Both items go straight into the database; only the first gets a price and a bill line,
        // so only it is in use.
        app.Scalar(@"insert into items(name,item_type_id,unit_id,comp_id) values('مطرقة',1,0,1),('منشار',1,0,1);
            insert into item_price(item_id,unit_id,curr_id,sls_u_price) select id,0,0,9 from items where name='مطرقة';
            insert into bill_transactions(bill_id,item_id,qty) select -99,id,1 from items where name='مطرقة'");
        var web = Items();
        // DELETEROW takes the row key as the item id followed by |.
        string used = app.Scalar("select id from items where name='مطرقة'") + "|", unused = app.Scalar("select id from items where name='منشار'") + "|";
        Assert.Contains("\"cpError\":true", web.Callback(grid, "DELETEROW|" + used));
        // One joined row shows that the item, its base-unit row and its price were all kept after
        // the refused delete.
        Assert.Equal(1L, app.Scalar("select count(*) from items i join unit_item a on a.item_id=i.id and a.unit_id=i.unit_id join item_price p on p.item_id=i.id where i.name='مطرقة'"));
        web.Callback(grid, "DELETEROW|" + unused);
        Assert.Equal(0L, app.Scalar("select count(*) from items where name='منشار'"));
    }

    // the conversions grid of the item clicked in the list (its rows are selected in the panel's callback)
    [Fact]
    public void A_conversion_of_the_chosen_item_is_edited_and_deleted()
    {
        string item = app.Scalar("insert into items(name,item_type_id,unit_id,comp_id) values('قلم حبر',1,0,1) returning id").ToString();
        // The unit and its conversion of 12 are made in one statement; the key is the conversion's
        // id, then |, then the item id, the form of the conversions grid's row keys.
        string key = app.Scalar($@"with u as (insert into units(name,code) values('دزينة','دزينة') returning id)
            insert into unit_item(item_id,unit_id,u_val) select {item},id,12 from u returning id") + "|" + item;
        var web = Items();
        const string units = uc + "ASPxGridView4";
        web.Callback(uc + "callbackPanel", item);
        // STARTEDIT opens the row before UPDATEEDIT posts its new factor in E1.
        web.Callback(units, "STARTEDIT|" + key);
        web.Callback(units, "UPDATEEDIT", (units + "$E1", "24"));
        Assert.Equal(24m, app.Scalar($"select u_val from unit_item where id={key.Split('|')[0]}"));
        web.Callback(units, "DELETEROW|" + key);
        Assert.Equal(1L, app.Scalar($"select count(*) from unit_item where item_id={item}"));   // its base unit stays
        Assert.Contains("data-cmd=\\\"update\\\"", web.Callback(units, "ADDNEWROW", (grid, "{\"f\":-1,\"p\":0}")));   // no item focused
    }

    [Fact]
    public void Barcode_labels_come_out_as_an_A4_PDF_and_on_the_thermal_printer()
    {
        app.Scalar(@"insert into items(name,item_type_id,unit_id,comp_id,barcode) values('مفك',1,0,1,'6281234500017');
            insert into item_price(item_id,unit_id,curr_id,sls_u_price) select id,0,0,12.5 from items where name='مفك'");
        var web = Items();
        // the grid focuses the item's row, then the toolbar posts back
        string row = app.Scalar("select count(*) from items where comp_id=1 and id<(select id from items where name='مفك')").ToString();
        string state = "{\"f\":" + row + ",\"p\":0}";
        // The grid state goes with the standard __EVENTTARGET and __EVENTARGUMENT postback fields;
        // the answer's bytes are the PDF.
        web.Post((grid, state), ("__EVENTTARGET", grid), ("__EVENTARGUMENT", "TOOLBAR|barcode_a4"));
        var page = PdfDocument.Open(web.Bytes).GetPage(1);
        // NFKC folds presentation-form letters, which PDF text can hold, into ordinary ones, so
        // the strings below can be found.
        string text = page.Text.Normalize(NormalizationForm.FormKC);
        Assert.Equal(24, CountOf(text, "6281234500017"));   // a4_cells_cnt labels
        // Latin1 maps each byte to one character, so the PDF's raw dictionary keys can be searched
        // as text.
        Assert.Contains("/Subtype/Form", Encoding.Latin1.GetString(web.Bytes));   // the bars, drawn once and placed in each cell
        Assert.Contains("كفمSAR 12.5", text);   // right-to-left cells come out in visual order

        // Settings 9 and 18 are switched for the thermal run; the finally block sets them to ''
        // and '0' even if printing fails, since later tests share the database.
        app.Scalar("update sys_conf set value_='thermal' where id=9; update sys_conf set value_='1' where id=18");
        string file;
        try
        {
            // PrintThermal runs the post and returns the path of the printed file, opened below as
            // a PDF; a new session posts the same focused row with barcode_thr.
            file = app.PrintThermal(() =>
            {
                web = Items();
                web.Post((grid, state), ("__EVENTTARGET", grid), ("__EVENTARGUMENT", "TOOLBAR|barcode_thr"));
            });
        }
        finally { app.Scalar("update sys_conf set value_='' where id=9; update sys_conf set value_='0' where id=18"); }
        App.WaitFor(() => PdfDocument.Open(file).GetPage(1).GetImages().Count() == 2, 10);   // thr_cells_cnt labels
    }

    /// <summary>
    /// Removing every occurrence shortens the text by count times length: 24 barcodes of 13 digits
    /// remove 312 characters, and 312 / 13 = 24.
    /// </summary>
    static int CountOf(string text, string s) => (text.Length - text.Replace(s, "").Length) / s.Length;

    // uploads a sheet on an import page, then runs the page's check-and-import callback
    static string Import(Web web, string page, string csv)
    {
        string id = "ctl00$MainContent$" + page + "$";
        // The page is loaded first so the upload and the callback post against it; the upload must
        // answer ok before the grid's custom callback 1 is sent.
        web.Get("/pages/" + page + ".aspx");
        Assert.Contains("\"ok\":true", web.Upload(id + "ASPxUploadControl2", "sheet.csv", Encoding.UTF8.GetBytes(csv)));
        return web.Callback(id + "ASPxGridView1", "CUSTOMCALLBACK|1");
    }

    // a good sheet lands and leads to the list; a sheet with a bad row shows that row's error and imports nothing
    [Theory]
    [InlineData("excel_import", "items", "name,type,qty,cost,unit,price,barcode,unit2,factor\nقلم,أدوات,10,2,حبة,3,111,علبة,12\nدفتر,أدوات,5,4,حبة,6,,,\nممحاة,,0,0,حبة,,,,\n",
        "select count(*)+sum(u_val) from unit_item a join items i on i.id=a.item_id where i.name in ('قلم','دفتر','ممحاة')", 19,   // base units and علبة of 12
        "name,type,qty,cost,unit,price,barcode,unit2,factor\nمسطرة,أدوات,1,1,حبة,,,,\nبراية,أدوات,x,1,حبة,,,,\n", "الكمية غير صحيحة",
        "select count(*) from items where name in ('مسطرة','براية')")]
    [InlineData("excel_import_account", "add_account_tree", "name,parent,no,debit,credit,phone\nعميل أ,العملاء,,100,0,0501\nعميل ب,123,,0,0,\nمورد أ,الموردون,,0,0,\n",
        "select count(*)+sum(coalesce(t.out,0)) from customers c left join transactions t on t.cus_id=c.id where c.name in ('عميل أ','عميل ب','مورد أ')", 103,   // an opening debit of 100
        "name,parent,no,debit,credit,phone\nعميل ج,العملاء,,0,0,\nعميل د,لا يوجد,,0,0,\n", "الحساب الرئيسي غير موجود",
        "select count(*) from customers where name in ('عميل ج','عميل د')")]
    public void A_sheet_is_imported_unless_a_row_is_bad(string page, string list, string sheet, string imported, int expected, string badSheet, string error, string notImported)
    {
        // The items sheet leaves four unit rows with factors 1+1+1+12 = 15, so 4 + 15 = 19; the
        // accounts sheet gives 103, three rows plus the opening debit of 100, with one parent
        // given as 123 rather than a name.
        var web = new Web(app);
        web.SignIn();
        // A good sheet answers with a redirect to its list page.
        Assert.Equal("{\"r\":\"/pages/" + list + ".aspx\"}", Import(web, page, sheet));
        Assert.Equal(expected, Convert.ToInt32(app.Scalar(imported)));

        // The bad sheet's first row is valid, yet the count of 0 below shows it was not imported
        // either.
        string answer = Import(web, page, badSheet);
        Assert.Contains(error, answer);
        Assert.Contains("\"cpFailure\":true", answer);
        Assert.Equal(0L, app.Scalar(notImported));
    }

    // columns past the import's layout (nine for items, six for accounts) are left out; the rows land under the user
    [Theory]
    [InlineData("excel_import", "items", "name,type,qty,cost,unit,price,barcode,unit2,factor,notes,more\nمقص,أدوات,1,1,حبة,4,,,,7,x\n", "select count(*) from items where name='مقص'")]
    [InlineData("excel_import_account", "add_account_tree", "name,parent,no,debit,credit,phone,notes,more\nعميل هـ,العملاء,,0,0,,7,x\n", "select count(*) from customers where name='عميل هـ'")]
    public void Columns_past_the_layout_of_the_sheet_are_left_out(string page, string list, string sheet, string imported)
    {
        var web = new Web(app);
        web.SignIn();
        // The extra notes and more columns hold values, yet the sheet still imports its one row.
        Assert.Equal("{\"r\":\"/pages/" + list + ".aspx\"}", Import(web, page, sheet));
        Assert.Equal(1L, app.Scalar(imported));
    }
}
