using System;

// placeholder for the editor of pages/add_move.aspx, which this program does not include
public class userControls_move_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Same session key and type code 3 that move_print passes to GenerateInvoice.
        load_stock("move_tr_id", 3);
    }
}
