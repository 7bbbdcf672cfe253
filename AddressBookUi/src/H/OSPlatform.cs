using System;

namespace H
{
	/// <summary>
	/// The Windows versions an update can target with its OS\ folders.
	/// </summary>
	public enum OSPlatform
	{
		Other = 0,
		Win2000 = 1,
		WinXP = 2,
		Win2003 = 3,
	}

	/// <summary>
	/// The platform the program runs on.
	/// </summary>
	public class SystemInfo
	{
		private OSPlatform platform = OSPlatform.Other;

		public SystemInfo(OperatingSystem os)
		{
			if (os.Platform == PlatformID.Win32NT && os.Version.Major == 5)
			{
				if (os.Version.Minor == 0)
					platform = OSPlatform.Win2000;
				else if (os.Version.Minor == 1)
					platform = OSPlatform.WinXP;
				else if (os.Version.Minor == 2)
					platform = OSPlatform.Win2003;
			}
		}

		public OSPlatform Platform
		{
			get { return platform; }
		}
	}
}
