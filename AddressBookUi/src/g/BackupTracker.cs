using System.Collections;

namespace g
{
	/// <summary>
	/// The files an update has backed up so far.
	/// </summary>
	public class BackupTracker : ArrayList
	{
	}
}
