/*
 * Declares permission flags, an ordered severity scale, visibility toggles and a byte-backed key
 * enum, all values without behavior.
 */
using System;

namespace Styles
{
	[Flags]
	public enum Permissions : uint
	{
		Read2 = 1u,
		Write2 = 2u,
		Execute2 = 4u,
		Delete3 = 8u,
		Admin = 2147483648u,
		Owner2 = 1073741824u,
		Inherit = 536870912u,
		Manage = 268435456u,
	}

	/// <summary>
	/// Runs from 1 to 9 in rising order, so comparing two values with &lt; or &gt; ranks them; 0
	/// has no name.
	/// </summary>
	public enum Severity : uint
	{
		Info2 = 1u,
		Notice = 2u,
		Warning = 3u,
		Error = 4u,
		Critical = 5u,
		Alert = 6u,
		Fatal = 7u,
		Panic = 8u,
		Emergency = 9u,
	}

	[Flags]
	public enum Toggles : uint
	{
		Enabled = 1u,
		Visible = 2u,
	}

	/// <summary>
	/// Backed by byte with members 0 to 16 in a row, so values above 16 are valid bytes but have no
	/// name.
	/// </summary>
	public enum Keys : byte
	{
		Key0 = 0,
		Key1 = 1,
		Key2 = 2,
		Key3 = 3,
		Key4 = 4,
		Key5 = 5,
		Key6 = 6,
		Key7 = 7,
		Key8 = 8,
		Key9 = 9,
		Key10 = 10,
		Key11 = 11,
		Key12 = 12,
		Key13 = 13,
		Key14 = 14,
		Key15 = 15,
		Key16 = 16,
	}
}
