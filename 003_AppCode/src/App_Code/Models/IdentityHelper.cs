/*
 * Reads the provider, code and userId query values used by the account pages. Builds absolute
 * links to the reset-password and confirmation pages, and after sign-in redirects only to local
 * paths. The link builders resolve a relative path against request.Url, so the scheme and host
 * come from the current request.
 */
using System;
using System.Web;

namespace Dortenor
{
	public static class IdentityHelper
	{
		// Used for XSRF when linking external logins
		public const string XsrfKey = "XsrfId";

		public const string ProviderNameKey = "providerName";
		public static string GetProviderNameFromRequest(HttpRequest request)
		{
			return request.QueryString[ProviderNameKey];
		}

		public const string CodeKey = "code";
		public static string GetCodeFromRequest(HttpRequest request)
		{
			return request.QueryString[CodeKey];
		}

		public const string UserIdKey = "userId";
		public static string GetUserIdFromRequest(HttpRequest request)
		{
			return HttpUtility.UrlDecode(request.QueryString[UserIdKey]);
		}

		public static string GetResetPasswordRedirectUrl(string code, HttpRequest request)
		{
			// The code is URL-encoded because it is placed directly into the query string.
			var absoluteUri = "/Account/ResetPassword.aspx?" + CodeKey + "=" + HttpUtility.UrlEncode(code);
			return new Uri(request.Url, absoluteUri).AbsoluteUri;
		}

		public static string GetUserConfirmationRedirectUrl(string code, string userId, HttpRequest request)
		{
			var absoluteUri = "/Account/Confirm.aspx?" + CodeKey + "=" + HttpUtility.UrlEncode(code) + "&" + UserIdKey + "=" + HttpUtility.UrlEncode(userId);
			return new Uri(request.Url, absoluteUri).AbsoluteUri;
		}

		private static bool IsLocalUrl(string url)
		{
			// Accepts "/" alone, "/x" and "~/x", but rejects "//host" and "/\host", which browsers
			// treat as other hosts.
			return !string.IsNullOrEmpty(url) && ((url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'))) || (url.Length > 1 && url[0] == '~' && url[1] == '/'));
		}

		public static void RedirectToReturnUrl(string returnUrl, HttpResponse response)
		{
			if (!String.IsNullOrEmpty(returnUrl) && IsLocalUrl(returnUrl))
			{
				response.Redirect(returnUrl);
			}
			else
			{
				response.Redirect("~/");
			}
		}
	}
}
