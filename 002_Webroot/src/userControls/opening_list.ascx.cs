using dortenor;

// placeholder: the first commit does not hold this control of pages/report_opening.aspx
public class userControls_opening_list : ControlBase
{
}
