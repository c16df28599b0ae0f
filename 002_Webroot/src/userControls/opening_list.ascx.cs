using dortenor;

// placeholder for the control of pages/report_opening.aspx, which this program does not include
public class userControls_opening_list : ControlBase
{
}
