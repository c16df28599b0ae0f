using dortenor;

// placeholder: the first commit does not hold this control of pages/report_customer_details.aspx
public class userControls_customer_details_list : ControlBase
{
}
