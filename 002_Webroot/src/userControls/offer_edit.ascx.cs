using System;

// placeholder: the first commit does not hold this control of pages/add_offer.aspx
public class userControls_offer_edit : stock_edit
{
    protected void Page_Load(object sender, EventArgs e)
    {
        load_stock("offer_tr_id", 8);
    }
}
