using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA.UI;
using SelnoBex;

namespace MG_Liquidator
{
    public class TargetFinder : Script
    {
        private static int failedSearchCount = 0;
        public static bool AreaReached { get; set; } = false;
        public static bool ForceArrival { get; set; } = false;
        public static bool TargetFound { get; set; } = false;
        public static bool MG_1677_CheckerTypePlayerFunctionCallExtraActionNotifyUIWantedPedBipFinderAIVehiclevehicleShowHelpMessagePedWeaponGroupShowHelpMessagevehicleVehiclePlayerFunctionExtraActionFunctionShowHelpMessageFunctionFunctionAIPedShowHelpMessage_1677 { get; set; } = false;

        public static Random rng = new Random();
        /// <summary>
        /// Setting the seed reseeds rng, so the fallback spawn's draws repeat for the same seed.
        /// </summary>
        public static int Seed { set { rng = new Random(value); } }
        private static bool isSearching = false;

        /// <summary>
        /// Runs the arrival check: horizontal distance from the player to the mission point,
        /// ignoring height. Arrival happens under 80 m, or when the ForceArrival flag forces it. The
        /// forcing flag is cleared after one use.
        /// </summary>
        public static void CheckArrival()
        {
            Ped player = Game.Player.Character;
            Vector3 playerPosition = player.Position;
            Vector3 targetLocation = LiquidatorMission.TargetLocation;
            // Only X and Y are compared, so a point on a rooftop or an overpass still counts as
            // reached from directly below.
            float distance = Vector2.Distance(new Vector2(playerPosition.X, playerPosition.Y), new Vector2(targetLocation.X, targetLocation.Y));

            if (Settings.DebugMode && distance < 1000f) GTA.UI.Screen.ShowHelpTextThisFrame("Distance to mission point: " + ((int)distance).ToString() + "m");
            // closeBy shows whether the player is within 50 m, which differs from the 80 m arrival
            // threshold.
            if(Settings.DebugMode) { string distanceLabel = Localization.Get("Distance"); bool closeBy = distance < 50f; MessageDisplay.ShowSubtitle(distanceLabel + ((int)distance).ToString() + Localization.Get("AtPosition") + closeBy.ToString(), 3000); }
            bool arrived = distance < 80f;
            // This is always covered by the check above and never changes arrived.
            if (distance < 30f) arrived = true;
            if (arrived || ForceArrival) {
                MG_Log.Write($"Arrival Triggered: Dist={distance}m, Pos={playerPosition}"); AreaReached = true;
                if(Settings.DebugMode) Notification.Show("Mission: Point reached. Starting target search...", false);
                if (ForceArrival) { ForceArrival = false; }
            }
        }

