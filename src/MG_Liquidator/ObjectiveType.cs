/*
 * Names eight objective kinds, numbered 0 to 7; Eliminate is zero, the default value.
 */
namespace MG_Liquidator
{
	public enum ObjectiveType
	{
		Eliminate,
		Steal,
		Deliver,
		Escort,
		Defend,
		Chase,
		Collect,
		Escape
	}
}
