// ImageStrip members under the names MonthCalendarView calls.
using System.Drawing;

namespace App.Controls
{
	public partial class ImageStrip
	{
		public int GetImageCount() { return Count; }
		public Size GetImageSize() { return ImageSize; }
	}
}
