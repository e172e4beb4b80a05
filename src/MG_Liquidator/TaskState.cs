/*
 * Names three task states with an explicit int base; Pending is zero, the default.
 */
namespace MG_Liquidator
{
	public enum TaskState : int
	{
		Pending,
		Running,
		Completed
	}
}
