using SHDocVw;

namespace SkinnedControls
{
	/// <summary>
	/// Holds a shared Internet Explorer instance.
	/// </summary>
	[Author("Lee Carter")]
	public class ExplorerSession
	{
		/// <summary>
		/// Holds only static state; the browser reference is cleared by ReleaseBrowser.
		/// </summary>
		public ExplorerSession()
		{
		}
		private static void ReleaseBrowser()
		{
			ie = null;
		}
		private static SHDocVw.InternetExplorer ie=null;
		private static string strPackageName="AllaVik";
	}
}
