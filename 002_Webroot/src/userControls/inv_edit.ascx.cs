using System;

// placeholder for the editor of pages/add_inv.aspx, which this program does not include
public class userControls_inv_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Passes the session key inv_tr_id and the same 7 that inv_print hands to GenerateInvoice.
        load_stock("inv_tr_id", 7);
    }
}
