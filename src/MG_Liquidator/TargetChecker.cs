/*
 * Runs a per-call check on the current contract target and decides whether the contract ends in a
 * kill, ends in an escape, or continues. CheckTarget reads and writes the shared Target,
 * GameState, TargetAI, Statistics and PlayerState state. When the target dies, it may spawn an
 * ambush, sets a wanted level from notoriety, pays out and resets the mission. When a fleeing
 * target gets too far away, or a blitz countdown runs out, FailMission charges a penalty and
 * resets instead. Otherwise the call draws markers, steps the blitz timer and shows hints,
 * depending on the target type.
 */
using GTA;
using GTA.Math;
using GTA.UI;
using System;
using System.Windows.Forms;
using SelnoBex;

namespace MG_Liquidator
{
    public class TargetChecker : Script
    {
        /// <summary>
        /// Game time in milliseconds of the last blitz countdown step; being static, it carries
        /// over between contracts.
        /// </summary>
        private static int lastBlitzTick = 0;
        /// <summary>
        /// A fleeing target whose straight-line distance from the player exceeds this escapes; for
        /// example, 1700 &gt; 1650 fails the mission.
        /// </summary>
        public static int EscapeDistance { get; set; } = 1650;
        /// <summary>
        /// Controls only the head marker for types other than Civilian, Executive and Drifter; the
        /// marker drawn for a fleeing target of those three types ignores it.
        /// </summary>
        public static bool ShowTargetMarker { get; set; } = true;