        /// <summary>
        /// Tries to find a suitable ambient NPC nearby to kill.
        /// Checks distance and existence.
        /// </summary>
        public static void SearchTarget()
        {
            if (isSearching) return;
            isSearching = true;
            
            // isSearching guards against re-entry: a second call while a search is running returns
            // at once, and the finally block clears the flag on every exit path, including the
            // early return when no candidate is found and any caught exception.
            try {
                Ped player = Game.Player.Character;
                Ped[] nearbyPeds = World.GetNearbyPeds(player, 400.0f);
                List<Ped> candidates = new List<Ped>();
                foreach (var ped in nearbyPeds)
                {
                    // A candidate must be a living human on foot or in an ordinary road vehicle
                    // and not occluded. Peds in trains, aircraft, boats, subs, free fall or police
                    // vehicles are skipped because the player could not reach them or would be
                    // drawn into police chases.
                    if (ped != null && ped.Exists() && ped.IsHuman && ped.IsAlive && !ped.IsRagdoll && !ped.IsFalling && !ped.IsInTrain && !ped.IsInHeli && !ped.IsInPlane && !ped.IsInBoat && !ped.IsInSub && !ped.IsInParachuteFreeFall && !ped.IsInPoliceVehicle && !ped.IsOccluded) {
                        float distance = player.Position.DistanceTo(ped.Position);
                        // Range: 50m to 400m
                        if (distance > 50.0f && distance < 400.0f) {
                            candidates.Add(ped); }
                    }
                }

                // Fallback: If no ambient peds found, create one nearby
                if (candidates.Count == 0) {
                    MG_Log.Write("No suitable ambient NPCs found. Attempting fallback spawn.");
                    
                    // Random points 70m to 130m around the player
                    Vector3 origin = player.Position;
                    Vector3 spawnPosition = Vector3.Zero;
                    // Up to 10 random points on a ring are tried. For example, angle 0 with radius
                    // 100 gives (origin.X + 100, origin.Y). Each point is snapped to the nearest
                    // sidewalk, and the loop stops at the first one more than 50 m from the
                    // player. If all 10 snap within 50 m, the last non-zero result is still used.
                    for(int i=0; i<10; i++) {
                        float angle = (float)(rng.NextDouble() * Math.PI * 2d);
                        // The radius lies in [70, 130) m: 70 plus a value up to, but not
                        // including, 60.
                        float radius = 70f + (float)(rng.NextDouble() * 60d);
                        var pointCandidate = new Vector3(origin.X + radius * (float)Math.Cos(angle), origin.Y + radius * (float)Math.Sin(angle), origin.Z);
                        spawnPosition = World.GetNextPositionOnSidewalk(pointCandidate);
                        if (spawnPosition != Vector3.Zero && spawnPosition.DistanceTo(origin) > 50.0f)
                            break;
                    }

                    // Vector3.Zero is treated as "no position found". The street lookup is tried
                    // next, and after that a raw point with no navigation check.
                    if (spawnPosition == Vector3.Zero) {
                         spawnPosition = World.GetNextPositionOnStreet(origin.Around(100f)); // Fallback 1
                        if (spawnPosition == Vector3.Zero) spawnPosition = origin.Around(80f); // Fallback 2
                    }
                    
                    MG_Log.Write($"Selected Spawn Position: {spawnPosition}");

                    // Spawn Logic
                    // Use diverse, common ambient models
                    var models = new Model[] {
                        "a_m_y_business_01", "a_m_y_downtown_01", "a_m_y_stwhi_02", 
                        "a_f_y_business_01", "a_m_y_mexthug_01", "a_f_y_tourist_01",
                        "a_m_m_business_01", "a_f_m_business_02", "a_m_y_hiker_01", "a_f_y_hiker_01",
                        "a_m_y_hipster_01", "a_m_y_smartcas_01", "a_m_y_stbla_01", "a_m_y_stbla_02",
                        "a_m_y_gay_01", "a_m_y_genstreet_01", "a_m_m_fatlatin_01"
                    };
                    // rng.Next(Length) returns an index in [0, Length), so every model can be
                    // chosen.
                    Model model = models[rng.Next(models.Length)];
                    // Request waits at most 5000 ms. IsLoaded must be checked afterwards because
                    // the request can time out.
                    model.Request(5000);
                    
                    if (model.IsLoaded) {
                         Ped spawnedPed = World.CreatePed(model, spawnPosition);
                         
                         if (spawnedPed != null && spawnedPed.Exists()) {
                             MG_Log.Write($"Target Spawned: Model={model.Hash}, Pos={spawnPosition}");
                             
                             // Event Chance
                             int eventChance = rng.Next(100);
                             if (eventChance < 8) // 8% chance for Baba Yaga (Ultra Rare)
                             {
                                 GameState.CurrentSpecialEvent = SpecialEvent.BabaYaga;
                                 // MaxHealth is raised before Health because the health value is
                                 // limited by the maximum.
                                 spawnedPed.MaxHealth = 1000;
                                 spawnedPed.Health = 1000;
                                 spawnedPed.Armor = 200;
                                 spawnedPed.Weapons.Give(WeaponHash.CombatPistol, 999, true, true);
                                 GTA.UI.Screen.ShowSubtitle(Localization.Get("ContractBabaYaga"), 7000);
                             }
                             else if (eventChance < 18) // 10% chance for Ambush
                             {
                                 GameState.CurrentSpecialEvent = SpecialEvent.Ambush;
                             } 
                             else if (eventChance < 26) // 8% chance for Millionaire
                             {
                                 GameState.CurrentSpecialEvent = SpecialEvent.Millionaire;
                                 // Spawn Luxury Car (Super Diamond for Millionaire)
                                 Vector3 carPosition = World.GetNextPositionOnStreet(spawnPosition); 
                                 // If no street node is found, the car is placed at the ped's own
                                 // position.
                                 if(carPosition == Vector3.Zero) carPosition = spawnPosition;
                                 
                                 Vehicle car = World.CreateVehicle(new Model("superdiamond"), carPosition);
                                 if(car != null) {
                                     car.Mods.PrimaryColor = VehicleColor.PureGold; // Luxury color
                                     // The target rides in the right rear seat so that the
                                     // driver's seat is free for the chauffeur spawned next.
                                     spawnedPed.SetIntoVehicle(car, VehicleSeat.RightRear);
                                     
                                     // Spawn Driver
                                     Ped driver = World.CreatePed(new Model("s_m_y_highsec_01"), carPosition);
                                     if(driver != null) {
                                         driver.SetIntoVehicle(car, VehicleSeat.Driver);
                                         // BlockPermanentEvents keeps the chauffeur on his cruise
                                         // task instead of reacting to ambient events such as
                                         // nearby gunfire.
                                         driver.BlockPermanentEvents = true;
                                         driver.Task.CruiseWithVehicle(car, 20f, VehicleDrivingFlags.StopForVehicles | VehicleDrivingFlags.StopForPeds | VehicleDrivingFlags.SwerveAroundAllVehicles | VehicleDrivingFlags.SteerAroundStationaryVehicles | VehicleDrivingFlags.SteerAroundPeds | VehicleDrivingFlags.SteerAroundObjects | VehicleDrivingFlags.StopAtTrafficLights | VehicleDrivingFlags.GoOffRoadWhenAvoiding);
                                         // The driver is added to the Bodyguards collection. Any
                                         // collection, clear or release step on that class then
                                         // covers this ped as well.
                                         Bodyguards.Guards.Add(driver); 
                                     }
                                     GTA.UI.Screen.ShowSubtitle(Localization.Get("VipTargetSpotted"), 8000);
                                 }
                             }

                             // The spawned ped becomes the only candidate, so it is always the one
                             // chosen below.
                             candidates.Add(spawnedPed);
                         } else {
                             MG_Log.Write("ERROR: World.CreatePed returned null.");
                         }

                         // The model is released whether or not creation succeeded. Peds that were
                         // already created keep their model.
                         model.MarkAsNoLongerNeeded();
                    } else {
                        MG_Log.Write($"ERROR: Model {model.Hash} failed to load.");
                    }
                } else {
                     MG_Log.Write($"Found {candidates.Count} potential ambient targets.");
                }

                if (candidates.Count == 0)
                {
                     // Reached only when neither an ambient ped nor a spawned ped is available,
                     // for example when the model failed to load or CreatePed returned null.
                     if(Sounds.PlayAreaLines)
                     {
                        Sounds.PlayAreaLines = false;
                        // When the gate flag is set it is cleared here so this branch runs once
                        // per reset. If the other flag is false, the first audio is queued and the
                        // two loops then wait in 100 ms steps, first until channel 1 reports it is
                        // playing and then until it stops, so the second clip on channel 2 does
                        // not overlap it. If channel 1 never starts, the first loop never ends and
                        // the search stays flagged as running.
                        if (!Sounds.Muted) { AudioPlayer.Play(Sounds.AreaEmpty1, 1, false); while(!AudioPlayer.IsPlaying(1)){Script.Wait(100);} while(AudioPlayer.IsPlaying(1)){Script.Wait(100);}}
                        AudioPlayer.Play(Sounds.AreaEmpty2, 2, false); }
                     MessageDisplay.ShowSubtitle(Localization.Get("CheckingArea"));
                     // The failure count is raised and the method returns without choosing a
                     // target, so the caller is expected to call it again later.
                     failedSearchCount++;
                     return;
                }

                // Prefer male targets when any are available
                List<Ped> maleCandidates = candidates.Where(c => c.Gender == Gender.Male).ToList();
                if (maleCandidates.Count > 0) candidates = maleCandidates;
            
                Ped closestTarget = FindClosestTarget(candidates);
                // closestTarget can be null only if every candidate is the player ped.
                if (closestTarget != null) {
                     MG_Log.Write($"Mission Target Selected: {closestTarget.Handle}");
                    // The profile (type, stats, behaviour, extra actions) is drawn before the ped is
                    // assigned, because AssignTarget applies the accuracy and armour drawn here.
                    TargetGenerator.Generate();
                    Target.AssignTarget(closestTarget);
                    Bodyguards.AddBlips();
                    Target.AddBlips();
                    // Guard count and squad waves come from the difficulty and level, once the
                    // target's type is known.
                    Bodyguards.GuardCount = GameState.GetEnemyCount();
                    Squads.WaveCount = GameState.GetVehicleCount();
                    Bodyguards.SpawnGuards();
                    Squads.SpawnSquads();

                    BlipHelper.RemoveBlip(LiquidatorMission.TargetBlip);
                    BriefTarget(closestTarget);
                    // The found flag is set only after briefing finishes. BriefTarget waits on
                    // audio, so a target death during the briefing still lets this flag be set.
                    // A contract that ended meanwhile (its clean-up resets the target) gets neither
                    // the flag nor the notification.
                    if (Target.Ped != closestTarget) return;
                    TargetFound = true;
                    GTA.UI.Notification.Show(Localization.Get("VipTargetSpotted"), false);
                }
                return;
            } catch(Exception e) { MG_Log.Error("Error in SearchTarget", e); } finally { isSearching = false; }
        }
        /// <summary>
        /// Resets the state for a new mission. It clears the arrival, force and found flags and
        /// re-arms the two Sounds flags, including the gate for the one-time audio in the search.
        /// </summary>
        public static void Cleanup()
        {
            AreaReached = false;
            ForceArrival = false;
            TargetFound = false;
            Sounds.PlayAreaLines = true;
            Sounds.MG_1520_PlayAnimationFunctionWeaponExtraActionShowHelpMessageTypeCallPedvehicleVehiclePlayerWantedUICheckerPedNotifyCheckerVehicleFunctionTypeWeaponShowHelpMessageUIAIWeaponUIPlayAnimationShowHelpMessagePlayAnimationShowHelpMessage_1520 = true;
        }

