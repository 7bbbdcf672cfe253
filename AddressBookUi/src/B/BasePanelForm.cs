using System;
using System.Drawing;
using System.Windows.Forms;
using Contracts;
using Rendering;
using SkinnedControls;

namespace B
{
	/// <summary>
	/// The base of the program's skinned windows: the main window and its panels. A window gets
	/// the program's skin when it loads: its background, the region that background's magenta
	/// leaves, and its skinned controls' pictures and places, by Name.
	/// </summary>
	public partial class BasePanelForm : SkinnedForm
	{
		protected override void OnLoad(EventArgs e)
		{
			ApplySkin();
			base.OnLoad(e);
		}

		/// <summary>
		/// Applies the program's skin (SoftphoneSettings.Skin) to this window and its controls.
		/// A skin that can't be loaded leaves the window plain; the failure is logged.
		/// </summary>
		public void ApplySkin()
		{
			try
			{
				SkinRenderer renderer = SkinRenderer.GetDefault();
				renderer.ApplySkinToForm(this);
				if (this.BackgroundImage != null)
				{
					this.ClientSize = this.BackgroundImage.Size;
					this.Region = BitmapTools.RegionFromColorKey((Bitmap)this.BackgroundImage, Color.Magenta);
				}
				ApplySkin(renderer, this.Controls);
			}
			catch (Exception ex)
			{
				ErrorLogger.A(this.Name + ":ApplySkin", ex.Message, true);
			}
		}

		private static void ApplySkin(SkinRenderer renderer, Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				if (control is ISkinnable)
					((ISkinnable)control).SetSkin(SoftphoneSettings.Skin);
				else if (control is LevelMeter)
					renderer.ApplyToLevelMeter((LevelMeter)control);
				ApplySkin(renderer, control.Controls);
			}
		}
	}
}
