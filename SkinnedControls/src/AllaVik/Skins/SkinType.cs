/*
 * Lists the skins a control can take, with None at zero so a default-valued field means no skin.
 */
namespace AllaVik.Skins
{
	public enum SkinType
	{
		None = 0,
		Quavazo = 1,
		SingleColor = 2,
		Sky = 3
	}	
}
