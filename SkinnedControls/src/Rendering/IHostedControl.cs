/*
 * Describes what the rendering layer needs from a hosted control. Most members share their names
 * and signatures with Control, so a Control subclass gets them by inheritance; the rest are
 * RenderAsLogic, the mouse-down cursor, parent access and the event methods.
 */
using System;
using System.Drawing; 
using System.Windows.Forms;

namespace Rendering
{				
	[SkinnedControls.Author("Alex Moreno")]
	internal interface IHostedControl
	{	
		bool Visible { get; set; }
		bool RenderAsLogic { get; set; }
		Cursor CursorMouseDown { get; set; }
		Cursor Cursor { get; set; }
		Point Location { get; set; }
		Region Region { get; set; }
		Rectangle ClientRectangle { get; }
		IAsyncResult BeginInvoke(Delegate method);
		/// <summary>
		/// Matches Control.BeginInvoke, which queues the delegate on the control's UI thread and
		/// returns without waiting.
		/// </summary>
		IAsyncResult BeginInvoke(Delegate method, object[] args);
		void SetParent(Control c);
		Control GetParent();
		/// <summary>
		/// These mirror the signatures of Control's protected mouse and click handlers but are
		/// public through the interface, so code holding the interface can call them.
		/// </summary>
		void OnSetMouseDown(MouseEventArgs e);
		void OnSetMouseUp(MouseEventArgs e);
		void OnSetMouseMove(MouseEventArgs e);
		void OnSetClick(EventArgs e);
		void OnSetDoubleClick(EventArgs e);	
	}
}
