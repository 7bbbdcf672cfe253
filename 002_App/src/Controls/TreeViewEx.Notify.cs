// Where the tree is a managed control (Mono's TreeView), no native tree sends TreeViewEx the
// reflected notifications it handles (TVN_ITEMEXPANDING/ED, TVN_SELCHANGING), and an item cannot
// show an expand button before it has children (TVIF_CHILDREN). This part raises those
// notifications from the managed tree's events, as comctl32 would, and stands a placeholder child
// in for "has children" until the item is expanded.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Controls
{
	public partial class TreeViewEx
	{
		private static readonly bool managedTree = Environment.OSVersion.Platform != PlatformID.Win32NT;
		private const int TVE_COLLAPSE = 0x0001;
		private const int TVE_EXPAND = 0x0002;
		private bool notificationsHooked = false;

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (managedTree && !notificationsHooked)
			{
				notificationsHooked = true;
				BeforeExpand += (s, e) => { RemovePlaceholder(e.Node); Notify(TVN_ITEMEXPANDINGW, TVE_EXPAND, e.Node); };
				BeforeCollapse += (s, e) => Notify(TVN_ITEMEXPANDINGW, TVE_COLLAPSE, e.Node);
				AfterExpand += (s, e) => Notify(TVN_ITEMEXPANDEDW, TVE_EXPAND, e.Node);
				AfterCollapse += (s, e) => Notify(TVN_ITEMEXPANDEDW, TVE_COLLAPSE, e.Node);
				AfterSelect += (s, e) => Notify(TVN_SELCHANGINGW, (int)e.Action, e.Node);
			}
		}

		/// <summary>Hands the tree's window procedure a reflected NMTREEVIEW notification.</summary>
		private void Notify(int code, int action, TreeNode node)
		{
			if (node == null || !IsHandleCreated)
				return;
			TreeNotifyMessage notify = new TreeNotifyMessage();
			notify.Header.hwndFrom = Handle;
			notify.Header.code = code;
			notify.Action = action;
			notify.ItemNew.hItem = node.Handle;
			notify.ItemNew.lParam = node.Handle;
			IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TreeNotifyMessage)));
			try
			{
				Marshal.StructureToPtr(notify, data, false);
				Message m = Message.Create(Handle, OCM_NOTIFY, Handle, data);
				WndProc(ref m);
			}
			finally
			{
				Marshal.FreeHGlobal(data);
			}
		}

		/// <summary>Marks whether a node has children (TVIF_CHILDREN) on a managed tree: a node
		/// without child nodes gets a placeholder, so it shows an expand button.</summary>
		internal void SetManagedChildren(TreeNode node, bool hasChildren)
		{
			if (IsPlaceholder(node))
				return;
			if (hasChildren && node.Nodes.Count == 0)
			{
				TreeNode placeholder = new TreeNode(string.Empty);
				DeviceSession session = new DeviceSession();
				session.IdList = new ShellIdList(IntPtr.Zero);
				placeholder.Tag = session;
				node.Nodes.Add(placeholder);
				placeholders.Add(placeholder);
			}
			else if (!hasChildren)
			{
				RemovePlaceholder(node);
			}
		}

		private readonly System.Collections.ArrayList placeholders = new System.Collections.ArrayList();

		internal bool IsPlaceholder(TreeNode node) { return placeholders.Contains(node); }

		/// <summary>Takes the placeholder out of a node's children (when it expands, or when a
		/// real child is set up under it).</summary>
		internal void RemovePlaceholder(TreeNode node)
		{
			if (node == null)
				return;
			for (int i = node.Nodes.Count - 1; i >= 0; i--)
			{
				if (placeholders.Contains(node.Nodes[i]))
				{
					placeholders.Remove(node.Nodes[i]);
					node.Nodes.RemoveAt(i);
				}
			}
		}
	}
}
