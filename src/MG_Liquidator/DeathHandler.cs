namespace MG_Liquidator
{
    /// <summary>
    /// What Main does around the player's death. Main sets WasDead while the player is dead and
    /// runs OnRespawn once on the first living frame after.
    /// </summary>
    public static class DeathHandler
    {
        public static bool WasDead { get; set; } = false;

        /// <summary>
        /// A call cut short by the death leaves the phone out and the cellphone disabled; both
        /// are reset.
        /// </summary>
        public static void OnRespawn()
        {
            MG_Log.Write("Player respawned.");
            if (PlayerState.NeedsReset)
            {
                PlayerState.Reset();
            }
        }

        /// <summary>
        /// A death inside a call that blocks Main's tick is never seen as a death: once no call
        /// is running, the phone state it left behind is reset the same way.
        /// </summary>
        public static void Update()
        {
            if (PlayerState.NeedsReset && !PhoneContactScript.IsCallActive)
            {
                PlayerState.Reset();
            }
        }

        public static void Cleanup()
        {
            WasDead = false;
        }
    }
}
