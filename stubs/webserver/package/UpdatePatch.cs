// Stand-in for an update package of the provider's live-update server: the patch assembly that
// AutoUpdate.AutoUpdater downloads in <N>.zip, loads and runs (see UpdatePackage.csproj). It
// implements SoftphoneUpdates.IUpdateSteps and carries the files to install as resources named
// "SoftphoneUpdates.<file>" (here UpdateNote.txt, written beside Softphone.exe).
using AutoUpdate;

namespace SoftphoneUpdates.Package
{
	public class UpdatePatch : IUpdateSteps
	{
		public void PreUpdate(UpdateProgressForm progress)
		{
			progress.ProgressListBox.Items.Add("Update note: preparing");
		}

		public void PostUpdate(UpdateProgressForm progress)
		{
			progress.ProgressListBox.Items.Add("Update note: installed");
		}
	}
}
