namespace MG_Liquidator
{
using GTA;
using GTA.Math;
using GTA.Native;
using SelnoBex;
public class LiquidatorMission : Script
{
    /// <summary>
    /// The sprite is cast from a raw integer rather than a named BlipSprite member.
    /// </summary>
    private static readonly BlipSprite TargetBlipSprite = (BlipSprite)458;
    private static readonly BlipColor TargetBlipColor = BlipColor.Red;

    public static Vector3 TargetLocation { get; set; }
    public static Blip TargetBlip { get; set; }
    public static TargetArea CurrentArea { get; set; }
    public static bool AwaitingArrival { get; set; }
    public static bool MissionActive { get; set; }

    /// <summary>
    /// Runs the accept half of a call. The player's death is checked after each animated stage and,
    /// if dead, the prop and animations are cleaned up and the method returns early, so
    /// AwaitingArrival is never set and the cellphone stays disabled.
    /// </summary>
    public static void AcceptMission()
    {
        CallManager.EndCall();
        Ped player = PlayerState.Ped;
        PlayerState.DisableCellphone = true;
        Prop phone = null;
        if (! Settings.DisableAnimations)
        {
            PhoneInteraction.TakeOutPhone(player);
            PhoneInteraction.PlayTalkAnimation(player);
            phone = PhoneInteraction.AttachPhone(player);
            // Each clip on channel 0 plays out before the next one starts on it.
            TargetFinder.PlayAndWait(Sounds.PhoneBeep);
            TargetFinder.PlayAndWait(Sounds.PhoneRing);
            if (! player.IsAlive)
            {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }
        }
        // The target is chosen from CurrentArea, so CurrentArea must be set before a call is
        // accepted.
        TargetLocation = MapLocation.GetRandomPosition(CurrentArea);
        string streetName = MapLocation.GetStreetName(TargetLocation);
        MessageDisplay.ShowSubtitle("~g~" + PhoneContactScript.ContactName + Localization.Get("ReachLocation") + streetName + Localization.Get("CallWhenThere"), 6500);
        TargetFinder.PlayAndWait(Sounds.BriefingPart1);
        AudioPlayer.Play(Sounds.BriefingPart2, 0, false);
        if (! Settings.DisableAnimations)
        {
            while (AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            if (! player.IsAlive)
            {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }
            AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
        }
        MessageDisplay.ShowNotification(Localization.Get("GpsCoordinates") + streetName + Localization.Get("Received"));
        // The blip is kept in TargetBlip so that Cleanup can remove it when the job is cancelled
        // or finished.
        TargetBlip = BlipHelper.CreateBlip(TargetLocation, true, TargetBlipSprite, TargetBlipColor);
        if (! Settings.DisableAnimations)
        {
            PhoneInteraction.PutAwayPhone(player);
            if (! player.IsAlive)
            {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }
            // phone is only assigned when animations are enabled, so it is only used inside the same
            // DisableAnimations check.
            phone.Detach();
            phone.Delete();
            PhoneInteraction.StopTalkAnimation(player);
        }
        AwaitingArrival = true;
        PlayerState.DisableCellphone = false;
    }

    public static void DeclineMission()
    {
        GameState.DeclineCount++;
        if (GameState.DeclineCount > 3)
        {
            GameState.CallsBlocked = true;
            CallManager.EndCall();
            GameState.BlockCalls();
        }
        else
        {
            PlayerState.DisableCellphone = true;
            Ped player = PlayerState.Ped;
            Prop phone = null;
            if (! Settings.DisableAnimations)
            {
                PhoneInteraction.TakeOutPhone(player);
                PhoneInteraction.PlayTalkAnimation(player);
                phone = PhoneInteraction.AttachPhone(player);
                GTA.Script.Wait(500);
                AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
                // Each play is followed by a wait until channel 0 reports playing and then, where
                // the clip must finish, a wait until it stops. Without the first loop the "still
                // playing" check could pass before the clip starts and the next sound would cut
                // in.
                while (! AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                GTA.Script.Wait(500);
                AudioPlayer.Play(Sounds.PhoneRing, 0, false);
                while (! AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                GTA.Script.Wait(300);
                while (AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                if (! player.IsAlive)
                {
                    PhoneInteraction.ReleasePhone(player, phone);
                    return;
                }
            }
            MessageDisplay.ShowSubtitle("~g~" + PhoneContactScript.ContactName + Localization.Get("MissionDeclined"), 6000);
            AudioPlayer.Play(Sounds.DeclinedReply, 0, false);
            while (! AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            GTA.Script.Wait(300);
            while (AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            // From the second decline onward a random remark is added after the declined reply.
            if (GameState.DeclineCount > 1)
            {
                while (AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                Sounds.PlayRandomRemark();
                while (! AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                while (AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
            }
            GTA.Script.Wait(1000);
            // phone is null when animations are disabled, so death cleanup is guarded by the same
            // setting.
            if (! Settings.DisableAnimations && ! player.IsAlive)
            {
                PhoneInteraction.ReleasePhone(player, phone);
                return;
            }
            // The third decline makes the player shout an insult; the first two get a thanks.
            if (GameState.DeclineCount > 2)
            {
                Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE, PlayerState.Ped, "GENERIC_INSULT_HIGH", "SPEECH_PARAMS_FORCE_SHOUTED_CRITICAL");
            }
            else
            {
                Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE, PlayerState.Ped, "GENERIC_THANKS", "SPEECH_PARAMS_FORCE_SHOUTED_CRITICAL");
            }
            GTA.Script.Wait(1500);
            if (! Settings.DisableAnimations)
            {
                AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
                while (! AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                GTA.Script.Wait(500);
                if (! player.IsAlive)
                {
                    PhoneInteraction.ReleasePhone(player, phone);
                    return;
                }
                PhoneInteraction.PutAwayPhone(player);
                GTA.Script.Wait(450);
                phone.Detach();
                phone.Delete();
                PhoneInteraction.StopTalkAnimation(player);
            }
            CallManager.EndCall();
            PlayerState.DisableCellphone = false;
        }
    }

    /// <summary>
    /// Plays a call that only insults the player and offers no job. Unlike the accept and decline
    /// paths it always plays the phone animations, ignoring Settings.DisableAnimations, and never
    /// ends the call through CallManager. If the player dies at any check, the cellphone remains
    /// disabled.
    /// </summary>
    public static void InsultCall()
    {
        PlayerState.DisableCellphone = true;
        Ped player = PlayerState.Ped;
        PhoneInteraction.TakeOutPhone(player);
        PhoneInteraction.PlayTalkAnimation(player);
        Prop phone = PhoneInteraction.AttachPhone(player);
        GTA.Script.Wait(500);
        AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
        while (! AudioPlayer.IsPlaying(0))
        {
            GTA.Script.Wait(100);
        }
        GTA.Script.Wait(500);
        AudioPlayer.Play(Sounds.PhoneRing, 0, false);
        while (! AudioPlayer.IsPlaying(0))
        {
            GTA.Script.Wait(100);
        }
        GTA.Script.Wait(300);
        while (AudioPlayer.IsPlaying(0))
        {
            GTA.Script.Wait(100);
        }
        if (! player.IsAlive)
        {
            PhoneInteraction.ReleasePhone(player, phone);
        }
        else
        {
            AudioPlayer.Play(Sounds.InsultReply, 0, false);
            while (! AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            while (AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            GTA.Script.Wait(1000);
            if (! player.IsAlive)
            {
                PhoneInteraction.ReleasePhone(player, phone);
            }
            else
            {
                Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_NATIVE, PlayerState.Ped, "GENERIC_FUCK_YOU", "SPEECH_PARAMS_FORCE_SHOUTED_CRITICAL");
                GTA.Script.Wait(1500);
                AudioPlayer.Play(Sounds.PhoneBeep, 0, false);
                while (! AudioPlayer.IsPlaying(0))
                {
                    GTA.Script.Wait(100);
                }
                GTA.Script.Wait(500);
                if (! player.IsAlive)
                {
                    PhoneInteraction.ReleasePhone(player, phone);
                }
                else
                {
                    PhoneInteraction.PutAwayPhone(player);
                    GTA.Script.Wait(450);
                    phone.Detach();
                    phone.Delete();
                    PhoneInteraction.StopTalkAnimation(player);
                    PlayerState.DisableCellphone = false;
                }
            }
        }
    }

    /// <summary>
    /// Starting a job resets the decline count, so the block in DeclineMission only follows
    /// declines since the last started job.
    /// </summary>
    public static void StartMission()
    {
        GameState.DeclineCount = 0;
        MissionActive = true;
        Statistics.MissionsStarted++;
    }

    public static void CancelMission()
    {
        // The three-second wait happens before MissionActive is cleared, so the job still reads as
        // active during that time.
        GTA.Script.Wait(3000);
        MissionActive = false;
        // The contract's entities go with it, and the contract ends, before the cancel clips
        // play (the clean-up stops every audio channel).
        Main.CleanupAll();
        MissionController.ResetMission();
        MessageDisplay.ShowSubtitle(Localization.Get("MissionCancelledMsg"), 5000);
        if (! Sounds.Muted)
        {
            // The cancel notice plays on channel 1, so it is not cut by the reply on channel 0;
            // the reply starts once the notice has finished.
            AudioPlayer.Play(Sounds.CancelNotice, 1, false);
            while (! AudioPlayer.IsPlaying(1))
            {
                GTA.Script.Wait(100);
            }
            while (AudioPlayer.IsPlaying(1))
            {
                GTA.Script.Wait(100);
            }
        }
        AudioPlayer.Play(Sounds.CancelReply, 0, false);
        // The remark only follows when the roll is 10 or less; the wait for the reply to finish
        // happens only on that path.
        if (! (RandomHelper.Next() > 10))
        {
            while (! AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            while (AudioPlayer.IsPlaying(0))
            {
                GTA.Script.Wait(100);
            }
            Sounds.PlayRandomRemark();
        }
        CallManager.EndCall();
    }

    /// <summary>
    /// Starts a new contract from the contact's menu: the accept half of the call, then the
    /// contract itself, only when the accept half got to its end (it returns early, with
    /// AwaitingArrival unset, when the player dies during the call).
    /// </summary>
    public static void StartNewContract()
    {
        AcceptMission();
        if (AwaitingArrival) StartMission();
    }

    /// <summary>
    /// The cancel step of a call made during a contract; it ends in CancelMission.
    /// </summary>
    public static void CancelByPhone()
    {
        MG_Log.Write("Contract cancelled by the player over the phone.");
        CancelMission();
    }

    /// <summary>
    /// The player died during the contract: it counts as a failure, and everything it spawned
    /// is cleaned before it ends.
    /// </summary>
    public static void Fail()
    {
        MG_Log.Write("Player died during the contract. Contract failed.");
        Statistics.RecordOutcome(MissionOutcome.Failure);
        Main.CleanupAll();
        MissionController.ResetMission();
    }

    /// <summary>
    /// Ends a contract whose stage reads Completed.
    /// </summary>
    public static void Finish()
    {
        Main.CleanupAll();
        MissionController.ResetMission();
    }

    /// <summary>
    /// An action-key request before the target is found and briefed cancels the contract.
    /// </summary>
    public static bool IsCancelled => MissionActive && ! TargetFinder.TargetFound;

    /// <summary>
    /// An action-key request after the briefing keeps the contract going: the target is marked
    /// again.
    /// </summary>
    public static void Continue()
    {
        TrackTarget();
    }

    public static bool HasTarget => SelnoBex.Target.Ped != null && SelnoBex.Target.Ped.Exists();

    /// <summary>
    /// Keeps the target, its vehicle and its passengers marked on the map.
    /// </summary>
    public static void TrackTarget()
    {
        SelnoBex.Target.AddBlips();
    }

    /// <summary>
    /// Puts back the blips of a running contract: the location blip while the target is still
    /// to be found, and the target's own blips.
    /// </summary>
    public static void Restore()
    {
        if (! MissionActive)
        {
            return;
        }
        if (! TargetFinder.TargetFound && (TargetBlip == null || ! TargetBlip.Exists()))
        {
            TargetBlip = BlipHelper.CreateBlip(TargetLocation, true, TargetBlipSprite, TargetBlipColor);
        }
        TrackTarget();
    }

    /// <summary>
    /// Resets arrival tracking and the cellphone and removes the target marker if one exists. It
    /// leaves MissionActive and TargetBlip unchanged.
    /// </summary>
    public static void Cleanup()
    {
        AwaitingArrival = false;
        PlayerState.DisableCellphone = false;
        if (TargetBlip != null)
        {
            BlipHelper.RemoveBlip(TargetBlip);
        }
    }
}
}
