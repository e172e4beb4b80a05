namespace MG_Liquidator
{
    using System.Collections.Generic;
    using GTA;
    using SelnoBex;

    /// <summary>
    /// The clips the contact's calls play, relative to the game folder, and the choice of the
    /// briefing's lines.
    /// </summary>
    public static class Sounds
    {
        private const string Folder = @"scripts\MG_Liquidator\SOUND\";

        public static string PhoneBeep { get; } = Folder + "PhoneBeep.mp3";
        public static string PhoneRing { get; } = Folder + "PhoneRing.mp3";
        public static string BriefingPart1 { get; } = Folder + "BriefingPart1.mp3";
        public static string BriefingPart2 { get; } = Folder + "BriefingPart2.mp3";
        public static string DeclinedReply { get; } = Folder + "DeclinedReply.mp3";
        public static string InsultReply { get; } = Folder + "InsultReply.mp3";
        public static string CancelNotice { get; } = Folder + "CancelNotice.mp3";
        public static string CancelReply { get; } = Folder + "CancelReply.mp3";

        // The two lines played when the search finds no one in the area.
        public static string AreaEmpty1 { get; } = Folder + "AreaEmpty1.mp3";
        public static string AreaEmpty2 { get; } = Folder + "AreaEmpty2.mp3";

        private static readonly string[] Remarks = { Folder + "Remark1.mp3", Folder + "Remark2.mp3", Folder + "Remark3.mp3" };

        public static bool Muted { get; set; }

        // The gate for the search's one-time area lines, and its companion; both re-armed for each
        // contract by TargetFinder's reset.
        public static bool PlayAreaLines { get; set; } = true;
        public static bool MG_1520_PlayAnimationFunctionWeaponExtraActionShowHelpMessageTypeCallPedvehicleVehiclePlayerWantedUICheckerPedNotifyCheckerVehicleFunctionTypeWeaponShowHelpMessageUIAIWeaponUIPlayAnimationShowHelpMessagePlayAnimationShowHelpMessage_1520 { get; set; } = true;

        // What each type that gets a clue (every type but Civilian) is, as the "Desc" keys of
        // Localization and the clip names spell it.
        private static readonly Dictionary<TargetType, string> Descriptions = new Dictionary<TargetType, string>
        {
            { TargetType.Cop, "Police" },
            { TargetType.Gangster, "Gang" },
            { TargetType.Biker, "Cartel" },
            { TargetType.Mercenary, "Military" },
            { TargetType.Drifter, "Terrorist" },
            { TargetType.Professional, "Assassin" },
            { TargetType.Executive, "Cybercriminal" },
        };

        public static void PlayRandomRemark()
        {
            AudioPlayer.Play(RandomHelper.RandomElement(Remarks), 0, false);
        }

        /// <summary>The spoken description of the target's type.</summary>
        public static string TypeDescriptionClip()
        {
            return Folder + "Desc_" + Descriptions[Target.Type] + ".mp3";
        }

        /// <summary>The written description of the target's type, for its gender.</summary>
        public static string TypeDescriptionText()
        {
            return Localization.Get((Target.Gender == Gender.Male ? "DescMale_" : "DescFemale_") + Descriptions[Target.Type]);
        }

        /// <summary>The spoken warning that opens the clue, 1 to 5.</summary>
        public static string AttentionClip(int clueIndex)
        {
            return Folder + "Attention" + clueIndex + ".mp3";
        }

        /// <summary>The written warning that opens the clue, 1 to 5.</summary>
        public static string AttentionText(int clueIndex)
        {
            return Localization.Get("Attention" + clueIndex);
        }

        /// <summary>The spoken "your target is" line, in its detailed form or the plain one.</summary>
        public static string TargetClip(bool detailed)
        {
            return Folder + (detailed ? "TargetDetailed.mp3" : "Target.mp3");
        }

        /// <summary>The spoken line that the target is in a vehicle.</summary>
        public static string InVehicleClip()
        {
            return Folder + "InVehicle.mp3";
        }
    }
}
