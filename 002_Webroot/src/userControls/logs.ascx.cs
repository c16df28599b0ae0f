using dortenor;

// placeholder for the control of pages/logs.aspx, which this program does not include
public class userControls_logs : ControlBase
{
}
