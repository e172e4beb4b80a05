/*
 * Names four target kinds, numbered 0 to 3; Single is zero, the default value.
 */
namespace MG_Liquidator
{
	public enum TargetKind
	{
		Single,
		Group,
		Vehicle,
		Special
	}
}