        // Describes the selected target to the player over the phone
        private static void BriefTarget(Ped target)
        {
            Gender gender = target.Gender;
            bool inVehicle = PhoneInteraction.IsInVehicle(target);
            Ped player = PlayerState.Ped;
            // RandomHelper.Next with no arguments is compared with 89. Its range is not shown here, so the
            // share of detailed lines cannot be worked out from this file.
            bool detailed = RandomHelper.Next() > 89;

            string noun, pronoun;
            if (gender == Gender.Male) {
                noun = Localization.Get("Man");
                pronoun = Localization.Get("He");
            } else {
                noun = Localization.Get("Woman");
                pronoun = Localization.Get("She");
            }

            string vehicleText = "";
            if (inVehicle) {
                Vehicle vehicle = target.CurrentVehicle;
                string vehicleName = Compatibility.GetFriendlyName(vehicle);
                vehicleText = Localization.Get("And") + pronoun + Localization.Get("InVehicle") + vehicleName + "~w~";
            }

            // The phone sequence starts only if the player is alive. Each audio step below waits
            // for playback, so the player and target are checked again after every step, and the
            // phone is put away before returning.
            if (!player.IsAlive) return;

            PlayerState.DisableCellphone = true;
            PlayAndWait(Sounds.PhoneRing);
            if (!player.IsAlive || target.IsDead) {
                // Here StopPhoneInteraction is used, while later failures call ReleasePhone with the
                // phone prop taken out below, because no prop exists yet at this point.
                PhoneInteraction.StopPhoneInteraction(player);
                return;
            }

            Prop phone = PhoneInteraction.AttachPhone(player);
            PhoneInteraction.PlayTalkAnimation(player);
            PhoneInteraction.TakeOutPhone(player);
            PlayAndWait(Sounds.PhoneBeep);
            if (!player.IsAlive) {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }

            int duration = 6000;
            string voiceLine = Sounds.TargetClip(detailed);
            string clueAudio = "";
            string clueAudioFollowUp = "";
            string message = "~g~" + PhoneContactScript.ContactName + Localization.Get("YourTargetIs") + noun + vehicleText + ".";

            // For every type except TargetType.Civilian, the message is longer, stays on screen for 9000 ms
            // instead of 6000 ms, and carries a clue. clueIndex comes from RandomHelper.Next(1, 6), and the
            // same index selects both the clue audio and the clue text so the two match.
            if (!Target.Type.Equals(TargetType.Civilian)) {
                duration = 9000;
                int clueIndex = RandomHelper.Next(1, 6);
                clueAudioFollowUp = Sounds.TypeDescriptionClip();
                string clueSuffix = Sounds.TypeDescriptionText();
                clueAudio = Sounds.AttentionClip(clueIndex);
                string clueText = Sounds.AttentionText(clueIndex);
                message = message + " " + clueText + clueSuffix;
            }

            MessageDisplay.ShowSubtitle(message, duration);
            PlayAndWait(voiceLine);
            if (!player.IsAlive) {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }

            if (inVehicle) {
                PlayAndWait(Sounds.InVehicleClip());
            }
            if (!player.IsAlive) {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }

            if (!Target.Type.Equals(TargetType.Civilian)) {
                PlayAndWait(clueAudio);
                PlayAndWait(clueAudioFollowUp);
            }
            if (!player.IsAlive) {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }

            // The player ped is made to shout a thanks line as the call closes.
            Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE, PlayerState.Ped, "GENERIC_THANKS", "SPEECH_PARAMS_FORCE_SHOUTED_CRITICAL");
            if (!player.IsAlive) {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }

