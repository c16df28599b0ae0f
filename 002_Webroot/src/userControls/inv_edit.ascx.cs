using System;

// placeholder: the first commit does not hold this control of pages/add_inv.aspx
public class userControls_inv_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        load_stock("inv_tr_id", 7);
    }
}
