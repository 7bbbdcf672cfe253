/*
 * Draws a slider from skin bitmaps and turns mouse positions into a clamped integer value. SetSkin
 * loads or clears the bitmaps, and then RefreshSkin works out the thumb travel rectangle from the
 * control size less the thumb size. The mouse handlers map pointer coordinates through that
 * rectangle into Value, and OnPaint maps Value back through it to place the thumb. Both bounds
 * start at 0, so Maximum must be set before Value, or the value is clamped to 0.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using AllaVik.LogicControls;

namespace SkinnedControls
{		
	/// <summary>
	/// Skinned slider control.
	/// </summary>
	[Author("Alex Moreno")]
	public class SliderControl : LogicControl, Contracts.ISkinnable
	{								
		#region Private variables

		/// <summary>
		/// The skin reader fills these in SetSkin, and they are cleared when the skin is None.
		/// OnPaint draws only when BackdropBitmap is set, and draws the thumb only when ThumbBitmap
		/// is set too.
		/// </summary>
		protected Bitmap BaseBitmap = null;
		protected Bitmap ThumbBitmap = null;		
		protected Bitmap DisabledBitmap = null;
		protected Bitmap BackdropBitmap = null;	

		/// <summary>
		/// True between a press and a release, so OnMouseMove changes the value only while
		/// dragging.
		/// </summary>
		private bool isDown = false; 
		private int val = 0; 
		private int minVal = 0;
		private int maxVal = 0;
		private Orientation orientation = Orientation.Vertical;
		/// <summary>
		/// RefreshSkin sets this thumb travel area. The mouse mapping and the thumb placement both
		/// divide by its width or height, so RefreshSkin needs to run once the thumb bitmap and the
		/// final size are known.
		/// </summary>
		private Rectangle backgroundBitmapVisualReference = Rectangle.Empty;		
		private System.Windows.Forms.ToolTip toolTip1 =null;		
		private bool disposed=false;
		private AllaVik.Skins.SkinType skinType = AllaVik.Skins.SkinType.None;						
		private Rendering.SkinRenderer skinReader = null;
		private bool renderAsLogic = false;
		private System.ComponentModel.IContainer components;

		#endregion

		#region EventHandler

		/// <summary>
		/// Raised when the value changes.
		/// </summary>
		public event EventHandler ValueChanged;	
	
		#endregion		
		
		#region Construction
		
		public SliderControl()
		{
			// With Opaque set, the background is not erased before OnPaint runs.
			SetStyle(ControlStyles.Opaque, true);															

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();			
		}
		
		#endregion				

		#region Properties

		[Browsable(false)]
		public bool DesignMode{get{return base.DesignMode;}}
		
		/// <summary>
		/// Skin Type
		/// </summary>	
		public AllaVik.Skins.SkinType Skin
		{										
			get{return this.skinType;}			
		}

		public void SetSkin(AllaVik.Skins.SkinType value)
		{			
			// A real skin asks the skin reader to configure this control. None drops all four
			// bitmaps and the window region, which sends OnPaint to the base painting.
			if (value != AllaVik.Skins.SkinType.None)
			{
				skinReader = Rendering.SkinRenderer.GetSkinReader(value);	
				skinReader.ReadAndConfigureTrackbar(this);
			}
			else
			{
				BaseBitmap = null;
				ThumbBitmap = null;
				DisabledBitmap = null;
				BackdropBitmap = null;

				this.Region = null;						
			}
             
			skinType = value;

			// Recomputes the thumb travel area for the new thumb and repaints. With no thumb
			// bitmap, the previous area is kept.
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
				
		/// <summary>
		/// Gets or sets the tool tip text.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				if (toolTip1!=null)
					return toolTip1.GetToolTip(this);			
				else
					return "";			
			}
			// Each set disposes the previous tooltip and creates a new one inside components, so
			// disposing the container releases it.
			set
			{				
				if (toolTip1!=null)
					toolTip1.Dispose();

				toolTip1 = new System.Windows.Forms.ToolTip(components);
				toolTip1.SetToolTip(this,value);
			}
		}

		public int Value
		{
			get{return val;}
			set
			{
				// The minimum is applied first and the maximum last, so if Minimum exceeds Maximum
				// the result is Maximum. With 10 and 5, setting 7 gives 5. ValueChanged fires on
				// every set, even when the value is unchanged.
				this.val = value;

				if (this.val<minVal)
					this.val = minVal;

				if (this.val>maxVal)
					this.val = maxVal;
					
				RaiseValueChanged(new EventArgs());
			}
		}

		public int Maximum
		{
			get{return maxVal;}
			set
			{
				maxVal = value;
				
				// Lowering the maximum below the current value pulls Value down through its
				// setter, which raises ValueChanged.
				if (this.Value>maxVal)
					this.Value = maxVal;
			}
		}

		public int Minimum
		{
			get{return minVal;}
			set
			{
				minVal = value;
				
				if (this.Value<minVal)
					this.Value = minVal;
			}
		}

		public Orientation Orientation
		{
			get{return orientation;}
			set{orientation = value;}
		}

		#region Images		
		
		/// <summary>
		/// Normal state backgraund image
		/// </summary>
		public Bitmap BackgroundImage
		{
			get{return BaseBitmap;}			
		}

		/// <summary>
		/// Normal state fore image
		/// </summary>
		public Bitmap SliderImage
		{
			get{return ThumbBitmap;}			
		}

		public Bitmap Disabled
		{
			get
			{
				// The grayed copy is built once from BaseBitmap and cached, so a later BaseBitmap
				// change shows only after DisabledBitmap is reset through the setter.
				if (DisabledBitmap==null)
					if (BaseBitmap!=null) 
					{
						DisabledBitmap = (Bitmap)BaseBitmap.Clone();
						
						Graphics g = Graphics.FromImage(DisabledBitmap);
						ControlPaint.DrawImageDisabled(g,BaseBitmap,0,0,Color.Transparent);
					}				

				return DisabledBitmap;
			}
			set {DisabledBitmap = value;}
		}
			
		#endregion
		
		/// <summary>
		/// Raises the ValueChanged event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs" /> that contains the event data.</param>
		protected virtual void RaiseValueChanged(EventArgs e)
		{
           if (this.ValueChanged != null)
				ValueChanged(this,e);
		}
		
		#endregion	
		
		#region FrameWork UserControl overrides
		
		protected override void NotifyInvalidate(System.Drawing.Rectangle invalidatedArea) 
		{	
			base.NotifyInvalidate (invalidatedArea);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{									
			if (!base.Enabled)
				return;		
			
			this.isDown = true;
			int val = 0;

			// Vertical puts 0 at the bottom and Maximum at the top. With the area at 0,0, height
			// 200, Maximum 100 and e.Y 50, the result is 100/200*(200-50) = 75. Horizontal works
			// out to Maximum*e.X/width: with width 200 and e.X 50, it is 100-0.5*150 = 25.
			if (this.Orientation == Orientation.Vertical)
				val = (int)((float)this.Maximum/(backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)*((backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)-(e.Y-backgroundBitmapVisualReference.Y)));
			else
				val = (int)(this.Maximum-((float)this.Maximum/(backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)*((backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)-(e.X-backgroundBitmapVisualReference.X))));

			// Points outside the travel area give values outside the range, which are clamped here
			// before Value applies its own clamp.
			this.Value = val<this.Minimum?this.Minimum:val>this.Maximum?this.Maximum:val;

			// When RenderAsLogic is set, the repaint goes through NotifyInvalidate for the whole
			// client area instead of Invalidate.
			if (!RenderAsLogic)
				this.Invalidate();
			else
				NotifyInvalidate(this.ClientRectangle);							

			base.OnMouseDown (e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{												
			if (!base.Enabled)
				return;		

			if (isDown) 
			{
				int val = 0;
				
				// Same mapping as OnMouseDown, applied on each move while the button is held.
				if (this.Orientation == Orientation.Vertical)
					val = (int)((float)this.Maximum/(backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)*((backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)-(e.Y-backgroundBitmapVisualReference.Y)));
				else
					val = (int)(this.Maximum-((float)this.Maximum/(backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)*((backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)-(e.X-backgroundBitmapVisualReference.X))));
				
				this.Value = val<this.Minimum?this.Minimum:val>this.Maximum?this.Maximum:val;
				
				if (!RenderAsLogic)
					this.Invalidate();
				else
					NotifyInvalidate(this.ClientRectangle);			
			}
						
			base.OnMouseMove (e);
		}
			
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Release ends the drag and sets the value once more from the release point.
			this.isDown = false;

			int val = 0;

			if (this.Orientation==Orientation.Vertical)
				val = (int)((float)this.Maximum/(backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)*((backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)-(e.Y-backgroundBitmapVisualReference.Y)));
			else
				val = (int)(this.Maximum-((float)this.Maximum/(backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)*((backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)-(e.X-backgroundBitmapVisualReference.X))));
			
			this.Value = val<this.Minimum?this.Minimum:val>this.Maximum?this.Maximum:val;
			
			if (!RenderAsLogic)
				this.Invalidate();
			else
				NotifyInvalidate(this.ClientRectangle);			
				
			base.OnMouseUp (e);
		}				

		private void InitializeComponent()
		{
			if (disposed) return;

			components = new System.ComponentModel.Container();
			toolTip1 = null;			
		}

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{			
			// Marks the control so that InitializeComponent does nothing afterwards.
			this.disposed = true;	
			
			if (toolTip1 != null)
				toolTip1.RemoveAll();

			if( components != null )
				components.Dispose();
			
			base.Dispose( disposing );
		}		
		
		protected override void OnPaint (PaintEventArgs e)
		{			
			// Design-time drawing fills the back color and draws a diagonal line, then falls
			// through, so a backdrop bitmap is still drawn over it.
			if (DesignMode)
			{
				Graphics g = e.Graphics;

				if (RenderAsLogic && (this.Region!=null))
				{					
					// Clip drawing to the control's region.

					if (g.Clip==null)
						g.SetClip(this.Region,CombineMode.Replace);
					else
						g.SetClip(this.Region,CombineMode.Intersect);
				}
				
				using (SolidBrush brush = new SolidBrush(this.BackColor))
				{
					g.FillRectangle(brush,0,0,this.Width,this.Height);
				}

				using (SolidBrush brush = new SolidBrush(this.ForeColor)) 
				{
					using(Pen p = new Pen(brush,1f))
					{
						g.DrawLine(p, 0, 0, this.Width,this.Height);
					}
				}												
			}

			// Skinned drawing returns without calling base.OnPaint. The base painting runs only
			// when there is no backdrop.
			if (BackdropBitmap!=null)
			{
				this.SuspendLayout();

				Graphics g = e.Graphics;					

				// The backdrop is centered across the slider: horizontally for a vertical slider,
				// and vertically for a horizontal one.
				if (this.Orientation==Orientation.Vertical)
					g.DrawImage(BackdropBitmap,this.Width/2-BackdropBitmap.Width/2,0);
				else
					g.DrawImage(BackdropBitmap,0,this.Height/2-BackdropBitmap.Height/2);
				
				if(ThumbBitmap!=null) 
				{
					int x = 0;
					int y = 0;

					if (this.Orientation==Orientation.Vertical) 
					{
						x = backgroundBitmapVisualReference.X;
						// This is the inverse of the mouse mapping, and Math.Max keeps a zero
						// Maximum from dividing by zero. Height 200, Maximum 100 and Value 75 give
						// y = 200 - 2*75 = 50.
						y = (int)((float)((float)(backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)-(((float)(backgroundBitmapVisualReference.Height-backgroundBitmapVisualReference.Y)/(float)Math.Max(this.Maximum,1)))*this.Value));
					}
					else 
					{
						y = backgroundBitmapVisualReference.Y;
						// Width 200, Maximum 100 and Value 25 give x = 2*25 = 50.
						x = (int)((float)((float)(backgroundBitmapVisualReference.Width-backgroundBitmapVisualReference.X)/(float)Math.Max(this.Maximum,1))*this.Value);
					}
					
					g.DrawImage(ThumbBitmap,x,y);				
				}

				this.ResumeLayout(false);
			
				return;
			}	

			base.OnPaint(e);
		}
		#endregion

		#region Skin Management

		public void RefreshSkin()
		{
			// The thumb travels over the control less its own size.
			if (ThumbBitmap!=null)
			{
				// Subtracting the thumb size keeps the thumb inside the control. At Value equal to
				// Maximum the vertical thumb's top sits at 0, and at 0 it sits at Height minus the
				// thumb height.
				if (this.Orientation==Orientation.Vertical)
					backgroundBitmapVisualReference = new Rectangle(0,0,this.Width,this.Height-ThumbBitmap.Height);
				else
					backgroundBitmapVisualReference = new Rectangle(0,0,this.Width-ThumbBitmap.Width,this.Height);
			}
			this.Invalidate();
		}
		
		#endregion
	}
}
