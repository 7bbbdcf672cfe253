using SkinnedControls;

namespace B
{
	/// <summary>
	/// The account: the user name and password the phone logs in with, and where the sign-up
	/// page is.
	/// </summary>
	public partial class DpiHelper
	{
		public static float GetScaleFactor()
		{
			return GetScale();
		}

		/// <summary>
		/// The user name the phone logs in with.
		/// </summary>
		public static string H()
		{
			return SoftphoneSettings.AuthorizationUsername;
		}

		public static void g(string value)
		{
			SoftphoneSettings.AuthorizationUsername = value;
		}

		/// <summary>
		/// Stores the password (SoftphoneSettings keeps it encrypted).
		/// </summary>
		public static void F(string value)
		{
			SoftphoneSettings.Password = value;
		}

		public static bool UseHttps()
		{
			return SoftphoneSettings.IsSecureHttp;
		}

		/// <summary>
		/// The sign-up page's host and path, without the scheme.
		/// </summary>
		public static string GetRegistrationHost()
		{
			return SoftphoneSettings.RegisterAddress;
		}
	}
}
