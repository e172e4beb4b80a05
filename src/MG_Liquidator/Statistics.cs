using GTA;

namespace MG_Liquidator
{
    /// <summary>
    /// The player's saved progress. TargetsEliminated is also the level the rest of the mod reads.
    /// Both counters and the experience (GameState.Experience, which gives the rank) live in the
    /// settings file, section "Statistics".
    /// </summary>
    public static class Statistics
    {
        public static int TargetsEliminated { get; set; }

        public static int Level => TargetsEliminated;

        public static int MissionsStarted { get; set; }

        /// <summary>
        /// Logs how the contract ended and saves the counters and the experience; they are changed
        /// by the callers (a kill is counted and paid before this runs).
        /// </summary>
        public static void RecordOutcome(MissionOutcome outcome)
        {
            MG_Log.Write($"Contract outcome: {outcome}. Targets eliminated={TargetsEliminated}, contracts started={MissionsStarted}");
            ScriptSettings file = ScriptSettings.Load(Settings.FilePath);
            file.SetValue("Statistics", "TargetsEliminated", TargetsEliminated);
            file.SetValue("Statistics", "MissionsStarted", MissionsStarted);
            file.SetValue("Statistics", "Experience", GameState.Experience);
            file.Save();
        }

        public static void Load()
        {
            ScriptSettings file = ScriptSettings.Load(Settings.FilePath);
            TargetsEliminated = file.GetValue("Statistics", "TargetsEliminated", 0);
            MissionsStarted = file.GetValue("Statistics", "MissionsStarted", 0);
            GameState.Experience = file.GetValue("Statistics", "Experience", 0);
        }
    }
}
