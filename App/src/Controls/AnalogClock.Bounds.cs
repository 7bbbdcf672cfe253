// The other half of AnalogClock: the face geometry (centre, radius, tick radius) from the client
// area, which hands and ticks are laid out on.
using System;
using System.Drawing;

namespace App.Controls
{
	public partial class AnalogClock
	{
		/// <summary>Centre of the client area; the face radius is half the shorter side less a
		/// 4-pixel margin, and the ticks sit 2 pixels inside it.</summary>
		private void CalculateBounds()
		{
			Rectangle client = ClientRectangle;
			center = new Point(client.Left + client.Width / 2, client.Top + client.Height / 2);
			clockRadius = Math.Max(1, Math.Min(client.Width, client.Height) / 2 - 4);
			tickRadius = Math.Max(1, clockRadius - 2);
		}
	}
}
