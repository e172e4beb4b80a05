using System;
using GTA;

namespace MG_Liquidator
{
    /// <summary>
    /// The mod's options, read from and written to its settings file through ScriptSettings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Relative to the game folder, beside the mod in scripts.
        /// </summary>
        public const string FilePath = "scripts\\MG_Liquidator.ini";

        public static bool DisableAnimations { get; set; } = false;
        public static bool ExtraActionsEnabled { get; set; } = true;
        public static bool AlwaysFlee { get; set; } = false;

        /// <summary>
        /// Percent chance that a target fights instead of fleeing, on RandomHelper.Next()'s 0 to
        /// 99 scale.
        /// </summary>
        public static int FightChance { get; set; } = 30;

        // TargetAwareness distances in metres: a drawn weapon is seen under WeaponSpotDistance;
        // penalties let it be seen from farther away, cover bonuses from closer.
        public static float MaxDistance { get; set; } = 100f;
        public static float WeaponSpotDistance { get; set; } = 15f;
        public static float AimingPenalty { get; set; } = 5f;
        public static float CoverBonus { get; set; } = 5f;
        public static float CoverBonusAiming { get; set; } = 3f;
        public static float PedStatePenalty { get; set; } = 5f;
        public static float WeaponDrawnPenalty { get; set; } = 5f;

        /// <summary>
        /// Debug switch: distance read-outs and spawn notices on screen.
        /// </summary>
        public static bool DebugMode { get; set; } = false;

        /// <summary>
        /// Reads the file and applies it: the saved language, the quick-mode difficulty and the
        /// values above. A missing file or key keeps the default.
        /// </summary>
        public static void Load()
        {
            ScriptSettings file = ScriptSettings.Load(FilePath);
            if (Enum.TryParse(file.GetValue("Settings", "Language", Localization.CurrentLanguage.ToString()), true, out Language language))
            {
                Localization.CurrentLanguage = language;
            }
            PhoneContactScript.QuickModeDifficulty = file.GetValue("Settings", "QuickModeDifficulty", "null") ?? "null";
            DisableAnimations = file.GetValue("Settings", "DisableAnimations", DisableAnimations);
            DebugMode = file.GetValue("Settings", "Debug", false);
            ExtraActionsEnabled = file.GetValue("Settings", "ExtraActionsEnabled", ExtraActionsEnabled);
            AlwaysFlee = file.GetValue("Settings", "AlwaysFlee", AlwaysFlee);
            FightChance = file.GetValue("Settings", "FightChance", FightChance);
            MaxDistance = file.GetValue("Awareness", "MaxDistance", MaxDistance);
            WeaponSpotDistance = file.GetValue("Awareness", "WeaponSpotDistance", WeaponSpotDistance);
            AimingPenalty = file.GetValue("Awareness", "AimingPenalty", AimingPenalty);
            CoverBonus = file.GetValue("Awareness", "CoverBonus", CoverBonus);
            CoverBonusAiming = file.GetValue("Awareness", "CoverBonusAiming", CoverBonusAiming);
            PedStatePenalty = file.GetValue("Awareness", "PedStatePenalty", PedStatePenalty);
            WeaponDrawnPenalty = file.GetValue("Awareness", "WeaponDrawnPenalty", WeaponDrawnPenalty);
        }

        public static int GetLevel() => Statistics.TargetsEliminated;

        /// <summary>
        /// Saves one value to the settings file at once.
        /// </summary>
        public static void SaveValue(string section, string key, object value)
        {
            ScriptSettings file = ScriptSettings.Load(FilePath);
            file.SetValue(section, key, value.ToString());
            file.Save();
        }
    }
}