            PlayAndWait(Sounds.PhoneBeep);
            if (!player.IsAlive || target.IsDead) {
                PhoneInteraction.StopPhoneInteraction(player);
                return;
            }

            PlayAndWait(Sounds.PhoneBeep);
            // The phone is put away on every path that reaches this point, before the last
            // liveness check.
            PhoneInteraction.StopPhoneInteraction(player);
            if (!player.IsAlive || target.IsDead) return;

            // The Bodyguards and Target refresh calls are skipped for types TargetType.Executive,
            // TargetType.Professional and TargetType.Biker.
            bool refresh = !Target.Type.Equals(TargetType.Executive)
                && !Target.Type.Equals(TargetType.Professional)
                && !Target.Type.Equals(TargetType.Biker);
            if (refresh) {
                Bodyguards.AddBlips();
                Target.AddBlips();
            }
        }
        
        // Plays one clip of a call on channel 0 and waits until it has started and ended, so the
        // next clip does not cut it off and the checks between the steps come after each clip.
        internal static void PlayAndWait(string clip)
        {
            AudioPlayer.Play(clip, 0, false);
            while (!AudioPlayer.IsPlaying(0)) Script.Wait(100);
            while (AudioPlayer.IsPlaying(0)) Script.Wait(100);
        }

        // Returns the candidate closest to the player
        private static Ped FindClosestTarget(List<Ped> candidates)
        {
            Ped closest = null;
            Ped player = PlayerState.Ped;
            float closestDistance = float.MaxValue;

            foreach(var candidate in candidates)
            {
                if(candidate == player) continue;
                
                // This is a full 3D distance, unlike the horizontal distance used in the arrival
                // check.
                float distance = World.GetDistance(player.Position, candidate.Position);

                if(distance < closestDistance)
                {
                    closest = candidate;
                    closestDistance = distance;
                }
            }
            return closest;
        }
    }
}
