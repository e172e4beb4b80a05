using GTA;
using GTA.Native;

namespace MG_Liquidator
{
    /// <summary>
    /// The player as the contract code sees it: the character, the phone and the police.
    /// </summary>
    public static class PlayerState
    {
        public static Ped Ped => Game.Player.Character;

        public static Player Player => Game.Player;

        public static bool IsAlive() => Ped.IsAlive;

        /// <summary>
        /// True while the player's own game phone is out.
        /// </summary>
        public static bool IsUsingCellphone => Function.Call<bool>(Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK, Ped);

        /// <summary>
        /// Set while one of the mod's phone calls runs. A call cut short by the player's death
        /// leaves it set, which is what NeedsReset reports.
        /// </summary>
        public static bool DisableCellphone { get; set; }

        public static bool NeedsReset => DisableCellphone;

        /// <summary>
        /// Puts the phone away and deletes any phone prop left on the player; this also clears
        /// DisableCellphone.
        /// </summary>
        public static void Reset()
        {
            PhoneInteraction.StopPhoneInteraction(Ped);
            DisableCellphone = false;
        }

        /// <summary>
        /// The police are told about the player: at least two wanted stars, applied at once.
        /// </summary>
        public static void ReportToPolice()
        {
            if (Player.WantedLevel < 2)
            {
                Player.Wanted.SetWantedLevel(2, false);
                Player.Wanted.ApplyWantedLevelChangeNow(false);
            }
        }
    }
}
