using GTA;
using GTA.Math;

namespace MG_Liquidator
{
    /// <summary>
    /// Draws the parts of a target's profile that TargetGenerator takes from elsewhere.
    /// </summary>
    public static class Randomizer
    {
        /// <summary>
        /// The contract's target type, drawn by GameState by level and difficulty.
        /// </summary>
        public static TargetType RandomType()
        {
            return GameState.PickContractType();
        }

        /// <summary>
        /// A ped model from the list for Target.Type, the one its guards are drawn from, so Type
        /// must be set first.
        /// </summary>
        public static Model RandomModel()
        {
            return new Model(Bodyguards.GetRandomGuardModel());
        }

        /// <summary>
        /// A random point of the contract's current area.
        /// </summary>
        public static Vector3 RandomSpawnLocation()
        {
            return MapLocation.GetRandomPosition(LiquidatorMission.CurrentArea);
        }

        /// <summary>
        /// Another random point of the contract's current area, drawn independently.
        /// </summary>
        public static Vector3 RandomEscapeLocation()
        {
            return MapLocation.GetRandomPosition(LiquidatorMission.CurrentArea);
        }
    }
}
