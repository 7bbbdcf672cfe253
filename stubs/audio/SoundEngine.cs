// Stand-in for the third-party sound engine that Modes.ToneLibrary (SkinnedControls) creates with its licence
// key and hands the tone volume to. The engine is not part of this repository; this one keeps the
// key it was given and the volume it was last set to, and plays nothing.
namespace Cursors
{
	public class SoundEngine
	{
		private string key;
		private float volume = 1.0f;

		public SoundEngine(string key)
		{
			this.key = key;
		}

		public void setVolume(float volume)
		{
			this.volume = volume;
		}
	}
}
