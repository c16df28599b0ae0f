using System;

// placeholder: the first commit does not hold this control of pages/add_move.aspx
public class userControls_move_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        load_stock("move_tr_id", 3);
    }
}
