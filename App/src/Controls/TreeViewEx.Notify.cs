// Where the tree is a managed control (Mono's TreeView), no native tree sends TreeViewEx the
// reflected notifications it handles (TVN_ITEMEXPANDING/ED, TVN_SELCHANGING), and an item cannot
// show an expand button before it has children (TVIF_CHILDREN). This part raises those
// notifications from the managed tree's events, as comctl32 would, and stands a placeholder child
// in for "has children" until the item is expanded. Without NM_CUSTOMDRAW the tree's own owner
// drawing paints the selected nodes, the extra ones of a multi-selection too.
using System;
using System.Drawing;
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
				DrawMode = TreeViewDrawMode.OwnerDrawText;
				BeforeExpand += (s, e) => { RemovePlaceholder(e.Node); Notify(TVN_ITEMEXPANDINGW, TVE_EXPAND, e.Node); };
				BeforeCollapse += (s, e) => Notify(TVN_ITEMEXPANDINGW, TVE_COLLAPSE, e.Node);
				AfterExpand += (s, e) => Notify(TVN_ITEMEXPANDEDW, TVE_EXPAND, e.Node);
				AfterCollapse += (s, e) => Notify(TVN_ITEMEXPANDEDW, TVE_COLLAPSE, e.Node);
				AfterSelect += (s, e) => Notify(TVN_SELCHANGINGW, (int)e.Action, e.Node);
			}
		}

		/// <summary>Paints a selected node in the colours SetItemColors and HandleItemPostPaint give it;
		/// the others the tree draws itself.</summary>
		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			base.OnDrawNode(e);
			e.DrawDefault = (e.State & TreeNodeStates.Selected) == 0 && !SelectedContainsTreeNode(e.Node);
			if (e.DrawDefault)
				return;
			bool unfocused = !this.Focused && !this.HideSelection;
			Rectangle bounds = e.Node.Bounds;
			using (Brush back = new SolidBrush(unfocused ? unfocusedSelectionColor : focusedSelectionColor))
				e.Graphics.FillRectangle(back, bounds);
			using (Pen border = new Pen(unfocused ? unfocusedSelectionColor : selectionBorderColor))
				e.Graphics.DrawRectangle(border, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
			TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? this.Font, bounds, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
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
