using System.Windows.Forms;
using SkinnedControls;

namespace AllaVik.LogicControls
{
	/// <summary>
	/// Extends the functionality of the MouseEventArgs class by including a sender object
	/// </summary>
	[AuthorAttribute("Jordan Sample")]
	public class MouseEventArgsEx : MouseEventArgs
	{
		/// <summary>
		/// This stays null unless the three-argument constructor or the setter supplies a sender.
		/// </summary>
		private object m_sender = null;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public MouseEventArgsEx (System.Windows.Forms.MouseButtons button, int clicks, int x, int y, int delta) : base(button,clicks,x,y,delta)
		{}
		/// <summary>
		/// Constructor
		/// </summary>
		public MouseEventArgsEx (System.Windows.Forms.MouseEventArgs e) : base(e.Button,e.Clicks,e.X,e.Y,e.Delta)
		{}
		/// <summary>
		/// Constructor
		/// </summary>
		public MouseEventArgsEx (System.Windows.Forms.MouseEventArgs e,object sender) : base(e.Button,e.Clicks,e.X,e.Y,e.Delta)
		{
			m_sender = sender;
		}
		
		/// <summary>
		/// Represents the object that generated the mouse event
		/// </summary>
		public object Sender
		{
			set
			{
				m_sender = value;
			}
			get
			{
				return m_sender;
			}
		}
	}
}
