/*
 * Reads this machine's network address into imei, then queries Vendor.service three ways: a
 * blacklist request, a version notice stored in app_notif, and a licence check. read_imei has to
 * run first, because the last two send imei. Each query catches any exception, writes its message
 * to standard error and carries on. A failed call therefore only leaves block_done or update_done
 * unset, or makes the licence check give false.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace DB
{
    // the daily checks with the vendor's service: machine id, blacklist, new versions, licence
    public partial class fun
    {
        public void read_imei()
        {
            // The first interface in the list that is not loopback is taken, whether or not it is
            // up; with no such interface, imei becomes the empty string.
            NetworkInterface n = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            imei = n == null ? "" : n.GetPhysicalAddress().ToString();
        }

        public void check_black_list_mac(string mac)
        {
            try
            {
                Vendor.service.request("black_list", "3", mac);
                // This is set once the request returns without throwing; the reply itself is not
                // read.
                block_done = true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        public void check_app_notify()
        {
            try
            {
                string ver = Vendor.service.request("notify", "3", imei);
                excute_query_update_del("insert into app_notif(app_id,ver,action_type) values(3,'" + ver.Replace("'", "''") + "',1)");
                update_done = true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        // true only for a licence the vendor holds on record for this machine
        public bool check_lisence()
        {
            try
            {
                return Vendor.service.request("lisence", "3", imei) == "1";
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
