using System;

// placeholder: the first commit does not hold this control of pages/add_adj.aspx
public class userControls_adj_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        load_stock("adj_tr_id", 4);
    }
}
