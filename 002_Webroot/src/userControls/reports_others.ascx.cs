using dortenor;

// placeholder: the first commit does not hold this control of pages/reports_others.aspx
public class userControls_reports_others : ControlBase
{
}
