namespace App.Controls
{
	/// <summary>
	/// Font family name, kind, and if the font family has a symbol encoding.
	/// </summary>
	public class FontEntry : System.IComparable
	{
		/// <summary>
		/// Field defaults give an empty name, no kind and no symbol encoding.
		/// </summary>
		private string fontFamilyName = string.Empty;
		private FontKind fontFamilyType = FontKind.None;
		private bool hasSymbolEncoding = false;
        
		public FontEntry()
		{
		}
		public FontEntry(string fontFamily, FontKind fontType, bool symbol)
		{
			fontFamilyName = fontFamily;
			fontFamilyType = fontType;
			hasSymbolEncoding = symbol;
		}
		/// <summary>
		/// Returns the font family name as a string.
		/// </summary>
		public override string ToString()
		{
			return fontFamilyName;
		}
		/// <summary>
		/// Gets or sets the name of the font family.
		/// </summary>
		public string FontFamily
		{
			get { return fontFamilyName; }
			set { fontFamilyName = value; }
		}
		/// <summary>
		/// Gets or sets the kind of the font family.
		/// </summary>
		public FontKind FontType
		{
			get { return fontFamilyType; }
			set { fontFamilyType = value; }
		}
		/// <summary>
		/// Gets or sets if the font family has a symbol encoding.
		/// </summary>
		public bool Symbol
		{
			get { return hasSymbolEncoding; }
			set { hasSymbolEncoding = value; }
		}
		/// <summary>
		/// Implementation of IComparable.
		/// </summary>
		public int CompareTo(object obj)
		{
			return string.Compare( fontFamilyName, obj.ToString() );
		}
	} // End of FontEntry
} // End of App.Controls
