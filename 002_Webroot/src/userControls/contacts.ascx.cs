using dortenor;

// placeholder for the control of pages/contact_us.aspx, which this program does not include
public class userControls_contacts : ControlBase
{
}
