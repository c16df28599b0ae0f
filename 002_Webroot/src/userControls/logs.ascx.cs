using dortenor;

// placeholder: the first commit does not hold this control of pages/logs.aspx
public class userControls_logs : ControlBase
{
}
