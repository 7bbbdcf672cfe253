/*
 * A panel that keeps its own Text, repaints whenever it is set, and draws it centred in the client
 * area in ForeColor and Font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SkinnedControls
{
	///<summary>
	///Creates a Panel with text printed in the middle
	///</summary>
	[Author("Lee Carter")]
	public class CenteredTextPanel: Panel   
	{
		private string _Text = null;


		public CenteredTextPanel()
		{}

		public override string Text 
		{
			get 
			{
				return this._Text;
			}
			set 
			{
				this._Text = value;
				this.Invalidate();
			}
		}


 
		protected override void OnPaint( PaintEventArgs e ) 
		{
			base.OnPaint(e);
			
			// Null text, the starting value, paints nothing.
			if(_Text != null ) {
				Size sz = global::Bindings.H.A(e.Graphics, _Text, this.Font);
				using(Brush br = new SolidBrush(this.ForeColor))
				{
				// Integer offsets: with a client width of 100 and a size width of 40, x is 30. A
				// larger size gives a negative offset, and the text is clipped on both sides.
				e.Graphics.DrawString(_Text,this.Font,br,(this.ClientRectangle.Width-sz.Width) / 2, 
					(this.ClientRectangle.Height-sz.Height)/2);
				}
			}
		}
	}
}
