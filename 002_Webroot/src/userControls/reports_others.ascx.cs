using dortenor;

// placeholder for the control of pages/reports_others.aspx, which this program does not include
public class userControls_reports_others : ControlBase
{
}
