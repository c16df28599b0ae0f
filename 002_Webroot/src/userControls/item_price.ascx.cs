using dortenor;

// placeholder: the first commit does not hold this control of pages/item_price.aspx
public class userControls_item_price : ControlBase
{
}
