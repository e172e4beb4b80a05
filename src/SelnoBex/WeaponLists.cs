using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace SelnoBex
{
    public static class WeaponLists
    {
        /// <summary>
        /// readonly fixes only the reference; elements can still be replaced, and that change is
        /// seen by every user of the list.
        /// </summary>
        public static readonly WeaponHash[] MeleeWeapons = new[]
        {
            WeaponHash.Knife,                     // Knife
            WeaponHash.Nightstick,                // Nightstick
            WeaponHash.Hammer,                    // Hammer
            WeaponHash.Crowbar,                   // Crowbar
            WeaponHash.GolfClub,                  // Golf Club
            WeaponHash.Bat,                       // Bat
            WeaponHash.Machete,                   // Machete
            WeaponHash.BattleAxe,                 // Battle Axe
        };

        public static readonly WeaponHash[] Handguns = new[]
        {
            WeaponHash.Pistol,                    // Pistol
            WeaponHash.CombatPistol,              // Combat Pistol
            WeaponHash.PistolMk2,                 // Mk II Pistol
            WeaponHash.HeavyPistol,               // Heavy Pistol
            WeaponHash.VintagePistol,             // Vintage Pistol
            WeaponHash.MarksmanPistol,            // Marksman Pistol
            WeaponHash.Revolver,                  // Revolver
            WeaponHash.DoubleActionRevolver,      // Double Action Revolver
        };
        public static readonly WeaponHash[] SMG = new[]
        {
            WeaponHash.MicroSMG,                  // Micro SMG
            WeaponHash.SMG,                       // SMG
            WeaponHash.SMGMk2,                    // SMG Mk II
            WeaponHash.CombatPDW,                 // Combat PDW
            WeaponHash.MachinePistol,             // Machine Pistol
            WeaponHash.MiniSMG,                   // Mini SMG
        };

        public static readonly WeaponHash[] AssaultRifles = new[]
        {
            WeaponHash.AssaultRifle,              // Assault Rifle
            WeaponHash.AssaultrifleMk2,           // Assault Rifle Mk II
            WeaponHash.CarbineRifle,              // Carbine Rifle
            WeaponHash.CarbineRifleMk2,           // Carbine Rifle Mk II
            WeaponHash.SpecialCarbine,            // Special Carbine
            WeaponHash.SpecialCarbineMk2,         // Special Carbine Mk II
            WeaponHash.BullpupRifle,              // Bullpup Rifle
            WeaponHash.CompactRifle,              // Compact Rifle
        };


        public static readonly WeaponHash[] SniperRifles = new[]
        {
            WeaponHash.SniperRifle,               // Sniper Rifle
            WeaponHash.HeavySniper,               // Heavy Sniper
            WeaponHash.HeavySniperMk2,            // Heavy Sniper Mk II
            WeaponHash.MarksmanRifle,             // Marksman Rifle
        };

        public static readonly WeaponHash[] Shotguns = new[]
        {
            WeaponHash.PumpShotgun,               // Pump Shotgun
            WeaponHash.SawnOffShotgun,            // Sawn Off Shotgun
            WeaponHash.AssaultShotgun,            // Assault Shotgun
            WeaponHash.BullpupShotgun,            // Bullpup Shotgun
            WeaponHash.HeavyShotgun,              // Heavy Shotgun
            WeaponHash.DoubleBarrelShotgun,       // Double Barrel Shotgun
        };

        public static readonly WeaponHash[] HeavyWeapons = new[]
        {
            WeaponHash.RPG,                       // RPG
            WeaponHash.GrenadeLauncher,           // Grenade Launcher
            WeaponHash.Minigun,                   // Minigun
            WeaponHash.Firework,                  // Firework Launcher
            WeaponHash.Railgun,                   // Railgun
            WeaponHash.HomingLauncher,            // Homing Launcher
        };

        public static readonly WeaponHash[] ThrownWeapons = new[]
        {
            WeaponHash.Grenade,                   // Grenade
            WeaponHash.StickyBomb,                // Sticky Bomb
            WeaponHash.ProximityMine,             // Proximity Mine
            WeaponHash.SmokeGrenade,              // Smoke Grenade
            WeaponHash.Molotov,                   // Molotov
        };
        /// <summary>
        /// Weapons one side may not use. Every entry also appears in HeavyWeapons.
        /// </summary>
        public static readonly WeaponHash[] BannedWeaponsByHitman = new WeaponHash[] { WeaponHash.Minigun, WeaponHash.RPG, WeaponHash.Railgun, WeaponHash.Firework };
        /// <summary>
        /// Built once when the class initializes, in this order: handguns, SMGs, assault rifles,
        /// snipers, shotguns, heavy, melee. Thrown weapons are not included.
        /// </summary>
        public static readonly WeaponHash[] AllWeapons = new Func<WeaponHash[]>(() =>
        {
            var allWeapons = new List<WeaponHash>();
            allWeapons.AddRange(Handguns);
            allWeapons.AddRange(SMG);
            allWeapons.AddRange(AssaultRifles);
            allWeapons.AddRange(SniperRifles);
            allWeapons.AddRange(Shotguns);
            allWeapons.AddRange(HeavyWeapons);
            allWeapons.AddRange(MeleeWeapons);

            return allWeapons.ToArray();
        })();

        /// <summary>
        /// Per-type lists, one for each target type (Target.cs and the guards of Bodyguards pick from
        /// them), built once from the lists above.
        /// </summary>
        public static readonly WeaponHash[] CivilianWeapons = MeleeWeapons.Concat(Handguns).ToArray();
        public static readonly WeaponHash[] PoliceWeapons = Handguns.Concat(SMG).Concat(Shotguns).ToArray();
        public static readonly WeaponHash[] GangsterWeapons = Handguns.Concat(SMG).Concat(Shotguns).ToArray();
        /// <summary>
        /// Handguns and SMGs only: they are the weapons a ped can fire from a vehicle.
        /// </summary>
        public static readonly WeaponHash[] DriverWeapons = Handguns.Concat(SMG).ToArray();
        public static readonly WeaponHash[] MilitaryWeapons = AssaultRifles.Concat(Shotguns).ToArray();
        /// <summary>
        /// Any weapon of AllWeapons except the banned ones.
        /// </summary>
        public static readonly WeaponHash[] RandomWeapons = AllWeapons.Except(BannedWeaponsByHitman).ToArray();
        public static readonly WeaponHash[] EliteWeapons = AssaultRifles.Concat(SniperRifles).ToArray();
        public static readonly WeaponHash[] SpecialWeapons = SMG.Concat(AssaultRifles).ToArray();

        /// <summary>
        /// These properties return the same array instances as the fields, so changing an element
        /// through either one changes both.
        /// </summary>
        public static WeaponHash[] HandgunHashes { get; } = Handguns;
        public static WeaponHash[] SmgHashes { get; } = SMG;
        public static WeaponHash[] AssaultRifleHashes { get; } = AssaultRifles;
        public static WeaponHash[] SniperRifleHashes { get; } = SniperRifles;
        public static WeaponHash[] ShotgunHashes { get; } = Shotguns;
        public static WeaponHash[] HeavyWeaponHashes { get; } = HeavyWeapons;
        public static WeaponHash[] MeleeWeaponHashes { get; } = MeleeWeapons;
        public static WeaponHash[] ThrownWeaponHashes { get; } = ThrownWeapons;
    }
    public static class BlipHelper
    {
        /// <summary>
        /// Blip at a fixed map position; it does not follow anything that moves.
        /// </summary>
        public static Blip CreateBlip(Vector3 position, Boolean showRoute, BlipSprite sprite, BlipColor color)
        {
            var blip = World.CreateBlip(position);
            blip.ShowRoute = showRoute;
            blip.Sprite = sprite;
            blip.Color = color;
            return blip;
        }
        /// <summary>
        /// Blip attached to the ped, so it moves with the ped.
        /// </summary>
        public static Blip CreateBlip(Ped ped, Boolean showRoute, BlipSprite sprite, BlipColor color)
        {
            var blip = ped.AddBlip();
            blip.ShowRoute = showRoute;
            blip.Sprite = sprite;
            blip.Color = color;
            return blip;
        }
        /// <summary>
        /// Blip attached to the vehicle, so it moves with the vehicle.
        /// </summary>
        public static Blip CreateBlip(Vehicle vehicle, Boolean showRoute, BlipSprite sprite, BlipColor color)
        {
            var blip = vehicle.AddBlip();
            blip.ShowRoute = showRoute;
            blip.Sprite = sprite;
            blip.Color = color;
            return blip;
        }

        public static void RemoveBlip(Blip blip)
        {
            // Only an existing blip is changed, so calling this twice on the same blip is
            // harmless.
            if (blip.Exists())
            {
                // Route is switched off before deleting so the route line is removed along with
                // the blip.
                blip.ShowRoute = false;
                blip?.Delete();
            }
        }

    }
    public static class GroupHelper
    {
        /// <summary>
        /// Puts ped into leader's group. A null leader or ped shows a help-text error and returns
        /// without changing anything.
        /// </summary>
        public static void SetGroup(Ped ped, Ped leader, Int32 relationshipGroupHash, Int32 groupId)
        {
            if (leader == null)
            {
                GTA.UI.Screen.ShowHelpText("ERROR SetGroup _leader == null");
                return;
            }
            if (ped == null)
            {
                GTA.UI.Screen.ShowHelpText("ERROR SetGroup _ped == null");
                return;
            }
            // A leader without a group gets a new one from relationshipGroupHash, as its member
            // and leader. This is tried once: nothing changes in the game between two tries with
            // no wait between them, so a leader the game puts in no group is left without one, and
            // the ped joins none.
            if (leader.PedGroup == null)
            {
                GTA.UI.Screen.ShowHelpText("ERROR _leader.PedGroup RESOLVING!!!!!!!!");
                // groupId is overwritten here, so the team passed to
                // SET_PED_CAN_BE_TARGETTED_BY_TEAM below is the newly created group, not the
                // caller's value.
                groupId = Function.Call<int>(Hash.CREATE_GROUP, relationshipGroupHash);
                Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, leader, groupId);
                Function.Call(Hash.SET_PED_AS_GROUP_LEADER, leader, groupId);
            }
            // Added as a follower, not a leader, so the leader keeps control of the group.
            leader.PedGroup?.Add(ped, leader: false);
            // Stops members of team groupId from targeting the ped.
            Function.Call(Hash.SET_PED_CAN_BE_TARGETTED_BY_TEAM, ped, groupId, false);
            // Runs after joining the group, so the ped ends in relationshipGroupHash whatever
            // relationship group it had before.
            ped.RelationshipGroup = new RelationshipGroup(relationshipGroupHash);
        }
    }
}
