/*
 * Names five contract states, numbered 0 to 4; None is zero, the default value.
 */
namespace MG_Liquidator
{
	public enum ContractStatus
	{
		None,
		Offered,
		Accepted,
		Completed,
		Failed
	}
}
