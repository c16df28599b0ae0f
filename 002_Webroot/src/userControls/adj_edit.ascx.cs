using System;

// placeholder for the editor of pages/add_adj.aspx, which this program does not include
public class userControls_adj_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Uses the same session key that adj_print reads, and the same type 4 that it passes to
        // print_pdf.
        load_stock("adj_tr_id", 4);
    }
}
