// ImageStrip's frame count under the obfuscated name the scroll bars use.
namespace App.Controls
{
	public partial class ImageStrip
	{
		public int a() { return Count; }
	}
}