        public static void CheckTarget()
        {
            Ped p = Target.Ped;
            // Without a live ped the call does nothing, so no outcome can be reached until
            // Target.Ped is valid.
            if (p == null || !p.Exists()) return;
            // Order matters here: the ambush spawns and the wanted level is set before
            // Main.CleanupAll, and the Wait calls block this script, so CheckTarget does not return
            // until the reset is done.
            if (p.IsDead)
            {
                if (GameState.CurrentSpecialEvent == SpecialEvent.Ambush)
                {
                    GTA.UI.Screen.ShowSubtitle(Localization.Get("Ambush"), 6000);
                    Vector3 playerPos = Game.Player.Character.Position;
                    // Two vehicles with four ambushers each gives at most eight AmbushSquad
                    // members; a vehicle that fails to spawn skips its whole crew.
                    for (int i = 0; i < 2; i++)
                    {
                        // Each vehicle gets its own random point about 40 units out, snapped to a
                        // road, so the two can arrive from different places.
                        Vector3 spawnPos = World.GetNextPositionOnStreet(playerPos.Around(40f));
                        Vehicle v = World.CreateVehicle(new Model("granger"), spawnPos);
                        if (v != null)
                        {
                            v.Mods.PrimaryColor = VehicleColor.MatteBlack;
                            EnemyVehicleTracker.TrackVehicle(v);
                            for (int j = 0; j < 4; j++)
                            {
                                Ped ambusher = World.CreatePed(new Model("s_m_y_blackops_01"), spawnPos.Around(2f));
                                if (ambusher != null)
                                {
                                    ambusher.Weapons.Give(WeaponHash.MicroSMG, 999, true, true);
                                    ambusher.Task.Combat(Game.Player.Character, TaskCombatFlags.None, (TaskThreatResponseFlags)16);
                                    AmbushSquad.Members.Add(ambusher);
                                }
                            }
                        }
                    }
                }

                // Notoriety of 40 or more gives three stars, 15 to 39 gives two, and anything
                // lower gives one; notoriety 20, for example, gives two stars.
                if (GameState.Notoriety >= 40)
                { Game.Player.Wanted.SetWantedLevel(3, false); Game.Player.Wanted.ApplyWantedLevelChangeNow(false); }
                else if (GameState.Notoriety >= 15)
                { Game.Player.Wanted.SetWantedLevel(2, false); Game.Player.Wanted.ApplyWantedLevelChangeNow(false); }
                else
                { Game.Player.Wanted.SetWantedLevel(1, false); Game.Player.Wanted.ApplyWantedLevelChangeNow(false); }
                // Executive targets have their bodyguards removed first, with a half-second pause
                // before the eliminated subtitle.
                if (Target.Type.Equals(TargetType.Executive)) { Bodyguards.Cleanup(); GTA.Script.Wait(500); }
                GTA.UI.Screen.ShowSubtitle(Localization.Get("TargetEliminatedMsg"), 4000);
                Compatibility.CurrentBlip(p)?.Delete();
                MG_Log.Write($"Target Eliminated: {p.Handle}");
                Statistics.TargetsEliminated++;
                ContractPayout.RewardTargetKill();
                GameState.CompleteContract();
                Statistics.RecordOutcome(MissionOutcome.Success);
                GameState.ActiveStage = ContractStatus.None;
                PedCleanup.TargetEliminatedJustNow = true;
                Main.CleanupAll();
                GTA.Script.Wait(5000);
                // The count shown already includes this kill, because the counter was incremented
                // before the five-second wait.
                GTA.UI.Screen.ShowSubtitle(Localization.Get("TotalTargetsMsg") + Statistics.TargetsEliminated.ToString() + "~w~.", 5000);
                GameState.IsBlitzMission = false;
                GameState.BlitzTimer = 0;
                GameState.CurrentSpecialEvent = SpecialEvent.None;
                MissionController.ResetMission(); return;
            }
            var r = p.Position.DistanceTo(PlayerState.Ped.Position);
            // Escape needs both conditions, so a distant target that is not fleeing keeps the
            // contract open.
            if (TargetAI.IsFleeing && r > EscapeDistance)
            {
                FailMission();
                return;
            }
            // Only types other than Civilian, Executive and Drifter get the optional marker, the
            // blitz timer and the random police recognition.
            if (!(Target.Type.Equals(TargetType.Civilian) || Target.Type.Equals(TargetType.Executive) || Target.Type.Equals(TargetType.Drifter)))
            {
                if (ShowTargetMarker) World.DrawMarker(MarkerType.UpsideDownCone, Compatibility.GetBoneCoord(p, (int)Bone.SkelHead) + new Vector3(0f, 0f, 0.6f), Vector3.Zero, new Vector3(0f, 180f, 0f), new Vector3(0.4f, 0.4f, 0.4f), System.Drawing.Color.Red);
                if (GameState.IsBlitzMission)
                {
                    // The countdown loses at most one second per call once more than 1000 ms of
                    // game time have passed. Because lastBlitzTick then jumps to the current time,
                    // slower calls do not catch up. With BlitzTimer at 3, three such steps reach 0
                    // and fail the mission.
                    if (Game.GameTime > lastBlitzTick + 1000)
                    {
                        GameState.BlitzTimer--;
                        lastBlitzTick = Game.GameTime;
                        if (GameState.BlitzTimer <= 0)
                        {
                            FailMission();
                            // This longer subtitle appears only after FailMission has already
                            // waited and reset, so it follows the shorter escape message.
                            GTA.UI.Screen.ShowSubtitle(Localization.Get("TargetEscapedLong"), 5000);
                            return;
                        }
                    }
                    GTA.UI.Screen.ShowHelpTextThisFrame(Localization.Get("BlitzOrderTimer") + GameState.BlitzTimer.ToString() + Localization.Get("SecondsAbbr"));
                }

                // With heat above 50 and no wanted level, each call has a 5 in 10000 (0.05%)
                // chance to set one star.
                if (GameState.HeatLevel > 50f && Game.Player.WantedLevel == 0)
                {
                    if (TargetFinder.rng.Next(10000) < 5)
                    {
                        Game.Player.WantedLevel = 1;
                        GTA.UI.Notification.Show(Localization.Get("RecognizedByPolice"));
                    }
                }
            }
            else
            {
                // A fleeing Civilian, Executive or Drifter target gets blips, an ambush squad
                // update and an always-on head marker; when not fleeing, the player only gets a
                // distance hint.
                if (TargetAI.IsFleeing)
                {
                    Target.AddBlips();
                    AmbushSquad.Update(); World.DrawMarker(MarkerType.UpsideDownCone, Compatibility.GetBoneCoord(p, (int)Bone.SkelHead) + new Vector3(0f, 0f, 0.6f), Vector3.Zero, new Vector3(0f, 180f, 0f), new Vector3(0.4f, 0.4f, 0.4f), System.Drawing.Color.Red);
                }
                else
                {
                    TargetAwareness.ShowDistance(PlayerState.Ped, p);
                }
            }
        }

        private static bool checkFlag = false;

        public static void ResetCheckFlag()
        {
            checkFlag = false;
        }

        /// <summary>
        /// Shared failure path for both the distance escape and an expired blitz timer. It clears
        /// the blitz and event state, removes the target blip when a ped reference exists, charges
        /// the penalty and records the failure. It then blocks five seconds before ResetMission.
        /// </summary>
        private static void FailMission()
        {
            GTA.UI.Screen.ShowSubtitle(Localization.Get("TargetEscapedFailed"), 4000);
            MG_Log.Write("Target Escaped. Mission Failed.");
            GameState.IsBlitzMission = false;
            GameState.BlitzTimer = 0;
            GameState.CurrentSpecialEvent = SpecialEvent.None;
            Ped p = Target.Ped;
            if (p == null) { } else Compatibility.CurrentBlip(p)?.Delete();
            ContractPayout.ChargeFailurePenalty();
            Statistics.RecordOutcome(MissionOutcome.Failure);
            GameState.ActiveStage = ContractStatus.None;
            Main.CleanupAll();
            GTA.Script.Wait(5000);
            MissionController.ResetMission();
        }
    }
}
