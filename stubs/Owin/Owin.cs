// Stand-in for Microsoft.Owin, Microsoft.Owin.Security and ASP.NET Identity's OWIN helpers,
// which are not served. Sign-in is not rebuilt: the OWIN context is a thin face over
// Forms authentication, with only the members the project calls.
using System.Web.Security;

namespace Microsoft.Owin
{
    public class OwinContext
    {
        public Security.AuthenticationManager Authentication { get; } = new Security.AuthenticationManager();
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationManager
    {
        public void SignOut(params string[] authenticationTypes)
        {
            FormsAuthentication.SignOut();
        }
    }
}

namespace Microsoft.AspNet.Identity
{
    static class namespace_holder { }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public static class OwinContextExtensions
    {
        public static T GetUserManager<T>(this Microsoft.Owin.OwinContext context) where T : new()
        {
            return new T();
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        public static Microsoft.Owin.OwinContext GetOwinContext(this HttpContext context)
        {
            return new Microsoft.Owin.OwinContext();
        }
    }
}
