/*
 * Builds a plain Control that can be painted by a host instead of acting as its own child window.
 * While m_bRenderAsLogic holds, the host is kept in m_parent and visibility in m_bVisible. Every
 * visual change is routed through NotifyInvalidate and OnInvalidated into an Invalidate of the
 * host over this control's Bounds, and the host drives input through the OnSet methods. Assigning
 * a real Parent switches the control back to ordinary window behaviour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rendering;
using SkinnedControls;

namespace AllaVik.LogicControls
{
	///<summary>Represents an Logic Windows control with its support routines.</summary>
	///<remarks>
	/// <p>The ability to create a logic control is important for situations where many controls need to be added onto the form 
	/// </p>
	/// </remarks>
	[AuthorAttribute("Jordan Sample")]
	public class LogicControl : Control, IHostedControl
	{
		private bool m_bRenderAsLogic = true;
		/// <summary>
		/// Obtains or sets a value indicating if the control must be drawn as logic
		/// </summary>
		[CategoryAttribute("Behavior")]
		[DefaultValueAttribute(true)]
		public bool RenderAsLogic
		{
			set { m_bRenderAsLogic = value; }
			get { return m_bRenderAsLogic; }
		}

		private Control m_parent = null;

		/// <summary>
		/// Construtor
		/// </summary>
		public LogicControl()
		{
			// Lets BackColor take a transparent colour, which a plain Control rejects without this
			// style.
			SetStyle(ControlStyles.SupportsTransparentBackColor,true);
		}

		
		private bool m_bVisible = true;

		/// <summary>
		/// Gets/Sets if the control is visible or not
		/// </summary>
		new public bool Visible
		{
			get
			{
				if(!m_bRenderAsLogic)
					return base.Visible;
				else
					return m_bVisible;
			}
			set
			{
				// The base setter reaches SetVisibleCore, which in logic mode only updates
				// m_bVisible; this assignment repeats it.
				base.Visible = value;
				m_bVisible = value;
			}
		}

		#region IHostedControl Members

		/// <summary>
		/// Unlike the Button, CheckBox and Label versions, these call the virtual handlers, so
		/// overrides in subclasses of LogicControl see input routed in by the host.
		/// </summary>
		public void OnSetMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		public void OnSetMouseUp(MouseEventArgs e)
		{
			OnMouseUp (e);
		}

		public void OnSetMouseMove(MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		public void OnSetClick(EventArgs e)
		{
			OnClick (e);
		}

		public void OnSetDoubleClick(EventArgs e)
		{
			OnDoubleClick (e);
		}

		private Cursor m_cursorOnMouseDown = null;
		[CategoryAttribute("Appearance")]
		[DefaultValueAttribute(null)]
		public Cursor CursorMouseDown
		{
			get
			{
				return m_cursorOnMouseDown;
			}
			set
			{
				m_cursorOnMouseDown = value;
			}
		}

		#endregion

		#region IHostedControl Members

		/// <summary>
		/// Logic mode only records the host; otherwise the control is nested as a real child, which
		/// OnParentChanged then notices.
		/// </summary>
		public void SetParent(Control c)
		{
			if(m_bRenderAsLogic)
				m_parent = c;
			else
				base.Parent = c;
		}

		/// <summary>
		/// Returns whichever parent slot the current mode uses.
		/// </summary>
		public Control GetParent()
		{
			if(m_bRenderAsLogic)
				return m_parent;
			return base.Parent;
		}

		#endregion

		#region Overriden Functions
		/// <summary>
		/// In logic mode the window's shown state is left alone and only m_bVisible changes.
		/// </summary>
		override protected void SetVisibleCore(bool value)
		{
			if(m_bRenderAsLogic)
				m_bVisible = value;
			else
				base.SetVisibleCore (value);

			// Runs even without a host, in which case OnInvalidated forwards nothing; with a host,
			// both showing and hiding get the area repainted.
			NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnBackgroundImageChanged(EventArgs e)
		{
			base.OnBackgroundImageChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnInvalidated(InvalidateEventArgs e)
		{
			base.OnInvalidated (e);
			// Every NotifyInvalidate ends here and becomes a host repaint of the full Bounds: a
			// control at (0,100) sized 200x50 invalidates host area (0,100,200,50), whatever
			// e.InvalidRect was.
			if(m_bRenderAsLogic && m_parent != null)
				m_parent.Invalidate(this.Bounds);
		}

		override protected void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnStyleChanged(EventArgs e)
		{
			base.OnStyleChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		override protected void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}

		/// <summary>
		/// A control placed straight in a window's Controls is an ordinary child window: only
		/// SetParent makes it a logic control that its host draws.
		/// </summary>
		override protected void OnParentChanged(EventArgs e)
		{
			// Tested before base so ParentChanged subscribers see the mode already switched;
			// clearing the Parent later leaves logic mode off.
			if(base.Parent != null)
				m_bRenderAsLogic = false;
			base.OnParentChanged (e);
		}

		override protected void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if(m_bRenderAsLogic && m_parent != null)
				NotifyInvalidate(base.ClientRectangle);
		}
		#endregion

		#region IHostedControl Members

		Point IHostedControl.Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				base.Location = value;
			}
		}


		Region IHostedControl.Region
		{
			get
			{
				return base.Region;
			}
			set
			{
				base.Region = value;
			}
		}


		Rectangle IHostedControl.ClientRectangle
		{
			get { return base.ClientRectangle; }
		}

		/// <summary>
		/// BeginInvoke needs a window handle, which LogicControlCollection ensures by calling
		/// CreateControl on add.
		/// </summary>
		IAsyncResult IHostedControl.BeginInvoke(Delegate h)
		{
			return base.BeginInvoke (h);
		}

		#endregion
	};
};
