/*
 * Checks the database the program builds: the listed tables, views and functions after the first
 * start, a changed setting and the seed surviving a restart, and the triggers and functions that
 * post bills to the journal, cost the stock and number accounts. Q runs one scalar query on the
 * shared App database and S gives its result as text, so a whole set of rows is compared as one
 * joined string.
 */
using Xunit;

// issue 4: the schema of sql/*.xml, applied by the program, and the functions and postings the jobs rest on
[Collection("app")]
public class SchemaTests
{
    readonly App app;
    public SchemaTests(App app) { this.app = app; }

    object Q(string sql) => app.Scalar(sql);
    /// <summary>
    /// Convert.ToString gives an empty string for a DBNull result, which the deleted bill's check
    /// relies on.
    /// </summary>
    string S(string sql) => Convert.ToString(Q(sql));

    /// <summary>
    /// Counts of the seeded tables joined by commas, taken before and after the restart to show
    /// nothing was seeded twice or lost.
    /// </summary>
    const string seeded = @"select (select count(*) from sys_conf)||','||(select count(*) from tran_type)||','||(select count(*) from customers where id<0)
||','||(select count(*) from account_tree)||','||(select count(*) from role_privilege)||','||(select count(*) from users)||','||(select count(*) from tax)";

    [Fact]
    public void First_visit_applies_the_schema_and_a_restart_keeps_user_data()
    {
        Assert.Equal("35,2,14", S(@"select (select count(*) from information_schema.tables where table_name in ('sys_conf','companies','branches',
'currency','currency_price','tran_type','bill_type','adj_type','tax','units','item_type','items','unit_item','item_price','customers','account_tree',
'cc_account_tree','cc_customers','bills','bill_transactions','bills2','bill_transactions2','items_temp','tr_p_temps','transactions','items_cost_calc',
'thr_bills','app_ver','app_notif','roles','role_privilege','page_privilege','excel_log','logs','users'))||','||(select count(*) from
information_schema.views where table_name in ('transactions_v','cus_tr_curr_view'))||','||(select count(*) from pg_proc where proname in ('check_user',
'get_item_base_price','get_tax_value','get_disc_value','update_item_price','update_curr_trs','get_acc_no','get_acc_no_cc','validate_excel',
'validate_excel_account','get_items_det_e_date','get_items_cost_total','get_account_det','get_cc_account_det'))"));
        string before = S(seeded);
        // crypt with the stored hash as salt rehashes 'admin' the same way, so equality proves the
        // password.
        Assert.Equal("admin", S("select name from users where id=0 and password=crypt('admin',password) and role_id=0"));

        // A setting is changed and app_ver emptied before the restart; both the change and the
        // seed counts must come through it.
        Q("update sys_conf set value_='تجربة' where id=8; delete from app_ver");
        app.Sh("stop");
        app.Start();
        Assert.Equal("تجربة", S("select value_ from sys_conf where id=8"));
        Assert.Equal(before, S(seeded));
    }

    [Fact]
    public void A_bill_is_posted_to_the_journal_and_follows_its_changes()
    {
        Q(@"insert into customers(name,acc_p_id,comp_id) values('عميل الفاتورة',123,1);
insert into bills(id,tr_type,date_,amount,d_amount,tax_amount,cus_id,bill_type,bill_no2,curr_id,br_id,is_back,comp_id,user_id,r_user_id)
values(9001,1,'2024-05-01',115,0,15,(select id from customers where name='عميل الفاتورة'),2,77,0,0,0,1,0,0)");
        // Each posting reads cus/t_cus/in/out, ordered by t_cus_id then cus_id, so tax account -6
        // sorts before sales -5.
        string rows = "select string_agg(cus_id||'/'||t_cus_id||'/'||\"in\"||'/'||out,' ' order by t_cus_id,cus_id) from transactions where bill_id=9001";
        string cus = S("select id from customers where name='عميل الفاتورة'");
        // 115 with tax 15 posts 15 to -6 and the remaining 100 to -5.
        Assert.Equal($"{cus}/-6/1/15 {cus}/-5/1/100", S(rows));
        Q("update bills set is_back=1,tr_type=2 where id=9001");
        // As a purchase return the 100 goes to -14 instead of -5.
        Assert.Equal($"{cus}/-14/1/100 {cus}/-6/1/15", S(rows));
        Q("update bills set tr_type=1,bill_type=1,cash_id=-3 where id=9001");
        // With bill type 1 and cash -3 the customer drops out, and tax and sales are posted
        // against -3.
        Assert.Equal("-6/-3/1/15 -5/-3/1/100", S(rows));
        Q("delete from bills where id=9001");
        // The bill's postings go with it; string_agg over no rows is null, read as an empty
        // string.
        Assert.Equal("", S(rows));
    }

    [Fact]
    public void Stock_ledger_averages_the_cost_and_values_the_stock()
    {
        Q(@"insert into items(name,o_qty,o_cost,o_date,unit_id,comp_id,o_br_id) values('صنف المخزون',10,2,'2024-01-01',0,1,0);
insert into bills(id,tr_type,date_,amount,bill_type,curr_id,br_id,is_back,comp_id) values(9101,2,'2024-02-01',40,1,0,0,0,1),(9102,1,'2024-03-01',50,1,0,0,0,1);
insert into bill_transactions(bill_id,item_id,qty,cost_price,sls_u_price,unit_id,u_val)
select 9101,id,10,4,0,0,1 from items where name='صنف المخزون' union all select 9102,id,5,0,10,0,1 from items where name='صنف المخزون';
select recreate_items_calc()");
        // The opening 10 at 2 is 20; buying 10 at 4 makes 20 units worth 60, average 3; selling 5
        // leaves 15 at 3, worth 45.
        Assert.Equal("10/2/20 20/3/60 15/3/45", S(@"select string_agg(round(n_q)||'/'||round(n_u)||'/'||round(n_t),' ' order by id2)
from items_cost_calc where item_id=(select id from items where name='صنف المخزون')"));
        // The base-unit row with factor 1 exists though only the item was inserted.
        Assert.Equal("1", S("select count(*) from unit_item where item_id=(select id from items where name='صنف المخزون') and unit_id=0 and u_val=1"));
        // The stock value rose from 20 to 60 between the two days, a difference of 40.
        Assert.Equal("40", S("select round(get_items_cost_total('2024-02-15',1)-get_items_cost_total('2024-01-15',1))"));
    }

    [Fact]
    public void Account_numbers_skip_taken_ones()
    {
        Q("insert into customers(name,acc_p_id,acc_no,comp_id) values('حساب مأخوذ',122,'1222',1)");
        // 1222 is taken under parent 122, so 1223 comes next; once 1223 is used, 1224.
        Assert.Equal("1223", S("select get_acc_no(122,1)"));
        Q("insert into customers(name,acc_p_id,acc_no,comp_id) values('حساب 1',122,get_acc_no(122,1),1)");
        Assert.Equal("1224", S("select get_acc_no(122,1)"));
    }
}
