using System;

// placeholder for the editor of pages/add_offer.aspx, which this program does not include
public class userControls_offer_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Same session key and type code 8 that offer_print passes to GenerateInvoice.
        load_stock("offer_tr_id", 8);
    }
}
