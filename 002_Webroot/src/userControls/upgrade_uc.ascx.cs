using dortenor;

// placeholder: the first commit does not hold this control of pages/upgrade.aspx
public class userControls_upgrade_uc : ControlBase
{
}
