/*
 * A shaped, bitmap-skinned button: the normal bitmap sets the control's size and a clip region
 * from its magenta pixels, and mouse, key and enabled events swap other bitmaps into CurrentImage,
 * which OnPaint draws. Mouse handlers look up the pixel under the pointer and make no skin change
 * over fully transparent pixels, so hit testing follows the image's shape. Three WinForms timers
 * share this state: LeaveTimer polls the cursor to detect leaving, FadeTimer raises FadeAlpha to
 * cross-fade between the normal and MouseOverBitmap frames, and FocusTimer hides focus cues after
 * FocusCueDelay. NormalBitmap should be assigned before any fade is painted, because its setter
 * allocates the two buffers the cross-fade draws into.
 */
namespace SkinnedControls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using AllaVik.Skins;
	using AllaVik.LogicControls;
	using Rendering;
	using Contracts;
	using Appearance;


	[Author("Jordan Sample")]
	[ToolboxBitmap(typeof(Bitmap))]
	public class SkinnedButton : LogicButton, ISkinnable, IColorToggle
	{
		/// <summary>
		/// Fires FocusCueDelay ms after focus; its tick hides focus cues, and ResetFocusTimer
		/// restarts the countdown on input.
		/// </summary>
		protected System.Windows.Forms.Timer FocusTimer;
		/// <summary>
		/// Started with a 50 ms interval when the pointer first enters over an opaque pixel; each
		/// tick checks whether the cursor has left.
		/// </summary>
		protected System.Windows.Forms.Timer LeaveTimer;
		protected System.Windows.Forms.Timer FadeTimer;
		private Bitmap previousBuffer;
		private Bitmap currentBuffer;
		/// <summary>
		/// Frame being faded out; set only by the enter and leave transitions so OnPaint's
		/// cross-fade test can match it.
		/// </summary>
		private Bitmap previousImage;
		/// <summary>
		/// Frame OnPaint draws; while null, painting falls back to the base class and most mouse
		/// handling is skipped.
		/// </summary>
		protected System.Drawing.Bitmap CurrentImage = null;
		protected System.Drawing.Bitmap BaseImage = null;
		protected System.Drawing.Bitmap HoverFrame = null;
		protected System.Drawing.Bitmap PressedFrame = null;
		protected System.Drawing.Bitmap FocusFrame = null;
		protected System.Drawing.Bitmap DisabledFrame = null;
		protected bool FocusCuesVisible = false;
		/// <summary>
		/// Milliseconds before focus cues are hidden; 5000 is five seconds.
		/// </summary>
		protected int FocusCueDelay = 5000;
		private ToolTip toolTip = null;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by OnMouseMove on the first opaque pixel and cleared by OnMouseLeft, so
		/// OnMouseEntered runs once per entry.
		/// </summary>
		private bool mouseInside = false;
		/// <summary>
		/// Set at the start of Dispose(true); most handlers return early once it is true.
		/// </summary>
		private bool disposed = false;
		private SkinType skinType = SkinType.None;
		private SkinRenderer renderer = null;
		private System.Windows.Forms.MouseEventArgs lastMouseUp = null;
		private bool allClickActive = false;
		/// <summary>
		/// Fill painted behind the image, but only while hasHoleColor (toggled by SetVisible) is
		/// true.
		/// </summary>
		private System.Drawing.Color holeColor = Color.Empty;
		private bool hasHoleColor = false;

		/// <summary>
		/// Weight of CurrentImage during a cross-fade, from 0 to 1; previousImage is drawn with
		/// weight 1 - FadeAlpha.
		/// </summary>
		protected float FadeAlpha = 0f;

	    public SkinnedButton()
		{

			// Timers must exist before FocusTimer.Interval is set below.
			this.InitializeTimers();

			// With Opaque and AllPaintingInWmPaint no background is erased, so OnPaint must cover
			// every pixel itself, which is why the fade branch fills BackColor first.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.Opaque, true);

			this.SetStyle(ControlStyles.ResizeRedraw, false);


			this.FocusCuesVisible = this.ShowFocusCues;
			this.FocusTimer.Interval = this.FocusCueDelay;
		}

		public SkinType Skin()
		{
			return skinType;
		}

		SkinType Contracts.ISkinnable.Skin
		{
			get { return Skin(); }
		}

		/// <summary>
		/// A non-None skin gets a renderer from SkinRenderer, which is handed this control; None
		/// clears every frame and the Region so OnPaint falls back to base painting. Both paths
		/// repaint through RefreshSkin.
		/// </summary>
		public void SetSkin(SkinType value)
		{
			if (value != SkinType.None)
			{
				this.renderer = SkinRenderer.A(value);
				this.renderer.A(this);
			}
			else
			{
				this.CurrentImage = null;
				this.BaseImage = null;
				this.HoverFrame = null;
				this.PressedFrame = null;
				this.FocusFrame = null;
				this.DisabledFrame = null;
				this.Region = null;
			}
			this.skinType = value;
			this.RefreshSkin();
		}

		public bool GetRenderAsLogic()
		{
			return this.allClickActive;
		}

		public void SetRenderAsLogic(bool value)
		{
			this.allClickActive = value;
		}

		public virtual Color GetColor()
		{
			return this.holeColor;
		}

		/// <summary>
		/// Repaints only when the fill is shown, but OnTintChanged is raised on every call.
		/// </summary>
		public virtual void SetColor(Color value)
		{
			this.holeColor = value;
			if (this.hasHoleColor)
			{
				this.Invalidate();
			}
			this.OnTintChanged(EventArgs.Empty);
		}

		public bool GetVisible()
		{
			return this.hasHoleColor;
		}

		/// <summary>
		/// Invalidates only when the flag actually changes.
		/// </summary>
		public void SetVisible(bool value)
		{
			if (this.hasHoleColor != value)
			{
				this.hasHoleColor = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Each assignment disposes any earlier tooltip and creates a new one in components, so
		/// disposing that container also releases it; reading with none set gives an empty string.
		/// </summary>
		public string ToolTip
		{
			get
			{
				if (this.toolTip != null)
				{
					return this.toolTip.GetToolTip(this);
				}
				else
				{
					return "";
				}
			}
			set
			{
				if (this.toolTip != null)
				{
					this.toolTip.Dispose();
				}
				this.toolTip = new ToolTip(this.components);
				this.toolTip.SetToolTip(this, value);
			}
		}

		/// <summary>
		/// The setter compares against CurrentImage, not BaseImage, so assigning the same bitmap
		/// while another frame shows still resets everything. The value must be non-null, since its
		/// Size is read. Example: an 80x24 bitmap makes the control 80x24 and both fade buffers
		/// 80x24 32bpp ARGB.
		/// </summary>
		public Bitmap NormalBitmap
		{
			get
			{
				return this.BaseImage;
			}
			set
			{
				if (this.CurrentImage != value)
				{
					this.CurrentImage = value;
					this.BaseImage = value;
					this.Size = value.Size;
					this.Region = BitmapTools.RegionFromTransparencyKey(value, Color.Magenta, ToggleState.Off);
					this.currentBuffer = new Bitmap(this.CurrentImage.Width, this.CurrentImage.Height, PixelFormat.Format32bppArgb);
					this.previousBuffer = new Bitmap(this.CurrentImage.Width, this.CurrentImage.Height, PixelFormat.Format32bppArgb);
					this.RefreshSkin();
				}
			}
		}

		/// <summary>
		/// Backed by PressedFrame; this is the hover frame that enter and leave fade to and from.
		/// </summary>
		public Bitmap MouseOverBitmap
		{
			get
			{
				return this.PressedFrame;
			}
			set
			{
				if (this.PressedFrame != value)
				{
					this.PressedFrame = value;
					this.RefreshSkin();
				}
			}
		}

		/// <summary>
		/// Backed by HoverFrame; shown while the left button or Space/Enter is held.
		/// </summary>
		public Bitmap MouseDownBitmap
		{
			get
			{
				return this.HoverFrame;
			}
			set
			{
				if (this.HoverFrame != value)
				{
					this.HoverFrame = value;
					this.RefreshSkin();
				}
			}
		}

		/// <summary>
		/// The first read with no disabled frame but a BaseImage builds a grayed copy and caches it
		/// in DisabledFrame, so later reads return the same bitmap.
		/// </summary>
		public Bitmap DisabledBitmap
		{
			get
			{
				if (this.DisabledFrame == null && this.BaseImage != null)
				{
					this.DisabledFrame = (Bitmap)this.BaseImage.Clone();
					Graphics g = Graphics.FromImage(this.DisabledFrame);
					ControlPaint.DrawImageDisabled(g, this.BaseImage, 0, 0, Color.Transparent);
				}

				return this.DisabledFrame;
			}
			set
			{
				if (this.DisabledFrame != value)
				{
					this.DisabledFrame = value;
					this.RefreshSkin();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (this.CurrentImage != null)
			{
				this.SuspendLayout();

				Graphics g = e.Graphics;
				// With RenderAsLogic the drawing is clipped to the shaped Region, combined with
				// any clip already on the Graphics.
				if (this.RenderAsLogic && this.Region != null)
				{
					if (g.Clip == null)
					{
						g.SetClip(this.Region, CombineMode.Replace);
					}
					else
					{
						g.SetClip(this.Region, CombineMode.Intersect);
					}
				}

				// Only a change between the normal and MouseOverBitmap frames is cross-faded;
				// every other frame change is drawn directly.
				if ((this.CurrentImage == this.PressedFrame && this.previousImage == this.BaseImage) || (this.CurrentImage == this.BaseImage && this.previousImage == this.PressedFrame))
				{
					// Both buffers are partly transparent during the fade, so the background is
					// filled first to keep earlier pixels from showing through.
					using (Brush b = new SolidBrush(this.BackColor))
					{
						g.FillRectangle(b, e.ClipRectangle);
					}

					// The old frame is composed over the optional hole fill in its own buffer, so
					// the fill fades together with the frame.
					Graphics t = Graphics.FromImage(this.previousBuffer);
					if (this.GetVisible())
					{
						using (Brush b = new SolidBrush(this.holeColor))
						{
							t.FillRectangle(b, e.ClipRectangle);
						}
					}

					t.DrawImage(this.previousImage, 0, 0);
					// Scales only the alpha channel, by 1 - FadeAlpha; colour channels pass
					// through unchanged.
					float[][] outValues = {
								 new float[] {1, 0, 0, 0, 0},
								 new float[] {0,  1, 0, 0, 0},
								 new float[] {0,  0, 1, 0, 0},
								 new float[] {0, 0, 0, 1-this.FadeAlpha, 0},
								 new float[] {0, 0, 0, 0, 1} };
					ColorMatrix outMatrix = new ColorMatrix(outValues);
					ImageAttributes outAttributes = new ImageAttributes();
					outAttributes.SetColorMatrix(outMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

					Graphics u = Graphics.FromImage(this.currentBuffer);
					if (this.GetVisible())
					{
						using (Brush b = new SolidBrush(this.holeColor))
						{
							u.FillRectangle(b, e.ClipRectangle);
						}
					}
					u.DrawImage(this.CurrentImage, 0, 0);
					// Same matrix with alpha scaled by FadeAlpha; at FadeAlpha 0.3 the old frame
					// draws at 0.7 and the new one at 0.3.
					float[][] inValues = {
								 new float[] {1, 0, 0, 0, 0},
								 new float[] {0,  1, 0, 0, 0},
								 new float[] {0,  0, 1, 0, 0},
								 new float[] {0, 0, 0, this.FadeAlpha, 0},
								 new float[] {0, 0, 0, 0, 1} };
					ColorMatrix inMatrix = new ColorMatrix(inValues);
					ImageAttributes inAttributes = new ImageAttributes();
					inAttributes.SetColorMatrix(inMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

					// Source and destination rectangles are equal, so the buffers are drawn
					// unscaled at the origin.
					g.DrawImage(this.previousBuffer, new Rectangle(0, 0, this.previousImage.Width, this.previousImage.Height), 0, 0, this.previousImage.Width, this.previousImage.Height, GraphicsUnit.Pixel, outAttributes);
					g.DrawImage(this.currentBuffer, new Rectangle(0, 0, this.CurrentImage.Width, this.CurrentImage.Height), 0, 0, this.CurrentImage.Width, this.CurrentImage.Height, GraphicsUnit.Pixel, inAttributes);
				}
				else
				{
					if (this.GetVisible())
					{
						using (Brush b = new SolidBrush(this.holeColor))
						{
							e.Graphics.FillRectangle(b, e.ClipRectangle);
						}
					}
					g.DrawImage(this.CurrentImage, 0, 0);
				}

				this.ResumeLayout(false);

			}
			else
			{
				base.OnPaint(e);
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			try
			{
				if (this.disposed)
				{
					return;
				}

				this.FocusCuesVisible = this.ShowFocusCues;
				this.FocusTimer.Interval = this.FocusCueDelay;

				if (this.FocusCuesVisible)
				{
					this.FocusTimer.Enabled = true;
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions are rethrown only while FocusTimer still exists; once Dispose has
				// nulled it they are dropped.
				if (this.FocusTimer != null)
				{
					throw ex;
				}
			}

			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			try
			{
				if (this.disposed)
				{
					return;
				}

				this.FocusTimer.Enabled = false;
			}
			catch (System.Exception ex)
			{
				if (this.FocusTimer != null)
				{
					throw ex;
				}
			}

			base.OnLostFocus(e);
		}

		/// <summary>
		/// Called from OnMouseMove on entry: a disabled control shows its disabled frame, otherwise
		/// a fade from NormalBitmap to MouseOverBitmap begins at 50 ms ticks. LeaveTimer is started
		/// in every case past the early returns.
		/// </summary>
		private void OnMouseEntered(MouseEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (this.CurrentImage == null)
			{
				return;
			}

			if (!this.Enabled)
			{
				if (this.DisabledBitmap != null && this.CurrentImage != this.DisabledBitmap)
				{
					this.CurrentImage = this.DisabledBitmap;
					this.Invalidate();
				}
			}
			else if (this.MouseOverBitmap != null && this.CurrentImage != this.MouseOverBitmap)
			{
				this.CurrentImage = this.MouseOverBitmap;
				this.previousImage = this.NormalBitmap;

				// A fade already running keeps its current alpha instead of restarting from 0.
				if (!this.FadeTimer.Enabled)
				{
					this.FadeTimer.Interval = 50;
					this.FadeAlpha = 0;
					this.FadeTimer.Start();
				}

				this.Invalidate();
			}

			this.LeaveTimer.Interval = 50;
			this.LeaveTimer.Start();

		}

		/// <summary>
		/// Does nothing unless the pointer was marked inside; mirrors OnMouseEntered by fading from
		/// MouseOverBitmap back to NormalBitmap.
		/// </summary>
		private void OnMouseLeft()
		{
			if (this.disposed)
			{
				return;
			}

			if (this.CurrentImage == null)
			{
				return;
			}

			if (this.mouseInside)
			{
				if (!this.Enabled)
				{
					if (this.DisabledBitmap != null && this.CurrentImage != this.DisabledBitmap)
					{
						this.CurrentImage = this.DisabledBitmap;
						this.Invalidate();
					}
				}
				else if (this.NormalBitmap != null && this.CurrentImage != this.NormalBitmap)
				{
					this.CurrentImage = this.NormalBitmap;
					this.previousImage = this.MouseOverBitmap;

					if (!this.FadeTimer.Enabled)
					{
						this.FadeTimer.Interval = 50;
						this.FadeAlpha = 0;
						this.FadeTimer.Start();
					}

					this.Invalidate();
				}

				this.mouseInside = false;
			}
		}

		/// <summary>
		/// Raises a click only when RenderAsLogic is set; base.OnDoubleClick is never called.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (this.RenderAsLogic)
			{
				base.OnClick(e);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
		}

		/// <summary>
		/// The early returns still run the finally block, so base.OnMouseDown fires even when a
		/// transparent pixel skips the skin change.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			System.Console.WriteLine("ButtonOnMouseDown");
			try
			{
				if (this.disposed)
				{
					return;
				}

				if (this.CurrentImage == null)
				{
					base.OnMouseDown(e);
					return;
				}

				if (this.ClientRectangle.Contains(e.X, e.Y))
				{
					Color c = this.CurrentImage.GetPixel(e.X, e.Y);
					if (c.A == 0)
					{
						return;
					}
				}

				// A left press shows HoverFrame and restarts the focus countdown.
				if (e.Button == MouseButtons.Left && this.Enabled)
				{

					if (this.HoverFrame != null && this.CurrentImage != this.HoverFrame)
					{
						this.CurrentImage = this.HoverFrame;
						this.Invalidate();
					}

					ResetFocusTimer();

				}

			}
			finally
			{
				base.OnMouseDown(e);
			}
		}

		/// <summary>
		/// Holding the left button shows HoverFrame while the pointer is in bounds and NormalBitmap
		/// when it drags out; without a button it shows MouseOverBitmap. A transparent pixel
		/// returns before ResetFocusTimer.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				if (this.disposed)
				{
					return;
				}

				if (this.CurrentImage == null)
				{
					base.OnMouseMove(e);
					return;
				}

				if (this.ClientRectangle.Contains(e.X, e.Y))
				{
					Color c = this.CurrentImage.GetPixel(e.X, e.Y);
					if (c.A == 0)
					{
						return;
					}
					else if (!this.mouseInside)
					{
						this.mouseInside = true;
						this.OnMouseEntered(e);
					}
				}

				if (this.Enabled)
				{
					if (e.Button == MouseButtons.Left)
					{
						if (this.ClientRectangle.Contains(e.X, e.Y))
						{

							if (this.HoverFrame != null && this.CurrentImage != this.HoverFrame)
							{
								this.CurrentImage = this.HoverFrame;
								this.Invalidate();
							}

						}
						else
						{
							if (this.NormalBitmap != null && this.CurrentImage != this.NormalBitmap)
							{
								this.CurrentImage = this.NormalBitmap;
								this.Invalidate();
							}
						}
					}
					else if (this.ClientRectangle.Contains(e.X, e.Y))
					{

						if (this.MouseOverBitmap != null && this.CurrentImage != this.MouseOverBitmap)
						{
							this.CurrentImage = this.MouseOverBitmap;
							this.Invalidate();
						}

					}
				}

				this.ResetFocusTimer();

			}
			finally
			{
				base.OnMouseMove(e);
			}
		}

		/// <summary>
		/// A release outside the client area or over a transparent pixel changes no frame; only
		/// accepted releases are stored in lastMouseUp.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				System.Console.WriteLine("ButtonOnMouseUp");

				if (this.disposed)
				{
					return;
				}

				if (this.CurrentImage == null)
				{
					base.OnMouseUp(e);
					return;
				}

				if (this.ClientRectangle.Contains(e.X, e.Y))
				{
					Color c = this.CurrentImage.GetPixel(e.X, e.Y);
					if (c.A == 0)
					{
						return;
					}
				}
				else
				{
					return;
				}

				this.lastMouseUp = e;

				if (this.Enabled && e.Button == MouseButtons.Left)
				{
					if (this.ClientRectangle.Contains(e.X, e.Y))
					{
						if (this.MouseOverBitmap != null && this.CurrentImage != this.MouseOverBitmap)
						{
							this.CurrentImage = this.MouseOverBitmap;
							this.Invalidate();
						}
					}
					else
					{
						if (this.NormalBitmap != null && this.CurrentImage != this.NormalBitmap)
						{
							this.CurrentImage = this.NormalBitmap;
							this.Invalidate();
						}
					}

					ResetFocusTimer();
				}

			}
			finally
			{
				base.OnMouseUp(e);
			}
		}

		/// <summary>
		/// KeyData includes modifiers, so Shift+Space or Ctrl+Enter do not match here.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (e.KeyData == Keys.Space || e.KeyData == Keys.Enter)
			{
				if (this.MouseDownBitmap != null && this.Enabled)
				{
					this.CurrentImage = this.MouseDownBitmap;
				}
				this.Invalidate();
			}

			this.ResetFocusTimer();

			base.OnKeyDown(e);
		}

		/// <summary>
		/// Only Space restores a frame, preferring MouseOverBitmap and using NormalBitmap when that
		/// is null.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			this.lastMouseUp = null;

			if (e.KeyData == Keys.Space)
			{
				if (this.NormalBitmap != null && this.Enabled)
				{
					this.CurrentImage = this.MouseOverBitmap ?? this.NormalBitmap;
				}
				this.Invalidate();
			}

			this.ResetFocusTimer();

			base.OnKeyUp(e);
		}

		/// <summary>
		/// Disabling shows DisabledBitmap, whose getter builds a grayed frame when needed; enabling
		/// always returns to NormalBitmap whatever frame was showing.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (!this.Enabled)
			{
				if (this.DisabledBitmap != null)
				{
					this.CurrentImage = this.DisabledBitmap;
				}
				else
				{
					if (this.CurrentImage != null)
					{
						this.DisabledFrame = new Bitmap(this.BaseImage.Width, this.CurrentImage.Height);
						Graphics g = Graphics.FromImage(this.DisabledFrame);
						ControlPaint.DrawImageDisabled(g, this.BaseImage, 0, 0, Color.Magenta);

						this.CurrentImage = this.DisabledBitmap;
					}
				}
			}
			else
			{
				this.CurrentImage = this.NormalBitmap;
			}

			base.OnEnabledChanged(e);
		}



		/// <summary>
		/// Adds 0.1 per tick, so about ten 50 ms ticks finish a fade in roughly half a second; the
		/// clamp lets the == 1 test stop the timer whatever rounding the repeated float addition
		/// produces.
		/// </summary>
		private void FadeTimer_Tick(object sender, EventArgs e)
		{
			this.FadeAlpha += 0.1f;
			if (this.FadeAlpha > 1)
			{
				this.FadeAlpha = 1;
			}

			this.Invalidate();

			if (this.FadeAlpha == 1)
			{
				this.FadeTimer.Stop();
				this.FadeTimer.Enabled = false;
			}

		}

		/// <summary>
		/// Stops the timer, compares the cursor with the control's screen rectangle and the pixel
		/// under it, and calls OnMouseLeft when it is outside or over a transparent pixel;
		/// otherwise the timer is restarted to poll again.
		/// </summary>
		private void LeaveTimer_Tick(object sender, EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (this.LeaveTimer == null)
			{
				return;
			}

			try
			{
				this.LeaveTimer.Stop();
				this.LeaveTimer.Enabled = false;

				Point p = PointToScreen(new Point(0, 0));
				if (RenderAsLogic)
				{
					// With RenderAsLogic the origin is further offset by the Left and Top of
					// GetParent().
					p.Offset(GetParent().Left, GetParent().Top);
				}

				Point m = Control.MousePosition;
				// Example: origin (100,200) and width 80 put a cursor at x 180 outside, since the
				// right edge is exclusive.
				if (m.X < p.X || m.Y < p.Y || m.X >= (p.X + this.Width) || m.Y >= (p.Y + this.Height))
				{
					this.OnMouseLeft();
					this.LeaveTimer.Stop();
					return;
				}
				else if (this.CurrentImage.GetPixel(m.X - p.X, m.Y - p.Y).A == 0)
				{
					this.OnMouseLeft();
					this.LeaveTimer.Stop();
					return;
				}
			}
			catch (System.Exception ex)
			{
				if (this.LeaveTimer != null)
				{
					throw ex;
				}
			}

			if (this.LeaveTimer != null)
			{
				this.LeaveTimer.Start();
			}
		}

		/// <summary>
		/// Hides the cues and repaints; the finally block restarts the timer, so it keeps firing
		/// every interval until disposal nulls it.
		/// </summary>
		private void FocusTimer_Tick(object sender, EventArgs e)
		{
			if (this.FocusTimer == null)
			{
				return;
			}

			if (this.disposed)
			{
				return;
			}

			try
			{
				this.FocusTimer.Stop();
				this.FocusTimer.Enabled = false;
				this.FocusCuesVisible = false;
				this.FocusTimer.Enabled = false;
				this.Invalidate();
			}
			catch (System.Exception ex)
			{
				if (this.FocusTimer != null)
				{
					throw ex;
				}
			}
			finally
			{
				if (this.FocusTimer != null)
				{
					this.FocusTimer.Start();
				}
			}
		}

		/// <summary>
		/// All three timers live in components, so disposing that container releases them and any
		/// tooltip created later.
		/// </summary>
		private void InitializeTimers()
		{
			if (this.disposed)
			{
				return;
			}

			this.components = new System.ComponentModel.Container();
			this.FocusTimer = new System.Windows.Forms.Timer(this.components);
			this.LeaveTimer = new System.Windows.Forms.Timer(this.components);
			this.FadeTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip = null;

			this.FocusTimer.Tick += new System.EventHandler(this.FocusTimer_Tick);
			this.LeaveTimer.Tick += new System.EventHandler(this.LeaveTimer_Tick);
			this.FadeTimer.Tick += new System.EventHandler(this.FadeTimer_Tick);
		}

		/// <summary>
		/// disposed is set first so handlers raised during teardown return early; the timers are
		/// nulled after their Tick handlers are removed, which is why the catch blocks test them
		/// for null.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			System.GC.SuppressFinalize(this);

			if (disposing)
			{
				this.disposed = true;

				if (this.toolTip != null)
				{
					this.toolTip.RemoveAll();
				}

				this.FocusTimer.Stop();
				this.FocusTimer.Enabled = false;
				this.LeaveTimer.Stop();
				this.LeaveTimer.Enabled = false;

				this.FocusTimer.Tick -= new System.EventHandler(this.FocusTimer_Tick);
				this.LeaveTimer.Tick -= new System.EventHandler(this.LeaveTimer_Tick);
				this.FadeTimer.Tick -= new System.EventHandler(this.FadeTimer_Tick);
				this.LeaveTimer = null;
				this.FocusTimer = null;

				if (this.components != null)
				{
					this.components.Dispose();
				}

				// Children are disposed from the last index down so each removal leaves the
				// unvisited indices unchanged.
				for (int i = this.Controls.Count - 1; i >= 0; i--)
				{
					Control c = this.Controls[i];
					if (c != null)
					{
						c.Dispose();
					}
					this.Controls.Remove(c);
				}
			}

			base.Dispose(disposing);
		}

		public void RefreshSkin()
		{
			this.Invalidate();
		}

		/// <summary>
		/// Restarts the countdown only when it is already running; switching Enabled off and on
		/// begins a fresh FocusCueDelay interval.
		/// </summary>
		private void ResetFocusTimer()
		{
			try
			{
				if (this.disposed)
				{
					return;
				}

				if (this.FocusTimer.Enabled)
				{
					this.FocusTimer.Enabled = false;
					this.FocusTimer.Interval = this.FocusCueDelay;
					this.FocusTimer.Enabled = true;
				}
			}
			catch (System.Exception ex)
			{
				if (this.FocusTimer != null)
				{
					throw ex;
				}
			}
		}


		/// <summary>
		/// Empty hook raised by SetColor and by IColorToggle.OnColorChanged; subclasses override it
		/// to react to tint changes.
		/// </summary>
		public virtual void OnTintChanged(System.EventArgs e)
		{

		}

		void global::Appearance.IColorToggle.OnColorChanged(System.EventArgs e)
		{
			OnTintChanged(e);
		}


	}
}
