using System.Collections.Generic;

// a bill as the receipt printer's client reads it (thr_bills.json_, served by download_.aspx?print=)
public class json_bill
{
    public string bill_no, bill_date, cus_name, bill_time, bill_pro, logo, name, address, gsm, tax_no, qr, title, tr_type,
        amount, d_amount, tax_amount, total, remarks;
    public List<invoice_item> items = new List<invoice_item>();
}
