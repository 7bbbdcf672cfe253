using System.Windows.Forms;

namespace B
{
	/// <summary>
	/// The list of the skinned panels: a list box that lies over the panel's background
	/// (it takes a transparent BackColor). Its rows are the objects of ListContent, shown by
	/// their text.
	/// </summary>
	public class SkinnedListBox : ListBox
	{
		private ContentList listContent;

		public SkinnedListBox()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			listContent = new ContentList(this);
		}

		/// <summary>
		/// The objects of the rows, in the order of the rows.
		/// </summary>
		public ContentList ListContent
		{
			get { return listContent; }
		}

		/// <summary>
		/// The objects behind a SkinnedListBox's rows.
		/// </summary>
		public class ContentList
		{
			private SkinnedListBox owner;

			internal ContentList(SkinnedListBox owner)
			{
				this.owner = owner;
			}

			public object GetValue(int index)
			{
				return owner.Items[index];
			}

			public void Add(object value)
			{
				owner.Items.Add(value);
			}

			public void Remove(object value)
			{
				owner.Items.Remove(value);
			}

			public void Clear()
			{
				owner.Items.Clear();
			}

			/// <summary>
			/// Shows the row of an object whose text has changed anew.
			/// </summary>
			public void Refresh(object value)
			{
				int index = owner.Items.IndexOf(value);
				if (index != -1)
					owner.Items[index] = value;
			}
		}
	}
}
