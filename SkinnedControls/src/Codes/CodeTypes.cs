/*
 * Declares numeric codes, masks and small state enums with no behavior, used as field types by
 * snapshot and session records elsewhere.
 */
using System;

namespace Codes
{
	public enum Variant : uint
	{
		Variant0 = 0u,
		Variant1 = 1u,
		Variant2 = 2u,
		Variant3 = 3u,
	}

	public enum ErrorCode
	{
		/// <summary>
		/// Code0 to Code9 step by 16 from 61440 and Code10 to Code18 step by 16 from 61696; Code19
		/// is 61440 + 15, which falls between Code0 and Code1.
		/// </summary>
		Code0 = 61440,
		Code1 = 61456,
		Code2 = 61472,
		Code3 = 61488,
		Code4 = 61504,
		Code5 = 61520,
		Code6 = 61536,
		Code7 = 61552,
		Code8 = 61568,
		Code9 = 61584,
		Code10 = 61696,
		Code11 = 61712,
		Code12 = 61728,
		Code13 = 61744,
		Code14 = 61760,
		Code15 = 61776,
		Code16 = 61792,
		Code17 = 61808,
		Code18 = 61824,
		Code19 = 61455,
	}

	[Flags]
	public enum Masks : uint
	{
		Mask1 = 1u,
		Mask2 = 2u,
		Mask4 = 4u,
		Mask8 = 8u,
		Mask16 = 16u,
		/// <summary>
		/// Is the top two bits together: 2147483648 + 1073741824.
		/// </summary>
		Mask3221225472 = 3221225472u,
		Mask536870912 = 536870912u,
	}

	public enum Role : uint
	{
		Role1 = 1u,
		Role2 = 2u,
	}

	public enum State : uint
	{
		State0 = 0u,
		State1 = 1u,
	}
}
