using System;

namespace SkinnedControls
{
	/// <summary>
	/// Identifies the machine the settings belong to (processor count and machine name).
	/// </summary>
	[Author("Alex Moreno")]
	public class Win32CPU
	{
		private Win32CPU()
		{
		}

		public static string CPUId
		{
			get { return Environment.ProcessorCount.ToString("X8"); }
		}

		public static string CPUId2
		{
			get
			{
				string name = Environment.MachineName;
				return name.Length > 16 ? name.Substring(0, 16) : name;
			}
		}
	}
}
