/*
 * Names three modes, valued 0, 1 and 2 in order.
 */
namespace Modes
{
	public enum ModeKind
	{
		Primary,
		Secondary,
		Tertiary,
	}
}
