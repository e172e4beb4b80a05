using GTA;
using GTA.Math;
using SelnoBex;
using Target = SelnoBex.Target;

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
        /// A ped model from the list for Target.Type, so Type must be set first.
        /// </summary>
        public static Model RandomModel()
        {
            string[] models;
            switch (Target.Type)
            {
                case TargetType.Cop: models = PedModelLists.LawPedModels; break;
                case TargetType.Gangster: models = PedModelLists.GangPedModels; break;
                case TargetType.Biker: models = PedModelLists.WorkerPedModels; break;
                case TargetType.Mercenary: models = PedModelLists.MilitaryPedModels; break;
                case TargetType.Drifter: models = PedModelLists.CriminalPedModels; break;
                case TargetType.Professional: models = PedModelLists.ContactPedModels; break;
                case TargetType.Executive: models = PedModelLists.WealthyPedModels; break;
                default: models = PedModelLists.BusinessPedModels; break;
            }
            return new Model(RandomHelper.RandomElement(models));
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
