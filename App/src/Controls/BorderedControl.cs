using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using App.Bands;
using d;
using G;
using j;

namespace App.Controls
{
	/// <summary>
	/// Represents a control with a selectable border style.
	/// </summary>
	[ToolboxItem(false)]
	public class BorderedControl : Control
	{
		//fields
		private PropertyChangedHandler6 propertyChanged;
		
		///<summary>
		///Occurs when the value of a property has changed.
		///</summary> 
		public event PropertyChangedHandler6 PropertyChanged
		{
			// Synchronized locks on the instance, so concurrent add and remove calls do not lose
			// handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { propertyChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { propertyChanged -= value; }
		}
		
		//Fields
		private AppearanceSettings borderStyle = AppearanceSettings.None;
		
		/// <summary>
		/// Initializes a new instance of the <b>BorderedControl</b> class.
		/// </summary>
		public BorderedControl()
		{
			borderStyle = AppearanceSettings.None;
		}

		/// <summary>
		/// Raises the Paint event
		/// </summary>
		/// <param name="pe">A PaintEventArgs object</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
		}

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="property">The property that has changed.</param>
		protected virtual void RaisePropertyChanged(ControlProperty property)
		{
			if(propertyChanged != null)
			{
				propertyChanged(this, property);
			}
			// Every property change repaints the control.
			Invalidate();
		}

		/// <summary>
		/// Applies the border style to the window of the <b>BorderedControl</b>.
		/// </summary>
		/// <param name="borderStyle">The value to change to.</param>
		protected virtual void ApplyBorderStyle(AppearanceSettings borderStyle)
		{
			// Reading Handle creates the window if it does not exist yet. The border is set on the
			// native window.
			GdiNative.SetNCBorderStyle(Handle, borderStyle);
		}
		
		/// <summary>
		/// Gets or sets the border style of the <b>BorderedControl</b>.
		/// </summary>
		public virtual AppearanceSettings BorderStyle
		{
			get { return GetBorderStyle(); }
			set { SetBorderStyle(value); }
		}

		/// <summary>
		/// Gets the border style (the accessor subclasses override; BorderStyle calls it).
		/// </summary>
		public virtual AppearanceSettings GetBorderStyle()
		{
			return borderStyle;
		}

		/// <summary>
		/// Sets the border style (the accessor subclasses override; BorderStyle calls it).
		/// </summary>
		public virtual void SetBorderStyle(AppearanceSettings value)
		{
			if(borderStyle != value)
			{
				borderStyle = value;
				// The border is applied before the event is raised, so handlers see the new
				// frame.
				ApplyBorderStyle(value);
				RaisePropertyChanged(ControlProperty.BorderStyle);
			}
		}

		/// <summary>Width in pixels of the border (BorderWidth).</summary>
		public virtual int GetBorderWidth()
		{
			return BorderWidth;
		}

		/// <summary>Inset in pixels of the client area from the border (BorderInset).</summary>
		public virtual int GetBorderInset()
		{
			return BorderInset;
		}

		internal int BorderWidth
		{
			// Width and inset share one mapping from the border style.
			get { return this.InternalTranslateBorderStyle(); }
		}

		internal int BorderInset
		{
			get { return this.InternalTranslateBorderStyle(); }
		}

		/// <summary> 
		/// Suspends redrawing of the control. 
		/// </summary>
		public void ClearFrameState()
		{
			// Redrawing stays off until RefreshFrame is called, so calls must be paired.
			GdiNative.SendMessage(Handle, WindowMessages.WM_SETREDRAW, 0, 0);
		}

		/// <summary>
		/// Resumes redrawing of the control and repaints it. 
		/// </summary>
		public void RefreshFrame()
		{
			GdiNative.SendMessage(Handle, WindowMessages.WM_SETREDRAW, 1, 0);

			NativeRect rect = new NativeRect();
			GdiNative.GetClientRect(Handle, ref rect);
			
			// Invalidates the client area and all children and erases it immediately, instead of
			// waiting for the next paint.
			GdiNative.RedrawWindow(Handle, ref rect, IntPtr.Zero, WindowPosFlags.Invalidate | WindowPosFlags.AllChildren | WindowPosFlags.EraseNow);
		}
		
		public bool IsEffectivelyEnabled()
		{
			Control control = this;
			// Walks up to the top-level control. Any disabled or hidden ancestor makes the result
			// false.
			while(control != null)
			{
				if(!control.Enabled || !control.Visible)
				{
					return false;
				}
				control = control.Parent;
			}
			return true;
		}
		
		/// <summary>
		/// Maps a border style to pixels, for example Raised to 5 and Fixed3D to 2. Unlisted
		/// styles, including None, give 0.
		/// </summary>
		private int InternalTranslateBorderStyle()
		{
			if(borderStyle == AppearanceSettings.Fixed)
			{
				return 1;
			}
			else if(borderStyle == AppearanceSettings.FixedSingle)
			{
				return 1;
			}
			else if(borderStyle == AppearanceSettings.Fixed3D)
			{
				return 2;
			}
			else if(borderStyle == AppearanceSettings.FixedDouble)
			{
				return 3;
			}
			else if(borderStyle == AppearanceSettings.Sunken)
			{
				return 3;
			}
			else if(borderStyle == AppearanceSettings.Raised)
			{
				return 5;
			}
			return 0;
		}
	}
}
