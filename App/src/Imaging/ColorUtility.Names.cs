// The colour names ColorComboBox lists (ColorUtility.ki): every named web colour, without the
// system colours and Transparent.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Imaging
{
	public partial class ColorUtility
	{
		public static readonly object[] ki = NamedColors();

		private static object[] NamedColors()
		{
			List<object> names = new List<object>();
			foreach (KnownColor k in Enum.GetValues(typeof(KnownColor)))
			{
				Color c = Color.FromKnownColor(k);
				if (!c.IsSystemColor && c.A == 255)
					names.Add(c.Name);
			}
			return names.ToArray();
		}
	}
}
