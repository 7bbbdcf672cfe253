using System.Drawing;
using System.Windows.Forms;
using AllaVik.LogicControls;
using Rendering;

namespace SkinnedControls
{
	/// <summary>
	/// A form that a skin decorates (IStyleApplier.ApplyToForm).
	/// </summary>
	public class FormTarget : Form
	{
	}

	/// <summary>
	/// The skinned form that the skin host hands to the skin (SkinRenderer.ApplySkinToForm). It
	/// is the host of its logic controls (LogicControls): it paints them where they stand and
	/// hands them the mouse input that falls on them.
	/// </summary>
	public class SkinnedForm : FormTarget
	{
		private LogicControlCollection logicControls;
		private Control mouseControl;

		public SkinnedForm()
		{
			logicControls = new LogicControlCollection(this);
		}

		public LogicControlCollection LogicControls
		{
			get { return logicControls; }
		}

		private Control LogicControlAt(Point point)
		{
			for (int i = logicControls.Count - 1; i >= 0; i--)
			{
				Control control = logicControls[i];
				if (((IHostedControl)control).Visible && control.Bounds.Contains(point))
					return control;
			}
			return null;
		}

		private static MouseEventArgs ToControl(Control control, MouseEventArgs e)
		{
			return new MouseEventArgs(e.Button, e.Clicks, e.X - control.Left, e.Y - control.Top, e.Delta);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (Control control in logicControls)
			{
				if (!((IHostedControl)control).Visible || !control.Bounds.IntersectsWith(e.ClipRectangle) || control.Width == 0 || control.Height == 0)
					continue;
				using (Bitmap picture = new Bitmap(control.Width, control.Height))
				{
					control.DrawToBitmap(picture, new Rectangle(Point.Empty, control.Size));
					e.Graphics.DrawImage(picture, control.Location);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseControl = LogicControlAt(e.Location);
			if (mouseControl != null)
				((IHostedControl)mouseControl).OnSetMouseDown(ToControl(mouseControl, e));
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Control control = mouseControl != null ? mouseControl : LogicControlAt(e.Location);
			if (control != null)
				((IHostedControl)control).OnSetMouseMove(ToControl(control, e));
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Control control = mouseControl;
			mouseControl = null;
			if (control != null)
			{
				((IHostedControl)control).OnSetMouseUp(ToControl(control, e));
				if (control.Bounds.Contains(e.Location))
					((IHostedControl)control).OnSetClick(System.EventArgs.Empty);
			}
			base.OnMouseUp(e);
		}

		protected override void OnDoubleClick(System.EventArgs e)
		{
			Control control = LogicControlAt(PointToClient(Control.MousePosition));
			if (control != null)
				((IHostedControl)control).OnSetDoubleClick(e);
			base.OnDoubleClick(e);
		}
	}
}
