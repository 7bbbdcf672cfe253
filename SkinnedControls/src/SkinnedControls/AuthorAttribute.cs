using System;

namespace SkinnedControls
{
	/// <summary>
	/// Names the author of a class.
	/// </summary>
	internal class AuthorAttribute : Attribute
	{
		public AuthorAttribute(string authorName){}
	}
}
