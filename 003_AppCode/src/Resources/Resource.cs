/*
 * Exposes four strings from the embedded Resources.Resource by key through one shared
 * ResourceManager; each getter looks its key up again for the current UI culture on every call.
 */
using System.Resources;

namespace Resources
{
    // the strings of Resource.resx, embedded in web.dll
    public static class Resource
    {
        static readonly ResourceManager rm = new ResourceManager("Resources.Resource", typeof(Resource).Assembly);

        public static string total { get { return rm.GetString("total"); } }
        public static string tax { get { return rm.GetString("tax"); } }
        public static string discount { get { return rm.GetString("discount"); } }
        public static string net { get { return rm.GetString("net"); } }
    }
}
