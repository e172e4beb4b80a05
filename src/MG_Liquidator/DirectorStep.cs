/*
 * Names seven steps, numbered 0 to 6 in declared order; Idle is zero, the default.
 */
namespace MG_Liquidator
{
	public enum DirectorStep
	{
		Idle,
		Spawning,
		Approach,
		Engage,
		Fleeing,
		Cleanup,
		Finished
	}
}
