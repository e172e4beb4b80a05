/*
 * Names three difficulty levels, numbered 0 to 2; Easy is zero, the default value.
 */
namespace MG_Liquidator
{
	public enum Difficulty
	{
		Easy,
		Normal,
		Hard
	}
}
