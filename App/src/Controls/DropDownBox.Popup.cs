// The accessors of DropDownBox that its popup (DropDownForm) and the boxes built on it
// (CheckedTreeView, DatePicker, ListViewComboBox, TreeViewPanel, NavigationBar) call in method form.
namespace App.Controls
{
	public partial class DropDownBox
	{
		/// <summary>How the popup is resized from its grip (ColorTheme).</summary>
		internal Alignment ResizeAlignment() { return ColorTheme; }

		/// <summary>The colour of the glyphs (ArrowColor).</summary>
		internal System.Drawing.Color GlyphColor() { return ArrowColor; }

		/// <summary>True when the popup keeps a strip for its grip button (ShowButtonBorder).</summary>
		internal bool HasResizeGrip() { return ShowButtonBorder; }

		public void SetItemWidthOverride(int value) { ItemWidthOverride = value; }
		public void SetDropDownHeight(int value) { DropDownHeight = value; }
		public void SetButtonStyle(BorderKind value) { ButtonStyle = value; }
		public void SetShowButtonBorder(bool value) { ShowButtonBorder = value; }
		public void SetItemRenderer(ImageStrip value) { ItemRenderer = value; }
		public void SetSelectedIndex(int value) { SelectedIndex = value; }
		public int GetSelectedIndex() { return SelectedIndex; }
	}
}
