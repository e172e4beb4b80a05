using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using MG_Liquidator;

namespace SelnoBex
{
    /// <summary>
    /// Holds one target's group state in static properties, so each call to Setup overwrites the
    /// values from the previous target.
    /// </summary>
    public static class TargetGroup
    {
        public static int RelationshipGroupHash { get; set; }
        public static PedGroup PedGroup { get; set; }
        public static int GroupHandle { get; set; }
        public static void Setup(Ped target)
        {
            // The counter and random number make the name unique for each setup, so a new
            // relationship group is created instead of reusing an old one.
            RelationshipGroupHash = World.AddRelationshipGroup(@"TARGET_TEAM" + MissionGroup.Counter.ToString() + RandomHelper.Next()).Hash;
            // Tried once: nothing changes in the game between two tries with no wait between
            // them, so a target the game puts in no group (an invalid or dead ped) is left
            // without one, and there is no group to configure.
            if (target.PedGroup == null)
            {
                CreateGroup(target);
            }
            // Must run after the creation, because it reads ped.PedGroup and GroupHandle.
            if (target.PedGroup != null) ConfigureGroup(target);
            SetCopRelationships();
        }
        private static void CreateGroup(Ped ped)
        {
            GroupHandle = Function.Call<int>(Hash.CREATE_GROUP, RelationshipGroupHash);
            Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, ped, GroupHandle);
            Function.Call(Hash.SET_PED_AS_GROUP_LEADER, ped, GroupHandle);
            PedGroup = ped.PedGroup;
            ped.RelationshipGroup = new RelationshipGroup(RelationshipGroupHash);
        }
        private static void ConfigureGroup(Ped ped)
        {
            Function.Call(Hash.SET_PED_CAN_BE_TARGETTED_BY_TEAM, ped, GroupHandle, false);
            Function.Call(Hash.SET_GROUP_FORMATION_SPACING, GroupHandle, 20f, 20f, 20f);
            ped.PedGroup.Formation = RandomHelper.RandomElement(Enum.GetValues(typeof(Formation)).Cast<Formation>().ToList());
        }
        private static void SetCopRelationships()
        {
            int p = Function.Call<int>(Hash.GET_HASH_KEY, @"COP");
            switch (Target.Type)
            {
                case TargetType.Cop:
                    // positive relationship to cops
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, RelationshipGroupHash, p);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, p, RelationshipGroupHash);
                    // Uses the bodyguard hash as it is at this moment, so it only links to
                    // bodyguards set up before this call.
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, RelationshipGroupHash, GhostTeamGroup.RelationshipGroupHash);
                    Function.Call(Hash.SET_RELATIONSHIP_BETWEEN_GROUPS, 0, GhostTeamGroup.RelationshipGroupHash, RelationshipGroupHash);
                    break;
                default:
                    break;
            }
        }
    }
}
