/*
 * Makes a given ped the leader of a game ped group. The group is tied to a "GHOST_TEAM"
 * relationship group, which is added once per script run. Initialize then sets the group's spacing
 * and a random formation, and sets relationship level 0 between that group and "COP" in both
 * directions. All state is static, so the hash, handle, group and leader persist from one
 * Initialize call to the next. The private helpers need RelationshipGroupHash to be set, and
 * Initialize is the only place that sets it.
 */
namespace MG_Liquidator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using GTA;
    using GTA.Math;
    using GTA.Native;

    public static class GhostTeamGroup
    {
        /// <summary>
        /// Makes sure "GHOST_TEAM" is added only once; every later Initialize call reuses the
        /// stored hash.
        /// </summary>
        static bool relationshipGroupCreated;
        public static int RelationshipGroupHash { get; private set; }
        public static GTA.PedGroup PedGroup { get; private set; }
        public static GTA.Ped Leader { get; set; }
        /// <summary>
        /// Only CreatePedGroup sets this, and ConfigureGroup passes this handle to its natives
        /// rather than reading the leader's own group.
        /// </summary>
        public static int GroupHandle { get; private set; }
        public static void Initialize(Ped ped)
        {
            // A null ped returns before anything is set, so Leader keeps its previous value.
            if (ped == null) return;
            if (!relationshipGroupCreated)
            {
                relationshipGroupCreated = true;
                RelationshipGroupHash = World.AddRelationshipGroup("GHOST_TEAM").Hash;
            }
            Leader = ped;
            // Creation is tried once: nothing changes in the game between two tries with no wait
            // between them, so a leader the engine puts in no group (a dead ped, or the group
            // limit reached) is left without one, and there is no group to configure.
            if (Leader.PedGroup == null)
            {
                CreatePedGroup(Leader);
            }
            if (Leader.PedGroup != null) ConfigureGroup(Leader);
            // Runs on every call, even when the leader ended up with no group.
            SetCopRelationship();
        }

        static void CreatePedGroup(Ped ped)
        {
            // The new group is created with the relationship hash, and the ped joins as a member
            // before being made leader.
            GroupHandle = Function.Call<int>(GTA.Native.Hash.CREATE_GROUP, RelationshipGroupHash);
            Function.Call(GTA.Native.Hash.SET_PED_AS_GROUP_MEMBER, ped, GroupHandle);
            Function.Call(GTA.Native.Hash.SET_PED_AS_GROUP_LEADER, ped, GroupHandle);
            // Read back from the ped once the natives have run, so it is null if the engine placed
            // the ped in no group.
            PedGroup = ped.PedGroup;
            ped.RelationshipGroup = new RelationshipGroup(RelationshipGroupHash);
        }

        static void ConfigureGroup(Ped ped)
        {
            Function.Call((GTA.Native.Hash)0xBF1CA78F7C5C772C, ped, GroupHandle, false);
            // The same spacing of 20 is used for all three arguments.
            Function.Call(GTA.Native.Hash.SET_GROUP_FORMATION_SPACING, GroupHandle, 20.00F, 20.00F, 20.00F);
            // Every declared Formation value is a candidate for the pick below.
            List<GTA.Formation> formations = Enum.GetValues(typeof(GTA.Formation)).Cast<GTA.Formation>().ToList();
            ped.PedGroup.Formation = RandomHelper.RandomElement(formations);
        }

        static void SetCopRelationship()
        {
            int copGroupHash = Function.Call<int>(GTA.Native.Hash.GET_HASH_KEY, "COP");
            // Each call sets only one direction, so the next line sets the reverse.
            GTA.Native.Function.Call(GTA.Native.Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, RelationshipGroupHash, copGroupHash);
            GTA.Native.Function.Call(GTA.Native.Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, copGroupHash, RelationshipGroupHash);
        }
    }
}
