using dortenor;

// placeholder for the control of pages/item_price.aspx, which this program does not include
public class userControls_item_price : ControlBase
{
}
