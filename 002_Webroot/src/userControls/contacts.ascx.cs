using dortenor;

// placeholder: the first commit does not hold this control of pages/contact_us.aspx
public class userControls_contacts : ControlBase
{
}
