using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace DB
{
    // the members of the data layer that read the schema of sql/*.xml
    public partial class fun
    {
        static string t(object v)
        {
            // Doubling quotes keeps the value inside its '...' literal; null gives "".
            return Convert.ToString(v).Replace("'", "''");
        }

        double num(string sql, double def = 0)
        {
            double d;
            // No row, a failure, NULL or a non-number all give def.
            return double.TryParse(excute_query(sql), out d) ? d : def;
        }

        int count(string sql)
        {
            // The cast truncates toward zero.
            return (int)num(sql);
        }

        // ---- company, bills, prints ----
        public DataTable header_info(string comp_id)
        {
            return Get_Data(string.Format("select logo,name,address,gsm,tax_no from companies where id='{0}'", t(comp_id)));
        }

        // one row per line: f2 bill no., f3 date, f4 customer, f13 unit, f5 item, f15 suffix, f7 qty, f14 unit price, f6 line total, f11 bill type
        public DataTable get_bill_info(string tr_id)
        {
            // Example: cost 2, sale 3, u_val 12 gives f14 60; qty 2 gives f6 120, plus t_val only
            // for tax type 1.
            return Get_Data(string.Format(@"select b.bill_no2 f2,b.date_::text f3,COALESCE(c.name,b.param2,'') f4,u.name f13,i.name f5,'' f15,
t.qty f7,round((t.cost_price+t.sls_u_price)*t.u_val,2) f14,
round(t.qty*(t.cost_price+t.sls_u_price)*t.u_val+(case when t.tax_type_id=1 then t.t_val else 0 end),2) f6,y.name f11
from bills b join bill_transactions t on t.bill_id=b.id join items i on i.id=t.item_id join units u on u.id=t.unit_id
join bill_type y on y.id=b.bill_type left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id
where b.id='{0}' order by t.id", t(tr_id)));
        }

        // the bill's header: total = before tax and discount, amount = to pay
        public DataTable get_bill_info2(string tr_id)
        {
            // Example: amount 115, discount 10, tax 15 gives total 110.
            return Get_Data(string.Format(@"select b.time_,b.is_back f5,y.name f7,b.amount,b.d_amount,b.tax_amount,b.amount+b.d_amount-b.tax_amount total
from bills b join tran_type y on y.id=b.tr_type where b.id='{0}'", t(tr_id)));
        }

        public DataTable get_bill_info_qr(string comp_id, string tr_id, string tr_type)
        {
            // tax_per is the highest rate among the lines, 0 when no line has a tax.
            return Get_Data(string.Format(@"select b.id bill_id,b.cus_id,COALESCE(c.vat_no,'') cus_vat_no,p.name comp_name,COALESCE(p.tax_no,'') tax_no,
to_char(b.date_,'yyyy-mm-dd') date_,b.time_,b.d_amount,b.tax_amount,b.amount tot_amount,
COALESCE((select max(x.per) from bill_transactions a,tax x where a.bill_id=b.id and x.id=a.tax_id),0) tax_per
from bills b join companies p on p.id=b.comp_id left join customers c on c.id=b.cus_id and c.comp_id=b.comp_id
where b.comp_id='{0}' and b.id='{1}' and b.tr_type='{2}'", t(comp_id), t(tr_id), t(tr_type)));
        }

        public invoice_item[] get_bill_info_items(string comp_id, string tr_id, string tr_type)
        {
            // abs keeps the tax positive on returns.
            DataTable dt = Get_Data(string.Format(@"select t.item_id,i.name,u.code,t.qty,(t.cost_price+t.sls_u_price)*t.u_val price,abs(t.t_val) tax,t.d_val
from bills b join bill_transactions t on t.bill_id=b.id join items i on i.id=t.item_id join units u on u.id=t.unit_id
where b.comp_id='{0}' and b.id='{1}' and b.tr_type='{2}' order by t.id", t(comp_id), t(tr_id), t(tr_type)));
            List<invoice_item> l = new List<invoice_item>();
            // A failed query gives an empty array.
            if (dt != null)
                foreach (DataRow r in dt.Rows)
                {
                    // The line amount is rounded to 2 places after multiplying, not per unit.
                    decimal qty = Convert.ToDecimal(r["qty"]), price = Convert.ToDecimal(r["price"]);
                    l.Add(new invoice_item(r["item_id"].ToString(), r["name"].ToString(), r["code"].ToString(), qty, price,
                        Math.Round(qty * price, 2), Math.Round(Convert.ToDecimal(r["tax"]), 2), Convert.ToDecimal(r["d_val"])));
                }
            return l.ToArray();
        }

        // ZATCA QR: TLV records (tag, length, UTF-8 value): 1 seller, 2 VAT no., 3 time stamp, 4 total with VAT, 5 VAT, then extra tags
        static byte[] tlv(DataRow r, params byte[][] extra)
        {
            MemoryStream ms = new MemoryStream();
            List<byte[]> v = new List<byte[]>();
            // The time stamp is date + "T" + time + "Z".
            foreach (string s in new string[] { r["comp_name"].ToString(), r["tax_no"].ToString(), r["date_"] + "T" + r["time_"] + "Z",
                Convert.ToDecimal(r["tot_amount"]).ToString("0.00", CultureInfo.InvariantCulture),
                Convert.ToDecimal(r["tax_amount"]).ToString("0.00", CultureInfo.InvariantCulture) })
                v.Add(Encoding.UTF8.GetBytes(s));
            v.AddRange(extra);
            for (int i = 0; i < v.Count; i++)
            {
                // The tag is the position plus one, so list order fixes the tags and extras start
                // at 6.
                ms.WriteByte((byte)(i + 1));
                // The length is one byte, so each value must be at most 255 bytes.
                ms.WriteByte((byte)v[i].Length);
                ms.Write(v[i], 0, v[i].Length);
            }
            return ms.ToArray();
        }

        public byte[] generate_qr(string comp_id, string tr_id, string tr_type)
        {
            // Rows[0] throws when no bill matches.
            return tlv(get_bill_info_qr(comp_id, tr_id, tr_type).Rows[0]);
        }

        // phase 2 adds 6 invoice hash, 7 signature, 8 public key, 9 signature of the certificate
        public byte[] generate_qr2(DataTable bill, string hash, string signature, byte[] public_key, byte[] cert_signature)
        {
            return tlv(bill.Rows[0], Encoding.UTF8.GetBytes(hash), Encoding.UTF8.GetBytes(signature), public_key, cert_signature);
        }

        // receipt footer (sys_conf 8)
        public string thermal_remarks
        {
            // No row or a failure gives "".
            get { return get_sys_conf("8") ?? ""; }
        }

        // the first tax with a rate: the default tax of a new line
        public string def_tax
        {
            // An empty string when no tax has a rate.
            get { return excute_query("select min(id) from tax where per>0"); }
        }

        // ---- items, prices, stock ----
        const string u_val_sql = "(select a.u_val from unit_item a,units b where a.unit_id=b.id and a.item_id='{0}' and b.name='{1}')";

        // price of one unit_name of the item in currency curr: the original line for a return, else the last purchase
        // cost (tr_type 2) or the sale price list (the price of that unit, else of another unit scaled by the factors)
        public double get_item_price(string item_id, string curr, int tr_type, bool is_back, string b_tr_id, int tr_type2, string unit_name)
        {
            string sql;
            // {3} is the original bill; "0" or "" means no original, so a return falls back to the
            // other branches.
            if (is_back && b_tr_id != "0" && b_tr_id != "")
                sql = @"select (cost_price+sls_u_price)*" + u_val_sql + " from bill_transactions where bill_id='{3}' and item_id='{0}' limit 1";
            else if (tr_type == 2)
                sql = @"select COALESCE((select a.cost_price from bill_transactions a,bills b where a.bill_id=b.id and b.tr_type=2 and b.is_back=0
and a.item_id='{0}' and b.curr_id='{2}' order by b.date_ desc,b.id desc limit 1),
(select o_cost from items where id='{0}')/nullif(curr_rate('{2}',current_date),0),0)*" + u_val_sql;
            else
                sql = @"select round(COALESCE((select p.sls_u_price/a.u_val from item_price p,unit_item a where a.item_id=p.item_id and a.unit_id=p.unit_id
and p.item_id='{0}' and p.curr_id='{2}' order by a.unit_id=(select id from units where name='{1}') desc,p.date_ desc limit 1),0)*" + u_val_sql + ",4)";
            // Arguments go in the order {0} item, {1} unit, {2} currency, {3} bill.
            return num(string.Format(sql, t(item_id), t(unit_name), t(curr), t(b_tr_id)));
        }

        // [item id, item name, unit name] of the item with this name or barcode
        public string[] get_item_id(string item_name, string comp_id)
        {
            // A unit barcode matches any unit and wins the order; name or item barcode match only
            // the item's own unit.
            DataTable dt = Get_Data(string.Format(@"select i.id,i.name,u.name from items i,unit_item a,units u where a.item_id=i.id and u.id=a.unit_id
and i.comp_id='{1}' and ((i.name='{0}' or i.barcode='{0}') and a.unit_id=i.unit_id or a.barcode='{0}') order by a.barcode='{0}' desc limit 1", t(item_name), t(comp_id)));
            // Not found and a failed query both give null.
            if (dt == null || dt.Rows.Count == 0)
                return null;
            return new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString(), dt.Rows[0][2].ToString() };
        }

        public double get_item_u_val(string item_id, string unit_name, string comp_id)
        {
            // 1 when the unit is not linked to the item or the query fails.
            return num("select " + string.Format(u_val_sql, t(item_id), t(unit_name)), 1);
        }

        // average cost of one base unit in the base currency (stock ledger, as rebuilt by recreate_items_calc)
        public double get_item_cost(string item_id)
        {
            // No date limit: the latest row of the ledger.
            return get_item_cost(item_id, null, null);
        }

        public double get_item_cost(string item_id, string date, string comp_id)
        {
            // The latest row up to date; rows without a date always count.
            return num(string.Format("select n_u from items_cost_calc where item_id='{0}' {1} order by id2 desc limit 1", t(item_id),
                date == null ? "" : "and (date_ is null or date_<=date('" + t(date) + "'))"));
        }

        // divisor: 1 for the base currency or when no price is known
        public double get_currency_price(string curr_id, string date)
        {
            // Dividing by the 1 fallback leaves an amount unchanged.
            double p = num(string.Format("select curr_rate('{0}',date('{1}'))", t(curr_id), t(date)));
            return p > 0 ? p : 1;
        }

        public void recreate_items_calc()
        {
            excute_query_update_del("select recreate_items_calc()");
        }

        // stock in base units per item (column item_name) and branch, per expiry date when end_date_flag;
        // for a return against bill b_tr_id: what that bill holds less what was returned of it already;
        // else all stock, less the movements of the bill being edited (b_tr_id)
        public DataTable update_item_qty_balance(int b_tr_id, int zero, int br_id, int tr_type, bool is_back_checked, bool is_back,
            string user_id, string session_id, bool end_date_flag)
        {
            // Without expiry a NULL date column keeps one row per item and branch.
            string date = end_date_flag ? "e_date" : "null::date";
            // Rows of bill b_tr_id count plus, its returns (bill_no b_tr_id, is_back 1, same type)
            // minus: 10 sold, 3 returned leaves 7.
            if (is_back && b_tr_id > 0)
                return Get_Data(string.Format(@"select t.item_id item_name,b.br_id,sum(case when b.id={0} then 1 else -1 end*t.qty*t.u_val) item_qty,{1} item_date
from bills b,bill_transactions t where t.bill_id=b.id and (b.id={0} or (b.bill_no={0} and b.is_back=1 and b.tr_type={2}))
group by 1,2,4", b_tr_id, date, tr_type));
            // The ledger is rebuilt before it is read, so it includes the latest bills.
            recreate_items_calc();
            // Rows of type 0 stay even when their bill_id equals b_tr_id.
            return Get_Data(string.Format(@"select item_id item_name,br_id,sum(i_q-o_q) item_qty,{1} item_date from items_cost_calc
where bill_id<>{0} or tr_type=0 group by 1,2,4", b_tr_id, date));
        }

        // ---- vouchers, accounts ----
        // >0 when a saved voucher of this type already has the voucher id tr_id
        public int get_doc_tr_id_check2(string ref_no, int type, string tr_id, string comp_id)
        {
            // bill_id -3 marks vouchers.
            return count(string.Format("select count(*) from transactions where bill_id=-3 and tr_type={0} and p_id::text='{1}' and comp_id='{2}'", type, t(tr_id), t(comp_id)));
        }

        // >0 when another voucher of this type of the same fund has the number ref_no
        public int get_doc_tr_id_check3(string ref_no, int tr_type, string tr_id, string fund_name, string comp_id)
        {
            // The voucher's own id is left out, so saving it again does not count its own number;
            // an unknown fund name gives 0.
            return count(string.Format(@"select count(*) from transactions where bill_id=-3 and tr_type={0} and p_ref_no::text='{1}'
and COALESCE(p_id::text,'')<>'{2}' and comp_id='{4}' and cash_id=(select id from customers where name='{3}' and comp_id='{4}')",
                tr_type, t(ref_no), t(tr_id), t(fund_name), t(comp_id)));
        }

        // >0 when a bill of this bill type already has the number ref_no
        public int get_bill_tr_id_check2(string ref_no, int bill_type, string comp_id)
        {
            // Compared as text.
            return count(string.Format("select count(*) from bills where bill_no2::text='{0}' and bill_type={1} and comp_id='{2}'", t(ref_no), bill_type, t(comp_id)));
        }

        // the next voucher id
        public string doc_tr_id2
        {
            // 1 when there are no vouchers.
            get { return excute_query("select COALESCE(max(p_id),0)+1 from transactions"); }
        }

        // total of the voucher's lines being entered
        public double get_doc_account_pending(string session_id, string user_id, string tr_id, string comp_id)
        {
            return num(string.Format("select COALESCE(sum(out),0) from tr_p_temps where session_id='{0}' and user_id='{1}' and p_id::text='{2}'", t(session_id), t(user_id), t(tr_id)));
        }

        // balance of an account (by name) in a currency; "in" 1 raises it
        public double get_account_bal(string account_name, string comp_id, string curr_id)
        {
            // Example: in 1, out 100 adds 100 to the cus_id account and takes 100 from the
            // t_cus_id account.
            return num(string.Format(@"select COALESCE(sum((case when a.cus_id=b.id then a.""in"" else -a.""in"" end)*a.out),0)
from transactions a,customers b where (b.id=a.cus_id or b.id=a.t_cus_id) and b.comp_id=a.comp_id
and b.name='{0}' and b.comp_id='{1}' and a.curr_id='{2}'", t(account_name), t(comp_id), t(curr_id)));
        }

        // the foreign currencies of the voucher lines being entered
        public DataTable get_tr_currency_list(string bill_id, string user_id, string session_id)
        {
            // Lines in currency 0 are left out.
            return Get_Data(string.Format(@"select distinct a.curr_id,b.name from tr_p_temps a,currency b where b.id=a.curr_id and a.curr_id<>0
and a.bill_id='{0}' and a.user_id='{1}' and a.session_id='{2}'", t(bill_id), t(user_id), t(session_id)));
        }

        // an opening balance row as the opening page reads it: id, account id, account, date, cr, db (as the account sees them), remarks,
        // currency, fund, cost centre
        public DataTable get_cc_open_tr(string p_id, string comp_id)
        {
            // bill_id -1 marks opening rows; when cus_id is the fund the account is t_cus_id and
            // the sign flips, so s 1 shows as cr, -1 as db.
            return Get_Data(string.Format(@"select a.id,b.id,b.name,a.date_,case when s=1 then a.out else 0 end cr,case when s=-1 then a.out else 0 end db,
a.remarks,c.name curr_name,f.name fund_name,a.cc_cus_id
from transactions a cross join lateral (select case when a.cus_id=a.fund_id then -a.""in"" else a.""in"" end s) x
join customers b on b.id=case when a.cus_id=a.fund_id then a.t_cus_id else a.cus_id end and b.comp_id=a.comp_id
join currency c on c.id=a.curr_id left join customers f on f.id=a.fund_id and f.comp_id=a.comp_id
where a.bill_id=-1 and a.id::text='{0}' and a.comp_id='{1}'", t(p_id), t(comp_id)));
        }
    }
}
