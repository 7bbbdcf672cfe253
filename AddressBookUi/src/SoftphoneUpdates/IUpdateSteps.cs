using AutoUpdate;

namespace SoftphoneUpdates
{
	/// <summary>
	/// What an update package's patch assembly implements. The live update creates the first
	/// public type that implements it, calls PreUpdate before it copies the package's files and
	/// PostUpdate after, and passes the progress window that shows the steps.
	/// </summary>
	public interface IUpdateSteps
	{
		void PreUpdate(UpdateProgressForm progress);

		void PostUpdate(UpdateProgressForm progress);
	}
}
