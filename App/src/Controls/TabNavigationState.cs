/*
 * Holds mutable tab-strip state: the tab count, visibility, and the selected and hover indexes,
 * which both start at -1.
 */
namespace App.Controls
{
	internal class TabNavigationState
	{
		private int _tabCount = -1;
		private bool _isVisible = true;
		private int _selectedIndex = -1;
		private int _hoverIndex = -1;

		/// <summary>
		/// Stores the count as given; no setter here checks any value against it or against each
		/// other.
		/// </summary>
		public TabNavigationState(int numberOfTabs)
		{
			_tabCount = numberOfTabs;
		}

		public int TabCount
		{
			get{return _tabCount;}
			set{_tabCount = value;}
		}

		public bool IsVisible
		{
			get{return _isVisible;}
			set{_isVisible = value;}
		}

		public int SelectedIndex
		{
			get{return _selectedIndex;}
			set{_selectedIndex = value;}
		}

		public int HoverIndex
		{
			get{return _hoverIndex;}
			set{_hoverIndex = value;}
		}
	}
}
