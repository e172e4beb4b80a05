using System.Collections.Generic;
using GTA;

namespace MG_Liquidator
{
    /// <summary>
    /// The squad that ambushes the player after a kill on the Ambush event (TargetChecker).
    /// </summary>
    public static class AmbushSquad
    {
        public static List<Ped> Members { get; } = new List<Ped>();

        /// <summary>
        /// Hands the ambushers over to PedCleanup, which removes them once the player is far
        /// enough away.
        /// </summary>
        public static void Update()
        {
            foreach (Ped ped in Members)
            {
                PedCleanup.AddPed(ped);
            }
            Members.Clear();
        }
    }
}
