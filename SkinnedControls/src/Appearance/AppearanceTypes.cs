/*
 * Holds plain data structs and two small types for the appearance layer: an interface exposing a
 * color and a visibility flag through get and set methods plus a change hook, and the Rank enum
 * that keys IStyleApplier.GetResourceString.
 */
using System;
using System.Drawing;

namespace Appearance
{
	public struct Identity
	{
		public Contracts.RecordKey Guid;
		public Options.Preferences Kind2;
		public uint Length2;
		public System.Guid Id;
		public System.Guid Parent;
		public uint Flags;
	}

	[SkinnedControls.Author("Alex Moreno")]
	public interface IColorToggle
	{
		Color GetColor();
		void SetColor(Color value);
		bool GetVisible();
		void SetVisible(bool value);
		void OnColorChanged(EventArgs e);
	}

	public struct Wrapper
	{
		public Bindings.HandleInfo Inner;
	}

	/// <summary>
	/// Starts at 1, so default(Rank) is 0 and matches no named member.
	/// </summary>
	public enum Rank
	{
		Rank1 = 1,
		Rank2 = 2,
		Rank3 = 3,
		Rank4 = 4,
		Rank5 = 5,
	}
}
