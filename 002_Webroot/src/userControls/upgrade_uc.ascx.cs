using dortenor;

// placeholder for the control of pages/upgrade.aspx, which this program does not include
public class userControls_upgrade_uc : ControlBase
{
}
