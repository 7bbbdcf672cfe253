/*
 * A label whose text colour comes only from its own colour properties: when idle it shows
 * IdleColor, and while Blinking is true a thread-pool timer fires every 500 ms and OnBlinkTick
 * moves to the UI thread to swap between BlinkColor and BlinkAltColor. Setting Blinking starts or
 * stops the timer, sets the colour at once and raises BlinkStateChanged when the value changes.
 * ShowBorder adds a 1-pixel frame in the current colour. The skin members record a skin type and
 * repaint.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SkinnedControls
{
	/// <summary>
	/// Skinnable label that can blink between two colors.
	/// </summary>
	[Author("Lee Carter")]
	public class BlinkingSkinLabel: AllaVik.LogicControls.LogicLabel, global::Contracts.ISkinnable
	{
		#region Events

		/// <summary>
		/// The add and remove accessors are marked Synchronized, so subscribing and unsubscribing
		/// lock on this instance.
		/// </summary>
		private EventHandler blinkStateChanged;
		public event EventHandler BlinkStateChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				blinkStateChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				blinkStateChanged -= value;
			}
		}

		#endregion

		#region Private members
		private Color pressedColor = Color.Red;
		private Color unPressedColor = Color.Black;
		private bool isPressed = false;

		private bool isUnderlined = false;
        
		private Color borderColor = Color.Gray;
		
		private bool isBlinking = true;
		private AllaVik.Skins.SkinType skinType = AllaVik.Skins.SkinType.None;
		private global::Rendering.SkinRenderer skinElement=null;
		private bool _UseParentColor=false;
		private System.Threading.Timer blinker = null;
		#endregion

		public BlinkingSkinLabel()
		{
			// The public ForeColor setter discards values, so the starting colour is written
			// through base.
			base.ForeColor = this.IdleColor;
			// A due time of Infinite creates the timer stopped; no tick arrives until Blinking is
			// set to true.
			blinker = new System.Threading.Timer(new TimerCallback(OnBlinkTick),null,Timeout.Infinite, 500);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && blinker != null)
				blinker.Dispose();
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
			if(value!=AllaVik.Skins.SkinType.None)
			{
				// For SkinType.None no renderer is fetched, and the earlier one stays in
				// skinElement.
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

		public virtual bool AllowBlink
		{
			get
			{
				return isBlinking;
			}
			set
			{
				isBlinking = value;
			}
		}

		/// <summary>
		/// Assignments to ForeColor are discarded; the text colour changes only where this class
		/// writes base.ForeColor.
		/// </summary>
		public override Color ForeColor
		{
			get{return base.ForeColor;}
			set{}
		}

		public Color BlinkColor
		{
			get
			{
				return pressedColor;
			}
			set
			{
				pressedColor = value;
			}
		}

		public Color BlinkAltColor
		{
			get
			{
				return unPressedColor;
			}
			set
			{
				unPressedColor = value;
			}
		}

		public Color IdleColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;	
				// While blinking, only the stored colour changes; it becomes visible when blinking
				// stops.
				if(!this.Blinking)
				{
					base.ForeColor = borderColor;
				}
			}
		}

		public bool ShowBorder
		{
			get
			{
				return isUnderlined;
			}
			set
			{
				isUnderlined = value;
				this.Invalidate();
			}
		}

		public bool Blinking
		{
			get
			{
				return isPressed;
			}
			set
			{
				// When AllowBlink is false, assignments are ignored and the current state stays.
				if(!isBlinking)
					return;

				bool oldValue = isPressed;
				isPressed = value;
				
				if(!this.Blinking)
				{
					base.ForeColor = borderColor;
					this.ShowBorder = false;
					// Stopping restores the idle colour, hides the border (which repaints) and
					// halts the timer. Starting shows BlinkColor at once, and the first tick 500
					// ms later switches to BlinkAltColor.
					blinker.Change(Timeout.Infinite, 500);
				}
				else
				{
					base.ForeColor = this.BlinkColor;
					blinker.Change(500, 500);
				}

				// The event fires only on an actual change. Setting true again restarts the 500 ms
				// phase but raises nothing.
				if (oldValue != value ||  (oldValue != true && value != false))
					this.OnBlinkStateChanged(new EventArgs());
			}
		}

		/// <summary>
		/// Runs on a thread pool thread every 500 ms and swaps between the two blink colours; it
		/// sets ForeColor on the control's UI thread.
		/// </summary>
		public  void OnBlinkTick(object stateInfo) 
		{
			// The timer calls in on a pool thread, so the call is queued onto the UI thread.
			// BeginInvoke throws InvalidOperationException when the control has no handle, and
			// that tick is dropped.
			if(this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(new TimerCallback(OnBlinkTick), stateInfo);
				}
				catch(InvalidOperationException)
				{
				}
				return;
			}
			if(this.Blinking)
			{
				// Any colour other than BlinkColor, such as the idle colour, turns into
				// BlinkColor.
				if(base.ForeColor == this.BlinkColor)
					base.ForeColor = this.BlinkAltColor;
				else
					base.ForeColor = this.BlinkColor;
				
			}
			else
			{
				// A tick that arrives after blinking stopped resets the text to the idle colour.
				base.ForeColor = this.IdleColor;
			}
		}
		#region Event methods

		public virtual void OnBlinkStateChanged(EventArgs e) 
		{
			if (blinkStateChanged != null)
				blinkStateChanged(this, e);
		}
		
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if(isUnderlined)
			{
				Graphics G = e.Graphics;
				using(Brush br = new SolidBrush(base.ForeColor))
				{
				using(Pen p = new Pen(br, 1))
				{
					// DrawRectangle covers width + 1 pixels, so subtracting 1 keeps the right and
					// bottom edges inside the control. The border uses ForeColor, so it blinks
					// with the text.
					G.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
				}
				}
			}
		}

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
		public void RefreshSkin()
		{
			this.Invalidate();
		}
	}
}
