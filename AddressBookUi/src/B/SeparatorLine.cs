using System.Drawing;
using System.Windows.Forms;

namespace B
{
	/// <summary>
	/// An etched line that separates groups of a dialog (App's App.Controls.Separator, which the
	/// program does not use, does the same with its LineSize).
	/// </summary>
	public class SeparatorLine : Control
	{
		public SeparatorLine()
		{
			this.SetStyle(ControlStyles.Selectable, false);
			this.TabStop = false;
		}

		/// <summary>
		/// The line's size: a wide one is drawn across, a tall one down.
		/// </summary>
		public void SetLineSize(Size value)
		{
			this.Size = value;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bounds = this.ClientRectangle;
			if (bounds.Width >= bounds.Height)
				ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, 0, bounds.Width, 2), Border3DStyle.Etched, Border3DSide.Top);
			else
				ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, 0, 2, bounds.Height), Border3DStyle.Etched, Border3DSide.Left);
		}
	}
}
