// a bill line as the e-invoice XML and the thermal receipt JSON carry it
public class invoice_item
{
    public string id, name, unit_code;
    public decimal qty, unit_price, total, tax, disc;

    public invoice_item(string id, string name, string unit_code, decimal qty, decimal unit_price, decimal total, decimal tax, decimal disc)
    {
        this.id = id; this.name = name; this.unit_code = unit_code;
        this.qty = qty; this.unit_price = unit_price; this.total = total; this.tax = tax; this.disc = disc;
    }
}
