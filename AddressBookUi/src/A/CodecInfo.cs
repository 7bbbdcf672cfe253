namespace A
{
	/// <summary>
	/// A codec the engine offers. PreferencesForm keeps an array of them (codecs) and uses
	/// nothing of it.
	/// </summary>
	public class CodecInfo
	{
	}
}
