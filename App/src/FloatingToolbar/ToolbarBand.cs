/*
 * Holds a band's id, width and whether it breaks the line, as plain fields behind read/write
 * properties; the parameterless constructor leaves them 0 and false.
 */
namespace FloatingToolbar
{
	internal class ToolbarBand
	{
		private int id;

		private int width;

		private bool breakLine;

		public ToolbarBand()
		{
		}

		public ToolbarBand(int id, int width, bool breakLine)
		{
			this.id = id;
			this.width = width;
			this.breakLine = breakLine;
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public bool BreakLine
		{
			get
			{
				return breakLine;
			}
			set
			{
				breakLine = value;
			}
		}
	}
}
