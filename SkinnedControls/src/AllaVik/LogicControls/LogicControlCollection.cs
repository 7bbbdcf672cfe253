using System;
using System.Windows.Forms;
using Rendering;
using SkinnedControls;

namespace AllaVik.LogicControls
{
	///<summary>Represents an logic control collection</summary>
	///<remarks>
	/// <p>This logic control collection is for automatically adding logic controls.</p>
	/// </remarks>
	///<seealso cref="AllaVik.LogicControls.LogicControl"/>
	///<seealso cref="AllaVik.LogicControls.LogicButton"/>
	///<seealso cref="AllaVik.LogicControls.LogicCheckBox"/>
	///<seealso cref="AllaVik.LogicControls.LogicLabel"/>
	[AuthorAttribute("Jordan Sample")]
	public class LogicControlCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// This is the host passed to every hosted control. With the parameterless constructor it
		/// stays null, so added controls get no host.
		/// </summary>
		private Control m_control = null;

		///<summary>Constructor</summary>
		public LogicControlCollection()
		{}

		///<summary>Constructor</summary>
		///<param name="parent">Object that is the collection parent</param>
		public LogicControlCollection(Control parent)
		{m_control = parent;}

		///<summary>Add new control to the collection</summary>
		///<param name="control">Control to be added</param>
		public int Add (Control control)
		{
			// Controls that are not IHostedControl are stored unchanged and are not attached to
			// the host.
			if (control is IHostedControl)
			{
				IHostedControl logicControl = (IHostedControl)control;
				logicControl.SetParent (m_control);
				// A logic control is never put in a window tree, so nothing else creates its
				// handle. BeginInvoke and the Invalidated events depend on it.
				if (!((Control)logicControl).IsHandleCreated)
					((Control)logicControl).CreateControl();
			}
			return List.Add (control);
		}

		///<summary>Add a collection of controls to the controls</summary>
		///<param name="controls">Collection of controls to be added</param>
		public void AddRange (Control[] controls)
		{
			// A null array throws. Each element is attached again inside Add, which has no further
			// effect.
			for (int i = 0; i<controls.Length; i++)
			{
				if (controls[i] is IHostedControl)
				{
					IHostedControl logicControl = (IHostedControl)controls[i];
					logicControl.SetParent (m_control);
					if (!((Control)logicControl).IsHandleCreated)
						((Control)logicControl).CreateControl();
				}

				Add (controls [i]);
			}
		}

		///<summary>Remove a control from the collection</summary>
		///<param name="control">Control to be removed from the collection</param>
		public void Remove (Control control)
		{
			// A control that is not in the list keeps its host.
			if (List.Contains (control))
			{
				if (control is IHostedControl)
				{
					IHostedControl logicControl = (IHostedControl)control;
					logicControl.SetParent (null);
				}
				List.Remove (control);
			}
		}

		///<summary>Insert a control in the collection</summary>
		///<param name="index">Position where the control is going to be inserted</param>
		///<param name="control">Control to be inserted</param>
		public void Insert (int index, Control control)
		{
			// index must be in the range 0 to Count. The control is attached to the host before
			// the list is checked, so a bad index throws after it is already attached.
			if (control is IHostedControl)
			{
				IHostedControl logicControl = (IHostedControl)control;
				logicControl.SetParent (m_control);
				if (!((Control)logicControl).IsHandleCreated)
					((Control)logicControl).CreateControl ();
			}
			List.Insert (index, control);
		}
		
		///<summary>Verify if a control is in the collection</summary>
		///<param name="control">The control you want to verify it is contained in the collection</param>
		public bool Contains (Control control)
		{
			return List.Contains (control);
		}

		///<summary>Indexer to obtain the control at a certain index</summary>
		public Control this[int index]
		{
			get
			{
				// This throws IndexOutOfRangeException rather than ArgumentOutOfRangeException for
				// an index outside 0 to Count-1.
				if (index >= Count || index <0)
					throw new IndexOutOfRangeException ("The supplied index is out of range");

				return List[index] as Control;
			}
		}

		/// <summary>
		/// Gets the index of the control within the collection
		/// </summary>
		/// <param name="control">The control to retrieve the index for</param>
		/// <returns>The index in this collection of the control. -1 if not found.</returns>
		public int IndexOf (Control control)
		{
			return (List.IndexOf (control));
		}
	}
}
