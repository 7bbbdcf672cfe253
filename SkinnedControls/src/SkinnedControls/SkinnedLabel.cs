/*
 * A label that accepts a transparent BackColor and carries the skin members. SetSkin records the
 * skin type, and for any type other than None it obtains a renderer with SkinRenderer.A, calls its
 * A with this label, and then repaints. The mouse overrides leave behaviour to the base label.
 */
using System.Windows.Forms;

namespace SkinnedControls
{
	/// <summary>
	/// Skinnable label that supports a transparent background.
	/// </summary>
	[Author("Lee Carter")]
	public class SkinnedLabel: AllaVik.LogicControls.LogicLabel, global::Contracts.ISkinnable
	{
		private AllaVik.Skins.SkinType skinType = AllaVik.Skins.SkinType.None;
		private global::Rendering.SkinRenderer skinElement = null;
		private bool _UseParentColor = false;
		public SkinnedLabel() 
		{
			// Without this style, Control rejects a BackColor with alpha below 255, such as
			// Color.Transparent, by throwing an exception.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}
		#region ISkinnable Members

		public bool IsDesignMode
		{
			get
			{
				return this.DesignMode;
			}
		}

		public AllaVik.Skins.SkinType Skin
		{
			get
			{
				return this.skinType;
			}
		}
		public void SetSkin(AllaVik.Skins.SkinType value)
		{
			// For None, the earlier renderer is kept in skinElement and only skinType changes.
			if(value!=AllaVik.Skins.SkinType.None)
			{
				skinElement=global::Rendering.SkinRenderer.A(value);
				skinElement.A(this);
			}
			this.skinType=value;
			this.RefreshSkin();
		}

		public bool GetRenderAsLogic()
		{
			return this._UseParentColor;
		}
		public void SetRenderAsLogic(bool value)
		{
			this._UseParentColor=value;
		}

		#endregion

		/// <summary>
		/// Repainting is all that refreshing does here.
		/// </summary>
		public void RefreshSkin()
		{
			this.Invalidate();		}

		/// <summary>
		/// These overrides only forward to the base class.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}
	}
}
