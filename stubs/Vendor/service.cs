// Stand-in for the vendor's update, blacklist and licence service, which is not rebuilt.
// It always refuses, as an unreachable service would: no notice, nothing blocked, no licence.
namespace Vendor
{
    public static class service
    {
        public static string request(string action, string app_id, string machine_id)
        {
            throw new System.Net.WebException("the vendor service refused " + action);
        }
    }
}
