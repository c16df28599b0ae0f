using System.Collections.Generic;
using System.Configuration;
using System.Data;

// lists for the item editors of the bill, move, stock count and adjustment pages
public static class DataProvider
{
    /// <summary>
    /// Runs sql on a new connection and returns the first column of every row as text. When
    /// Get_Data gives null, the result is an empty list.
    /// </summary>
    static List<string> list(string sql)
    {
        DB.fun db = new DB.fun();
        db.conn_string = ConfigurationManager.ConnectionStrings["connectionString"].ConnectionString;
        List<string> l = new List<string>();
        DataTable dt = db.Get_Data(sql);
        if (dt != null)
            foreach (DataRow r in dt.Rows)
                l.Add(r[0].ToString());
        return l;
    }

    // names of the item's units, base unit first
    public static IEnumerable<string> GetUnits(int item_id)
    {
        // item_id is an int, so only a number is formatted into the query. Units with equal u_val
        // fall back to name order.
        return list(string.Format("select b.name from unit_item a,units b where a.unit_id=b.id and a.item_id={0} order by a.u_val,b.name", item_id));
    }

    // expiry dates of the item still in stock at the branch (stock ledger items_cost_calc)
    public static IEnumerable<string> GetEnd_date(int br_id, int item_id)
    {
        // Only dates whose summed i_q minus o_q is above zero are listed, so fully issued batches
        // drop out. The text form is yyyy-mm-dd.
        return list(string.Format(@"select to_char(e_date,'yyyy-mm-dd') from items_cost_calc where br_id={0} and item_id={1}
and e_date is not null group by e_date having sum(i_q-o_q)>0 order by e_date", br_id, item_id));
    }
}
