/*
 * Defines the Identity user with a linked MyUserInfo profile, and two Entity Framework contexts
 * over the same user type. ApplicationDbContext opens the "ApplicationServices" connection and
 * adds a MyUserInfo set. CustomDbContext opens "ConnectionString" and adds a CustomUser set.
 * Sign-in code builds a cookie identity from a user through the manager passed in.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using System.Data.Entity;
using System.Security.Claims;
using System.Web;

namespace Dortenor
{
	// You can add profile data for the user by adding more properties to your ApplicationUser class, please visit https://go.microsoft.com/fwlink/?LinkID=317594 to learn more.
	public class ApplicationUser : IdentityUser
	{
		/// <summary>
		/// Virtual so Entity Framework can lazy-load the profile through a proxy when it is first
		/// read.
		/// </summary>
		public virtual MyUserInfo MyUserInfo { get; set; }

		public ApplicationUser() : base() { }

		public ClaimsIdentity GenerateUserIdentity(ApplicationUserManager manager)
		{
			// Note the authenticationType must match the one defined in CookieAuthenticationOptions.AuthenticationType
			var userIdentity = manager.CreateIdentity(this, DefaultAuthenticationTypes.ApplicationCookie);
			return userIdentity;
		}

		public System.Threading.Tasks.Task<ClaimsIdentity> GenerateUserIdentityAsync(ApplicationUserManager manager)
		{
			// Runs the synchronous version and wraps the finished result, so no work happens
			// asynchronously.
			return System.Threading.Tasks.Task.FromResult(GenerateUserIdentity(manager));
		}
	}
	public class MyUserInfo
	{
		public int Id { get; set; }
		public MyUserInfo() : base() { }

		public string FirstName { get; set; }
		public string LastName { get; set; }
	}
	public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
	{
		public ApplicationDbContext() : base("ApplicationServices", throwIfV1Schema: false)
		{
		}

		public static ApplicationDbContext Create()
		{
			return new ApplicationDbContext();
		}

		public DbSet<MyUserInfo> MyUserInfo { get; set; }
	}

	public class CustomDbContext : IdentityDbContext<ApplicationUser>
	{
		public CustomDbContext() : base("ConnectionString", throwIfV1Schema: false)
		{
		}

		public static CustomDbContext Create()
		{
			return new CustomDbContext();
		}

		public DbSet<CustomUser> CustomUsers { get; set; }
	}
}
