/*
 * Draws a checkbox entirely from bitmaps. One bitmap field exists for each mix of checked or
 * unchecked with normal, pressed, hover, disabled and blink states, and CurrentImage holds the one
 * that is painted. The mouse overrides, OnCheckedChanged and OnEnabledChanged swap CurrentImage
 * and call Invalidate, and OnPaint hands the drawing to DrawControl. Moving between a normal image
 * and its hover image records previousImage and starts FadeTimer, which lets DrawControl crossfade
 * the two. A thread-pool timer toggles BlinkPhase on the UI thread, and HoverTimer polls the
 * cursor to end hovering. SetCheckedImage must run before a crossfade can draw, since it sizes the
 * control and allocates the fade buffers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using AllaVik.Skins;

namespace SkinnedControls
{
	/// <summary>
	/// A skinnable, colour-highlightable checkbox built on the logic checkbox. Every state image is
	/// optional: when the image for a state is null, that state change is skipped and CurrentImage
	/// keeps its previous bitmap.
	/// </summary>
	[Author("Alex Sample")]
	public class SkinnedCheckBox : AllaVik.LogicControls.LogicCheckBox, Contracts.ISkinnable, Appearance.IColorToggle
	{
		/// <summary>
		/// Restarted with a 50 ms interval by HoveringBegin and by MouseLeaveFix for as long as the
		/// cursor stays over an opaque pixel of the control.
		/// </summary>
		protected System.Windows.Forms.Timer HoverTimer;
		/// <summary>
		/// Ticks every 50 ms during a crossfade and raises FadeProgress until it reaches 1.
		/// </summary>
		protected System.Windows.Forms.Timer FadeTimer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The bitmap OnPaint draws. While it is null, the image drawing and all mouse-state
		/// swapping are skipped.
		/// </summary>
		protected System.Drawing.Bitmap CurrentImage = null;
		protected System.Drawing.Bitmap UncheckedImage = null;
		protected System.Drawing.Bitmap CheckedImage = null;
		protected System.Drawing.Bitmap CheckedBlinkImage = null;
		protected System.Drawing.Bitmap UncheckedPressedImage = null;
		protected System.Drawing.Bitmap CheckedPressedImage = null;
		protected System.Drawing.Bitmap CheckedPressedBlinkImage = null;
		protected System.Drawing.Bitmap UncheckedHoverImage = null;
		protected System.Drawing.Bitmap CheckedHoverImage = null;
		protected System.Drawing.Bitmap CheckedHoverBlinkImage = null;
		protected System.Drawing.Bitmap UncheckedDisabledImage = null;
		protected System.Drawing.Bitmap CheckedDisabledImage = null;
		protected System.Drawing.Bitmap CheckedBlinkDisabledImage = null;
		protected System.Drawing.Bitmap OverlayImage = null;
		/// <summary>
		/// IsBlinking says the blink timer should run, and BlinkPhase says whether blink variants
		/// are currently shown.
		/// </summary>
		protected bool IsBlinking = false;
		protected bool BlinkPhase = false;
		private bool isHovering = false;
		/// <summary>
		/// Set only by OnMouseUp when the button is released over an opaque pixel, and returned by
		/// GetMouseEvent.
		/// </summary>
		private System.Windows.Forms.MouseEventArgs lastMouseEvent = null;
		private System.Windows.Forms.ToolTip toolTip = null;
		private bool isDisposed = false;
		private SkinType skinType = SkinType.None;
		private Rendering.SkinRenderer skinRenderer = null;
		private bool renderAsLogic = false;
		/// <summary>
		/// Its callbacks run on a thread-pool thread, which is why OnBlinkTick marshals itself back
		/// to the UI thread.
		/// </summary>
		private System.Threading.Timer blinkTimer = null;
		private System.Drawing.Color highlightColor = System.Drawing.Color.Empty;
		private bool highlightVisible = false;
		/// <summary>
		/// ARGB scratch bitmaps the size of CheckedImage, used to compose each crossfade frame.
		/// They are allocated only in SetCheckedImage.
		/// </summary>
		private System.Drawing.Bitmap fadeFromBuffer;
		private System.Drawing.Bitmap fadeToBuffer;
		/// <summary>
		/// The image being faded away from during a normal/hover crossfade.
		/// </summary>
		private System.Drawing.Bitmap previousImage;
		/// <summary>
		/// Runs from 0 to 1 and gives the opacity of CurrentImage in the crossfade; previousImage
		/// is drawn at 1 minus this value.
		/// </summary>
		protected float FadeProgress = 0;

		public SkinnedCheckBox()
		{
			// Opaque stops the background from being erased, so DrawControl is responsible for
			// filling every frame itself.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			InitializeComponent();
			// A due time of -1 (Timeout.Infinite) creates the timer stopped; SetIsBlinking(true)
			// starts it with a 500 ms period.
			blinkTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnBlinkTick), null, -1, 500);
			FadeTimer.Tick += new System.EventHandler(OnFadeTick);
		}

		private void InitializeComponent()
		{
			if (isDisposed) return;
			this.components = new System.ComponentModel.Container();
			this.HoverTimer = new System.Windows.Forms.Timer(this.components);
			this.FadeTimer = new System.Windows.Forms.Timer(this.components);
			HoverTimer.Tick += new System.EventHandler(MouseLeaveFix);
			FadeTimer.Tick += new System.EventHandler(OnFadeTick);
			toolTip = null;
		}

		/// <summary>
		/// isDisposed is set first so that a later InitializeComponent call returns at once.
		/// Removing a new delegate instance works because delegates compare equal by target and
		/// method. The blink timer is disposed only on explicit disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			isDisposed = true;
			HoverTimer.Tick -= new System.EventHandler(MouseLeaveFix);
			FadeTimer.Tick -= new System.EventHandler(OnFadeTick);
			if (toolTip != null) toolTip.RemoveAll();
			if (disposing && blinkTimer != null) blinkTimer.Dispose();
			if (this.components != null) this.components.Dispose();
			base.Dispose(disposing);
		}

		#region Properties

		public bool GetIsDesignMode()
		{
			return DesignMode;
		}

		public SkinType GetSkin()
		{
			return skinType;
		}

		SkinType Contracts.ISkinnable.Skin
		{
			get { return GetSkin(); }
		}

		public void SetSkin(SkinType value)
		{
			// A real skin fetches a renderer for it and passes this control to that renderer. None
			// clears every image and the Region, so OnPaint then draws only the base control.
			if (value != SkinType.None)
			{
				skinRenderer = Rendering.SkinRenderer.A(value);
				skinRenderer.A(this);
			}
			else
			{
				CurrentImage = null;
				UncheckedImage = null;
				CheckedImage = null;
				CheckedBlinkImage = null;
				UncheckedPressedImage = null;
				CheckedPressedImage = null;
				CheckedPressedBlinkImage = null;
				UncheckedHoverImage = null;
				CheckedHoverImage = null;
				CheckedHoverBlinkImage = null;
				UncheckedDisabledImage = null;
				CheckedDisabledImage = null;
				CheckedBlinkDisabledImage = null;
				OverlayImage = null;
				Region = null;
			}
			skinType = value;
			RefreshSkin();
		}

		public bool GetRenderAsLogic()
		{
			return renderAsLogic;
		}

		public void SetRenderAsLogic(bool value)
		{
			renderAsLogic = value;
		}

		public Color GetColor()
		{
			return highlightColor;
		}

		public void SetColor(Color value)
		{
			highlightColor = value;
			// The colour is only painted while the highlight is visible, so a repaint is needed
			// only then; the change hook is called either way.
			if (highlightVisible) Invalidate();
			OnHighlightChanged(EventArgs.Empty);
		}

		public bool GetVisible()
		{
			return highlightVisible;
		}

		public void SetVisible(bool value)
		{
			// Setting the current value again does nothing and causes no repaint.
			if (highlightVisible != value)
			{
				highlightVisible = value;
				Invalidate();
			}
		}

		public string GetToolTipText()
		{
			// Returns an empty string when no tooltip has been created yet.
			return (toolTip != null) ? toolTip.GetToolTip(this) : "";
		}

		public void SetToolTipText(string value)
		{
			// Each call replaces the tooltip. The new one is added to components, so it is
			// disposed with the control.
			if (toolTip != null) toolTip.Dispose();
			toolTip = new System.Windows.Forms.ToolTip(components);
			toolTip.SetToolTip(this, value);
		}

		public bool GetIsBlinking()
		{
			return IsBlinking;
		}

		public void SetIsBlinking(bool value)
		{
			// Turning blinking on gives a first toggle after 500 ms. Turning it off stops the
			// timer and calls OnBlinkTick directly, which forces BlinkPhase false and swaps any
			// shown blink image back right away.
			IsBlinking = value;
			if (IsBlinking)
			{
				blinkTimer.Change(500, 500);
			}
			else
			{
				blinkTimer.Change(Timeout.Infinite, 500);
				OnBlinkTick(null);
			}
		}

		public Bitmap GetCheckedImage()
		{
			return CheckedImage;
		}

		public void SetCheckedImage(Bitmap value)
		{
			// The value must not be null because its Size is read. Besides storing the image, this
			// sizes the control to the bitmap, builds the clickable Region from its non-magenta
			// pixels and allocates the fade buffers; for example, a 24x24 bitmap gives a 24x24
			// control and two 24x24 buffers.
			if (Checked) CurrentImage = value;
			CheckedImage = value;
			Size = value.Size;
			Region = BitmapTools.RegionFromTransparencyKey(value, Color.Magenta, ToggleState.Off);
			fadeToBuffer = new Bitmap(CheckedImage.Width, CheckedImage.Height, PixelFormat.Format32bppArgb);
			fadeFromBuffer = new Bitmap(CheckedImage.Width, CheckedImage.Height, PixelFormat.Format32bppArgb);
		}

		public Bitmap GetCheckedBlinkImage()
		{
			return CheckedBlinkImage;
		}

		public void SetCheckedBlinkImage(Bitmap value)
		{
			CheckedBlinkImage = value;
		}

		public Bitmap GetUncheckedImage()
		{
			return UncheckedImage;
		}

		public void SetUncheckedImage(Bitmap value)
		{
			// Becomes the current image only while unchecked. Unlike SetCheckedImage, this does
			// not resize the control or change its Region.
			if (!Checked) CurrentImage = value;
			UncheckedImage = value;
		}

		public Bitmap GetCheckedPressedImage()
		{
			return CheckedPressedImage;
		}

		public void SetCheckedPressedImage(Bitmap value)
		{
			CheckedPressedImage = value;
		}

		public Bitmap GetCheckedPressedBlinkImage()
		{
			return CheckedPressedBlinkImage;
		}

		public void SetCheckedPressedBlinkImage(Bitmap value)
		{
			CheckedPressedBlinkImage = value;
		}

		public Bitmap GetUncheckedPressedImage()
		{
			return UncheckedPressedImage;
		}

		public void SetUncheckedPressedImage(Bitmap value)
		{
			UncheckedPressedImage = value;
		}

		public Bitmap GetCheckedHoverImage()
		{
			return CheckedHoverImage;
		}

		public void SetCheckedHoverImage(Bitmap value)
		{
			CheckedHoverImage = value;
		}

		public Bitmap GetCheckedHoverBlinkImage()
		{
			return CheckedHoverBlinkImage;
		}

		public void SetCheckedHoverBlinkImage(Bitmap value)
		{
			CheckedHoverBlinkImage = value;
		}

		public Bitmap GetUncheckedHoverImage()
		{
			return UncheckedHoverImage;
		}

		public void SetUncheckedHoverImage(Bitmap value)
		{
			UncheckedHoverImage = value;
		}

		public Bitmap GetCheckedDisabledImage()
		{
			// When no disabled image was supplied, one is built once by cloning the checked image
			// and drawing a greyed version over it. It is then cached in the field and reused on
			// later calls.
			if (CheckedDisabledImage == null && CheckedImage != null)
			{
				CheckedDisabledImage = (Bitmap) CheckedImage.Clone();
				Graphics g = Graphics.FromImage(CheckedDisabledImage);
				ControlPaint.DrawImageDisabled(g, CheckedImage, 0, 0, Color.Transparent);
			}
			return CheckedDisabledImage;
		}

		public void SetCheckedDisabledImage(Bitmap value)
		{
			CheckedDisabledImage = value;
		}

		public Bitmap GetCheckedBlinkDisabledImage()
		{
			// Same lazy greyed copy as GetCheckedDisabledImage, here built from the checked blink
			// image.
			if (CheckedBlinkDisabledImage == null && CheckedBlinkImage != null)
			{
				CheckedBlinkDisabledImage = (Bitmap) CheckedBlinkImage.Clone();
				Graphics gX = Graphics.FromImage(CheckedBlinkDisabledImage);
				ControlPaint.DrawImageDisabled(gX, CheckedBlinkImage, 0, 0, Color.Transparent);
			}
			return CheckedBlinkDisabledImage;
		}

		public void SetCheckedBlinkDisabledImage(Bitmap value)
		{
			CheckedBlinkDisabledImage = value;
		}

		public Bitmap GetUncheckedDisabledImage()
		{
			// Same lazy greyed copy as GetCheckedDisabledImage, here built from the unchecked
			// image.
			if (UncheckedDisabledImage == null && UncheckedImage != null)
			{
				UncheckedDisabledImage = (Bitmap) UncheckedImage.Clone();
				Graphics gX = Graphics.FromImage(UncheckedDisabledImage);
				ControlPaint.DrawImageDisabled(gX, UncheckedImage, 0, 0, Color.Transparent);
			}
			return UncheckedDisabledImage;
		}

		public void SetUncheckedDisabledImage(Bitmap value)
		{
			UncheckedDisabledImage = value;
		}

		public Bitmap GetOverlayImage()
		{
			return OverlayImage;
		}

		public void SetOverlayImage(Bitmap value)
		{
			OverlayImage = value;
		}

		#endregion

		public void RefreshSkin()
		{
			Invalidate();
		}

		private void DrawControl(Graphics g)
		{
			Rectangle clip = ClientRectangle;
			// When RenderAsLogic is on and a Region exists, drawing is clipped to that Region,
			// intersected with any clip already set.
			if (RenderAsLogic && Region != null)
			{
				if (g.Clip == null)
					g.SetClip(Region, CombineMode.Replace);
				else
					g.SetClip(Region, CombineMode.Intersect);
			}
			// The crossfade runs only for the four normal-to-hover and hover-to-normal pairs.
			// Pressed, disabled and blink images fall through to the direct draw below.
			if ((CurrentImage == CheckedHoverImage && previousImage == CheckedImage) || (CurrentImage == UncheckedHoverImage && previousImage == UncheckedImage) || (CurrentImage == CheckedImage && previousImage == CheckedHoverImage) || (CurrentImage == UncheckedImage && previousImage == UncheckedHoverImage))
			{
				using (Brush solidBrushBackColor2 = new SolidBrush(BackColor))
				{
					g.FillRectangle(solidBrushBackColor2, clip);
				}


				// The outgoing frame is composed off-screen: the highlight fill when visible, then
				// previousImage.
				Graphics g2 = Graphics.FromImage(fadeFromBuffer);
				if (GetVisible())
				{
					using (Brush solidBrushBackBlendColor = new SolidBrush(highlightColor))
					{
						g2.FillRectangle(solidBrushBackBlendColor, clip);
					}
				}
				g2.DrawImage(previousImage, 0, 0);
				// This colour matrix scales only alpha. For example, FadeProgress 0.3 draws the
				// outgoing frame at 70% opacity and, with the second matrix, the incoming frame at
				// 30%.
				float[][] ptsAlphaFade =
					{
						new float[] { 1, 0, 0, 0, 0 },
						new float[] { 0, 1, 0, 0, 0 },
						new float[] { 0, 0, 1, 0, 0 },
						new float[] { 0, 0, 0, 1-FadeProgress, 0 },
						new float[] { 0, 0, 0, 0, 1 }
					};
				ColorMatrix clrAlphaFade = new ColorMatrix(ptsAlphaFade);
				ImageAttributes imgAlphaFade = new ImageAttributes();
				imgAlphaFade.SetColorMatrix(clrAlphaFade,
					ColorMatrixFlag.Default,
					ColorAdjustType.Bitmap);

				Graphics g3 = Graphics.FromImage(fadeToBuffer);
				if (GetVisible())
				{
					using (Brush solidBrushBackBlendColor2 = new SolidBrush(highlightColor))
					{
						g3.FillRectangle(solidBrushBackBlendColor2, clip);
					}
				}
				g3.DrawImage(CurrentImage, 0, 0);
				float[][] ptsAlphaFade2 = new float[][]
					{
						new float[] { 1, 0, 0, 0, 0 },
						new float[] { 0, 1, 0, 0, 0 },
						new float[] { 0, 0, 1, 0, 0 },
						new float[] { 0, 0, 0, FadeProgress, 0 },
						new float[] { 0, 0, 0, 0, 1 }
					};
				ColorMatrix clrAlphaFade2 = new ColorMatrix(ptsAlphaFade2);
				ImageAttributes imgAlphaFade2 = new ImageAttributes();
				imgAlphaFade2.SetColorMatrix(clrAlphaFade2,
					ColorMatrixFlag.Default,
					ColorAdjustType.Bitmap);

				// The outgoing frame is drawn first and the incoming one on top, over the
				// BackColor fill. At FadeProgress 1 only CurrentImage remains visible.
				g.DrawImage(fadeFromBuffer, new Rectangle(0, 0, previousImage.Width, previousImage.Height), 0, 0, previousImage.Width, previousImage.Height, GraphicsUnit.Pixel, imgAlphaFade);
				g.DrawImage(fadeToBuffer, new Rectangle(0, 0, CurrentImage.Width, CurrentImage.Height), 0, 0, CurrentImage.Width, CurrentImage.Height, GraphicsUnit.Pixel, imgAlphaFade2);
			}
			else
			{
				// The direct path draws no BackColor fill; with the Opaque style, transparent
				// pixels of the image show the highlight, or whatever was already on screen.
				if (GetVisible())
				{
					using (Brush solidBrushBackBlendColor = new SolidBrush(highlightColor))
					{
						g.FillRectangle(solidBrushBackBlendColor, clip);
					}
				}
				g.DrawImage(CurrentImage, 0, 0);
			}
		}

		/// <summary>
		/// OnPaint - overridden control rendering and painting of custom skin image
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The base painting runs except when RenderAsLogic is on outside design mode, and the
			// skin image is drawn over it.
			if (!RenderAsLogic || GetIsDesignMode())
			{
				base.OnPaint(e);
			}
			if (CurrentImage != null)
			{
				Graphics g = e.Graphics;
				DrawControl(g);
			}
		}

		/// <summary>
		/// HoveringBegin- State Changing to "OnMouseOver"
		/// </summary>
		private void HoveringBegin(MouseEventArgs e)
		{
			// When disabled, this switches to the disabled image. When enabled, it switches to the
			// hover image and fades in from the normal one; a fade that is already running keeps
			// its current progress instead of restarting. HoverTimer is started in every case.
			if (CurrentImage == null) return;

			if (!Enabled)
			{
				if (Checked && GetCheckedDisabledImage() != null && CurrentImage != GetCheckedDisabledImage())
				{
					CurrentImage = GetCheckedDisabledImage();
					Invalidate();
				}
				if (!Checked && GetUncheckedDisabledImage() != null && CurrentImage != GetUncheckedDisabledImage())
				{
					CurrentImage = GetUncheckedDisabledImage();
					Invalidate();
				}
			}
			else
			{
				if (Checked && GetCheckedHoverImage() != null && CurrentImage != GetCheckedHoverImage())
				{
					CurrentImage = GetCheckedHoverImage();
					previousImage = GetCheckedImage();
					if (!FadeTimer.Enabled)
					{
						FadeTimer.Interval = 50;
						FadeProgress = 0f;
						FadeTimer.Start();
					}
					Invalidate();
				}
				if (!Checked && GetUncheckedHoverImage() != null && CurrentImage != GetUncheckedHoverImage())
				{
					CurrentImage = GetUncheckedHoverImage();
					previousImage = GetUncheckedImage();
					if (!FadeTimer.Enabled)
					{
						FadeTimer.Interval = 50;
						FadeProgress = 0f;
						FadeTimer.Start();
					}
					Invalidate();
				}

			}
			HoverTimer.Interval = 50;
			HoverTimer.Start();
		}

		/// <summary>
		/// HoveringEnd- Changing State from OnMouseOver.. to Normal
		/// </summary>
		private void HoveringEnd()
		{
			// Acts only once per hover, guarded by isHovering. It reverses HoveringBegin by fading
			// from the hover image back to the normal one, then clears isHovering.
			if (CurrentImage == null) return;

			if (isHovering)
			{
				if (!Enabled)
				{
					if (Checked && GetCheckedDisabledImage() != null && CurrentImage != GetCheckedDisabledImage())
					{
						CurrentImage = GetCheckedDisabledImage();
						Invalidate();
					}
					if (!Checked && GetUncheckedDisabledImage() != null && CurrentImage != GetUncheckedDisabledImage())
					{
						CurrentImage = GetUncheckedDisabledImage();
						Invalidate();
					}
				}
				else
				{
					if (Checked && GetCheckedImage() != null && CurrentImage != GetCheckedImage())
					{
						CurrentImage = GetCheckedImage();
						previousImage = GetCheckedHoverImage();
						if (!FadeTimer.Enabled)
						{
							FadeTimer.Interval = 50;
							FadeProgress = 0f;
							FadeTimer.Start();
						}
						Invalidate();
					}
					if (!Checked && GetUncheckedImage() != null && CurrentImage != GetUncheckedImage())
					{
						CurrentImage = GetUncheckedImage();
						previousImage = GetUncheckedHoverImage();
						if (!FadeTimer.Enabled)
						{
							FadeTimer.Interval = 50;
							FadeProgress = 0f;
							FadeTimer.Start();
						}
						Invalidate();
					}
				}
				isHovering = false;
			}
		}

		/// <summary>
		/// OnMouseDown- Pushed State
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (CurrentImage == null)
			{
				base.OnMouseDown(e);
				return;
			}
			// A press on a fully transparent pixel returns without calling the base handler, so it
			// never reaches the checkbox logic. e.X and e.Y are used as bitmap coordinates.
			if (CurrentImage.GetPixel(e.X, e.Y).A == 0) return;

			if (e.Button == MouseButtons.Left && Enabled)
			{
				if (Checked && GetCheckedPressedImage() != null && CurrentImage != GetCheckedPressedImage())
				{
					CurrentImage = GetCheckedPressedImage();
					Invalidate();
				}
				if (!Checked && GetUncheckedPressedImage() != null && CurrentImage != GetUncheckedPressedImage())
				{
					CurrentImage = GetUncheckedPressedImage();
					Invalidate();
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// OnMouseMove- Hovering State
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (CurrentImage == null)
			{
				base.OnMouseMove(e);
				return;
			}
			// The first move onto an opaque pixel starts hovering; a move over a transparent pixel
			// returns before the base handler runs.
			if (ClientRectangle.Contains(e.X, e.Y))
			{
				Color c = CurrentImage.GetPixel(e.X, e.Y);
				if (c.A == 0) return;
				if (!isHovering)
				{
					isHovering = true;
					HoveringBegin(e);
				}
			}
			if (Enabled)
			{
				// Dragging with the left button shows the pressed image while inside the client
				// area and the normal image once outside. With no button held, the hover image is
				// set directly, without a fade.
				if (e.Button == MouseButtons.Left)
				{
					if (ClientRectangle.Contains(e.X, e.Y))
					{
						if (Checked && GetCheckedPressedImage() != null && CurrentImage != GetCheckedPressedImage())
						{
							CurrentImage = GetCheckedPressedImage();
							Invalidate();
						}
						if (!Checked && GetUncheckedPressedImage() != null && CurrentImage != GetUncheckedPressedImage())
						{
							CurrentImage = GetUncheckedPressedImage();
							Invalidate();
						}
					}
					else
					{
						if (Checked && GetCheckedImage() != null && CurrentImage != GetCheckedImage())
						{
							CurrentImage = GetCheckedImage();
							Invalidate();
						}
						if (!Checked && GetUncheckedImage() != null && CurrentImage != GetUncheckedImage())
						{
							CurrentImage = GetUncheckedImage();
							Invalidate();
						}
					}

				}
				else
				{
					if (ClientRectangle.Contains(e.X, e.Y))
					{
						if (Checked && GetCheckedHoverImage() != null && CurrentImage != GetCheckedHoverImage())
						{
							CurrentImage = GetCheckedHoverImage();
							Invalidate();
						}
						if (!Checked && GetUncheckedHoverImage() != null && CurrentImage != GetUncheckedHoverImage())
						{
							CurrentImage = GetUncheckedHoverImage();
							Invalidate();
						}
					}
				}
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// OnMouseUp- Mouse Over State or Normal State
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (CurrentImage == null)
			{
				base.OnMouseUp(e);
				return;
			}
			// A release outside the client area, or over a transparent pixel, returns without the
			// base handler running.
			if (ClientRectangle.Contains(e.X, e.Y))
			{
				Color c = CurrentImage.GetPixel(e.X, e.Y);
				if (c.A == 0) return;
			}
			else return;
			lastMouseEvent = e;
			if (Enabled && e.Button == MouseButtons.Left)
			{
				if (ClientRectangle.Contains(e.X, e.Y))
				{
					if (Checked && GetCheckedHoverImage() != null && CurrentImage != GetCheckedHoverImage())
					{
						CurrentImage = GetCheckedHoverImage();
						Invalidate();
					}
					if (!Checked && GetUncheckedHoverImage() != null && CurrentImage != GetUncheckedHoverImage())
					{
						CurrentImage = GetUncheckedHoverImage();
						Invalidate();
					}
				}
				else
				{
					if (Checked && GetCheckedImage() != null && CurrentImage != GetCheckedImage())
					{
						CurrentImage = GetCheckedImage();
						Invalidate();
					}
					if (!Checked && GetCheckedImage() != null && CurrentImage != GetCheckedImage())
					{
						CurrentImage = GetCheckedImage();
						Invalidate();
					}
				}
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// OnCheckedChanged- Set image to Normal
		/// </summary>
		protected override void OnCheckedChanged(EventArgs e)
		{
			// Chooses the normal or disabled image for the new state before the base raises its
			// event, so any hover or pressed image is dropped.
			if (!Enabled)
			{
				if (Checked)
				{
					CurrentImage = GetCheckedDisabledImage();
				}
				else
				{
					CurrentImage = GetUncheckedDisabledImage();
				}
			}
			else
			{
				if (Checked)
				{
					CurrentImage = CheckedImage;
				}
				else
				{
					CurrentImage = UncheckedImage;
				}
			}
			base.OnCheckedChanged(e);
		}

		/// <summary>
		/// OnEnabledChanged- Set Normal State Disabled if non Null
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			if (CurrentImage == null)
			{
				base.OnEnabledChanged(e);
				return;
			}
			// When disabling, the cached or lazily built disabled image is shown if one exists.
			// Otherwise a bitmap the size of CurrentImage is drawn greyed on magenta and stored,
			// and CurrentImage is not changed in this call.
			if (!Enabled)
			{
				if (Checked)
				{
					if (GetCheckedDisabledImage() != null) CurrentImage = GetCheckedDisabledImage();
					else
					{
						CheckedDisabledImage = new Bitmap(CurrentImage.Width, CurrentImage.Height);
						Graphics g = Graphics.FromImage(CheckedDisabledImage);
						ControlPaint.DrawImageDisabled(g, CheckedImage, 0, 0, Color.Magenta);
					}
				}
				else
				{
					if (GetCheckedDisabledImage() != null) CurrentImage = GetUncheckedDisabledImage();
					else
					{
						UncheckedDisabledImage = new Bitmap(CurrentImage.Width, CurrentImage.Height);
						Graphics ga = Graphics.FromImage(UncheckedDisabledImage);
						ControlPaint.DrawImageDisabled(ga, UncheckedImage, 0, 0, Color.Magenta);
					}
				}
			}
			else
			{
				// Re-enabling always returns to the normal image for the current checked state.
				if (Checked)
				{
					CurrentImage = GetCheckedImage();
				}
				else
				{
					CurrentImage = GetUncheckedImage();
				}
			}
			base.OnEnabledChanged(e);
		}

		/// <summary>
		/// OnHighlightChanged - occurs any time the highlight color is set
		/// </summary>
		public virtual void OnHighlightChanged(EventArgs e)
		{
		}

		/// <summary>
		/// Routes the interface's colour-change notification to the overridable hook.
		/// </summary>
		void global::Appearance.IColorToggle.OnColorChanged(EventArgs e)
		{
			OnHighlightChanged(e);
		}

		/// <summary>
		/// A 50 ms poll that ends hovering when no mouse-leave reaches the control. It takes the
		/// control's screen origin, offset by the parent's position under RenderAsLogic, and checks
		/// the cursor against it. For example, with origin (100,200) and a 32x32 control, cursor
		/// (131,215) stays inside but (132,215) ends the hover.
		/// </summary>
		private void MouseLeaveFix(object sender, EventArgs e)
		{
			if (HoverTimer == null) return;
			try
			{
				HoverTimer.Stop();
				HoverTimer.Enabled = false;
				Point ap = PointToScreen(new Point(0, 0));
				if (RenderAsLogic)
					ap.Offset(GetParent().Left, GetParent().Top);
				Point bp = MousePosition;
				if (bp.X < ap.X || bp.Y < ap.Y ||
					bp.X >= (ap.X + Width) || bp.Y >= (ap.Y + Height))
				{
					HoveringEnd();
					HoverTimer.Stop();
					return;
				}

				// The cursor is inside the bounds, so it is checked against the bitmap's alpha; a
				// transparent pixel also ends the hover.
				if (CurrentImage.GetPixel(bp.X - ap.X, bp.Y - ap.Y).A == 0)
				{
					HoveringEnd();
					HoverTimer.Stop();
					return;
				}
			}
			catch (Exception Ex) { if (HoverTimer != null) throw Ex; }
			// The poll re-arms itself after every check that keeps the hover alive.
			if (HoverTimer != null) HoverTimer.Start();
		}

		public System.Windows.Forms.MouseEventArgs GetMouseEvent()
		{
			return lastMouseEvent;
		}

		public void OnBlinkTick(object stateInfo)
		{
			// Timer callbacks re-post themselves to the UI thread through BeginInvoke. An
			// InvalidOperationException is swallowed in case the handle goes away between the
			// check and the call.
			if (InvokeRequired)
			{
				try
				{
					if (IsHandleCreated && !IsDisposed)
						BeginInvoke(new System.Threading.TimerCallback(OnBlinkTick), stateInfo);
				}
				catch (InvalidOperationException) { }
				return;
			}
			// With blinking off the phase is forced false, so the branch below restores the normal
			// images.
			if (!IsBlinking)
			{
				BlinkPhase = false;
			}
			else
			{
				BlinkPhase = !BlinkPhase;
			}
			// The ifs run in sequence against the updated CurrentImage. Only checked states have
			// blink variants, so unchecked images are never swapped. Disabled images are compared
			// by field, not through the lazy getter.
			if (BlinkPhase)
			{
				if (CurrentImage == CheckedImage)
				{
					CurrentImage = CheckedBlinkImage;
				}
				if (CurrentImage == CheckedPressedImage)
				{
					CurrentImage = CheckedPressedBlinkImage;
				}
				if (CurrentImage == CheckedHoverImage)
				{
					CurrentImage = CheckedHoverBlinkImage;
				}
				if (CurrentImage == CheckedDisabledImage)
				{
					CurrentImage = CheckedBlinkDisabledImage;
				}
			}
			else
			{
				if (CurrentImage == CheckedBlinkImage)
				{
					CurrentImage = CheckedImage;
				}
				if (CurrentImage == CheckedPressedBlinkImage)
				{
					CurrentImage = CheckedPressedImage;
				}
				if (CurrentImage == CheckedHoverBlinkImage)
				{
					CurrentImage = CheckedHoverImage;
				}
				if (CurrentImage == CheckedBlinkDisabledImage)
				{
					CurrentImage = CheckedDisabledImage;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Each 50 ms tick adds 0.1, so a fade takes about ten ticks, roughly 500 ms. Float sums of
		/// 0.1 can land slightly above 1, and the clamp is what lets the equality test below stop
		/// the timer.
		/// </summary>
		private void OnFadeTick(object sender, EventArgs e)
		{
			FadeProgress += 0.1f;
			if (FadeProgress > 1)
				FadeProgress = 1;
			Invalidate();
			if (FadeProgress == 1)
			{
				FadeTimer.Stop();
				FadeTimer.Enabled = false;
			}
		}
	}
}
