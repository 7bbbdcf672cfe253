using System.Drawing;
using System.Windows.Forms;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.Skins
{
	public class LogicHostTests
	{
		/// <summary>
		/// Exposes the protected mouse handlers so a click can be sent at a point.
		/// </summary>
		private class Host : SkinnedForm
		{
			public void Press(Point point)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
			}
		}

		[Fact]
		public void FormPaintsItsLogicControlsAndHandsThemTheirClicks()
		{
			using (Host host = new Host())
			{
				host.ClientSize = new Size(100, 100);
				host.BackColor = Color.White;
				SkinnedButton button = new SkinnedButton();
				Bitmap picture = new Bitmap(20, 10);
				using (Graphics g = Graphics.FromImage(picture))
					g.Clear(Color.Red);
				button.NormalBitmap = picture;
				// All three states share the red picture, so the painted colour does not depend on
				// the button's state.
				button.MouseOverBitmap = picture;
				button.MouseDownBitmap = picture;
				button.Location = new Point(30, 40);
				// The button is not a child control, so the form itself must paint it and route
				// clicks to it.
				host.LogicControls.Add(button);
				bool clicked = false;
				button.Click += delegate { clicked = true; };
				host.Show();

				using (Bitmap shown = new Bitmap(100, 100))
				{
					host.DrawToBitmap(shown, new Rectangle(0, 0, 100, 100));
					// (35, 45) lies inside the button at 30..49 by 40..49. (10, 10) lies outside
					// it.
					Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(35, 45).ToArgb());
					Assert.Equal(Color.White.ToArgb(), shown.GetPixel(10, 10).ToArgb());
				}
				// A press outside the button must not reach it.
				host.Press(new Point(10, 10));
				Assert.False(clicked);
				host.Press(new Point(35, 45));
				Assert.True(clicked);
				host.Close();
			}
		}
	}
}
