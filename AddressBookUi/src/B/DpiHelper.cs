using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SkinnedControls;

namespace B
{
	/// <summary>
	/// The program's options, read and written through SoftphoneSettings (registry) where it
	/// holds the value, and the switches of the command line.
	/// </summary>
	public partial class DpiHelper
	{
		private static bool showOnVon;
		private static bool showBuild;
		private static bool mainThreadRunning;
		private static bool updateAppliedOnShutdown;
		private static float scale;

		private DpiHelper()
		{
		}

		/// <summary>
		/// The program folder.
		/// </summary>
		public static string A()
		{
			return Path.GetDirectoryName(Application.ExecutablePath);
		}

		/// <summary>
		/// The UI scale: the screen's horizontal DPI over 100, so 96 DPI gives the 0.96 baseline.
		/// </summary>
		public static float GetScale()
		{
			if (scale == 0)
			{
				using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
				{
					scale = graphics.DpiX / 100f;
				}
			}
			return scale;
		}

		/// <summary>
		/// -debugsip
		/// </summary>
		public static void a(bool value)
		{
			SoftphoneSettings.IsTraceEnabled = value;
		}

		/// <summary>
		/// -vonshow
		/// </summary>
		public static void A(bool value)
		{
			showOnVon = value;
		}

		/// <summary>
		/// -showrevisionnumber
		/// </summary>
		public static void B(bool value)
		{
			showBuild = value;
		}

		/// <summary>
		/// Set while the main thread runs the program.
		/// </summary>
		public static void c(bool value)
		{
			mainThreadRunning = value;
		}

		public static bool ShowBuild()
		{
			return showBuild;
		}

		public static bool IsBeta()
		{
			return SoftphoneSettings.IsBetaVersion;
		}

		public static string GetVersionSuffix()
		{
			return SoftphoneSettings.UpgradePlan;
		}

		public static int GetBuild()
		{
			return SoftphoneSettings.Revision;
		}

		public static string GetAlnemexUpdateServer()
		{
			return SoftphoneSettings.UpdateAddress;
		}

		public static string GetAlnemexUpdateDirectory()
		{
			return SoftphoneSettings.UpdateName;
		}

		public static int GetUpdateVersionNumber()
		{
			return SoftphoneSettings.UpgradeLevel;
		}

		public static void SetUpdateVersionNumber(int value)
		{
			SoftphoneSettings.UpgradeLevel = value;
		}

		public static bool GetAutomaticCheckUpdates()
		{
			return SoftphoneSettings.ShowUpdateNotification;
		}

		public static void SetAutomaticCheckUpdates(bool value)
		{
			SoftphoneSettings.ShowUpdateNotification = value;
		}

		public static void SetCheckNewVersionVisible(bool value)
		{
			SoftphoneSettings.ShowUpdateNotification = value;
		}

		public static void SetUpdateAppliedOnShutdown(bool value)
		{
			updateAppliedOnShutdown = value;
		}
	}
}
