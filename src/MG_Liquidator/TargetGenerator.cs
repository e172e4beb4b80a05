/*
 * Builds a new random target by overwriting shared static state on Target, TargetFinder and
 * TargetAI_ExtraActions with a chain of filtered or weighted random picks. Generate is the entry
 * point and sets each field in a fixed order, because later pickers read fields that earlier ones
 * wrote: priority and armor level read the type, skill reads type and priority, accuracy and
 * alertness read skill, armor reads armor level, and the extra-action interval reads alertness.
 * Most pickers build a candidate list for the current case and index into it through RandomHelper,
 * so changing the odds means changing which values, or how many copies of each, go into a list.
 */
using SelnoBex;

namespace MG_Liquidator
{
    public static class TargetGenerator
    {
        /// <summary>
        /// Nothing is returned and no target object is created; each call replaces the previous
        /// target's values in place. Moving a call above the line that sets the field it reads
        /// would make it work from the previous target's value instead of the new one.
        /// </summary>
        public static void Generate()
        {
            // The seed is stored on TargetFinder, while the picks in this class draw through
            // RandomHelper directly.
            TargetFinder.Seed = RandomHelper.RandomSeed();
            // Type goes first because priority, skill, armor level and extra actions all branch on
            // it.
            Target.Type = Randomizer.RandomType();
            // Priority has to be set before skill, since RandomSkill drops the upper skill tiers
            // for low-priority targets.
            Target.Priority = RandomPriority();
            Target.Skill = RandomSkill();
            Target.Accuracy = RandomAccuracy();
            Target.ArmorLevel = RandomArmorLevel();
            // Armor is derived from the armor level chosen on the line above, so the two lines
            // must keep this order.
            Target.Armor = RandomArmor();
            // Alertness reads the skill set above, and the interval on the next line reads
            // alertness.
            Target.Alertness = RandomAlertness();
            // RandomIntervalSeconds returns seconds and ExtraActionDelay is stored in milliseconds.
            // For example, a draw of 12 becomes 12000.
            TargetAI_ExtraActions.ExtraActionDelay = RandomIntervalSeconds() * 1000;
            TargetAI_ExtraActions.ActiveExtraActions = RandomExtraActions();
            Target.TargetModel = Randomizer.RandomModel();
            Target.SpawnLocation = Randomizer.RandomSpawnLocation();
            Target.EscapeLocation = Randomizer.RandomEscapeLocation();
            // Behavior reads only Settings, so its position in the sequence does not affect the
            // result.
            Target.Behavior = RandomReaction();
        }
        /// <summary>
        /// Starts from every declared Priority value, removes Low for cop, gangster, biker,
        /// mercenary and professional targets, and then picks evenly among what remains. Types with
        /// no case here, such as civilians, drifters and executives, can still be Low.
        /// </summary>
        private static Priority RandomPriority()
        {
            var values = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Priority>(System.Enum.GetValues(typeof(Priority))));
            
            switch (Target.Type)
            {
                case TargetType.Cop:
                    values.Remove(Priority.Low);
                    break;
                case TargetType.Gangster:
                    values.Remove(Priority.Low);
                    break;
                case TargetType.Biker:
                    values.Remove(Priority.Low);
                    break;
                case TargetType.Mercenary:
                    values.Remove(Priority.Low);
                    break;
                case TargetType.Professional:
                    values.Remove(Priority.Low);
                    break;
            }
            
            return values[RandomHelper.Next(values.Count)];
        }

        /// <summary>
        /// Starts from every declared Skill value, removes the lowest tiers according to the type,
        /// then removes the top three tiers for low-priority targets, and picks evenly from the
        /// rest. For example, a civilian with Low priority has no type-based removals, so it ends
        /// up choosing from None, Amateur and any other values not removed here. List.Remove does
        /// nothing when the value is absent, so overlapping removals are harmless.
        /// </summary>
        private static Skill RandomSkill()
        {
            var values = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Skill>(System.Enum.GetValues(typeof(Skill))));
            
            switch (Target.Type)
            {
                case TargetType.Cop:
                    values.Remove(Skill.None);
                    values.Remove(Skill.Amateur);
                    break;
                case TargetType.Biker:
                    values.Remove(Skill.None);
                    values.Remove(Skill.Amateur);
                    break;
                case TargetType.Mercenary:
                    values.Remove(Skill.None);
                    break;
                case TargetType.Professional:
                    values.Remove(Skill.None);
                    values.Remove(Skill.Amateur);
                    break;
                case TargetType.Executive:
                    values.Remove(Skill.None);
                    break;
            }
            
            // Priority.Equals is a value comparison on the enum, so this matches exactly when
            // RandomPriority chose Low.
            if (Target.Priority.Equals(Priority.Low))
            {
                values.Remove(Skill.Elite);
                values.Remove(Skill.Veteran);
                values.Remove(Skill.Professional);
            }
            
            // Guards against the removals leaving no candidates, because indexing an empty list
            // would throw. In that case Amateur is returned even for types whose case removed
            // Amateur.
            if (values.Count == 0)
            {
                return Skill.Amateur;
            }
            
            return values[RandomHelper.Next(values.Count)];
        }

        /// <summary>
        /// Maps each skill tier to its own accuracy band, so Elite draws between 75 and 100 and
        /// None draws between 0 and 15. Neighbouring bands share their boundary numbers in these
        /// calls; whether a band can reach its upper number depends on how RandomHelper.Next treats
        /// that bound. A skill with no case here draws across the whole 0 to 100 range.
        /// </summary>
        private static int RandomAccuracy()
        {
            switch (Target.Skill)
            {
                case Skill.None:
                    return RandomHelper.Next(0, 15);
                
                case Skill.Amateur:
                    return RandomHelper.Next(15, 30);
                    
                case Skill.Professional:
                    return RandomHelper.Next(30, 50);
                    
                case Skill.Veteran:
                    return RandomHelper.Next(50, 75);
                    
                case Skill.Elite:
                    return RandomHelper.Next(75, 100);
                    
                default:
                    return RandomHelper.Next(0, 100);
            }
        }

        /// <summary>
        /// Picks an armor level by weight: AddWeighted puts that many copies of each level into the
        /// list, and a uniform index then lands on a level in proportion to its copies. A level
        /// that is never added cannot be chosen, so bikers and mercenaries always get some armor
        /// and executives never get more than Light.
        /// </summary>
        private static ArmorLevel RandomArmorLevel()
        {
            var values = new System.Collections.Generic.List<ArmorLevel>();
            
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    AddWeighted(ArmorLevel.None, 100, values);
                    AddWeighted(ArmorLevel.Light, 50, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Cop:
                    AddWeighted(ArmorLevel.None, 50, values);
                    AddWeighted(ArmorLevel.Light, 100, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Gangster:
                    AddWeighted(ArmorLevel.None, 100, values);
                    AddWeighted(ArmorLevel.Light, 100, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Biker:
                    AddWeighted(ArmorLevel.Light, 100, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Mercenary:
                    AddWeighted(ArmorLevel.Light, 100, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Drifter:
                    AddWeighted(ArmorLevel.None, 100, values);
                    AddWeighted(ArmorLevel.Light, 50, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
                    
                case TargetType.Professional:
                    AddWeighted(ArmorLevel.None, 10, values);
                    AddWeighted(ArmorLevel.Light, 50, values);
                    AddWeighted(ArmorLevel.Medium, 100, values);
                    AddWeighted(ArmorLevel.Heavy, 25, values);
                    break;
                    
                case TargetType.Executive:
                    AddWeighted(ArmorLevel.None, 50, values);
                    AddWeighted(ArmorLevel.Light, 10, values);
                    break;
                    
                default:
                    AddWeighted(ArmorLevel.None, 100, values);
                    AddWeighted(ArmorLevel.Light, 50, values);
                    AddWeighted(ArmorLevel.Medium, 25, values);
                    AddWeighted(ArmorLevel.Heavy, 5, values);
                    break;
            }

            // For a civilian the list holds 100 + 50 + 25 + 5 = 180 entries, so None comes up
            // about 56% of the time and Heavy about 2.8%. For an executive it holds 60 entries, so
            // None comes up about 83% of the time.
            return values[RandomHelper.Next(values.Count)];
        }

        /// <summary>
        /// Turns the chosen level into a fixed armor value of 0, 50, 100 or 200. Only a level with
        /// no case here gets a random value instead.
        /// </summary>
        private static int RandomArmor()
        {
            switch (Target.ArmorLevel)
            {
                case ArmorLevel.None:
                    return 0;
                
                case ArmorLevel.Light:
                    return 50;
                case ArmorLevel.Medium:
                    return 100;
                case ArmorLevel.Heavy:
                    return 200;
                    
                default:
                    return RandomHelper.Next(0, 200);
            }
        }

        /// <summary>
        /// Chooses evenly among the weapon classes allowed for the current type. Professionals are
        /// limited to assault rifles, sniper rifles and heavy weapons, while gangsters and the
        /// default case allow all six classes. Each list is built fresh on every call, so adding a
        /// class to one case leaves the others unchanged.
        /// </summary>
        private static WeaponClass RandomWeaponClass()
        {
            System.Collections.Generic.List<WeaponClass> values;
            
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Melee,
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle
                    };
                    break;
                case TargetType.Cop:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle,
                        WeaponClass.SniperRifle
                    };
                    break;
                case TargetType.Gangster:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Melee,
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle,
                        WeaponClass.SniperRifle,
                        WeaponClass.Heavy
                    };
                    break;
                case TargetType.Biker:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle
                    };
                    break;
                case TargetType.Mercenary:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle,
                        WeaponClass.SniperRifle,
                        WeaponClass.Heavy
                    };
                    break;
                case TargetType.Drifter:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Melee,
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun
                    };
                    break;
                case TargetType.Professional:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.AssaultRifle,
                        WeaponClass.SniperRifle,
                        WeaponClass.Heavy
                    };
                    break;
                case TargetType.Executive:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Melee,
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle
                    };
                    break;
                default:
                    values = new System.Collections.Generic.List<WeaponClass>()
                    {
                        WeaponClass.Melee,
                        WeaponClass.Handgun,
                        WeaponClass.Shotgun,
                        WeaponClass.AssaultRifle,
                        WeaponClass.SniperRifle,
                        WeaponClass.Heavy
                    };
                    break;
            }
            
            return values[RandomHelper.Next(values.Count)];
        }

        /// <summary>
        /// Reads Target.WeaponChoice rather than the type, so that field has to be set before this
        /// is called. It then picks evenly from the matching array in WeaponLists. A class with no
        /// case here falls back to AllWeapons. The arrays are indexed by Length, so an empty array
        /// in WeaponLists would leave no element to return.
        /// </summary>
        private static GTA.WeaponHash RandomWeapon()
        {
            GTA.WeaponHash[] values;
            
            switch (Target.WeaponChoice)
            {
                case WeaponClass.Melee:
                    values = WeaponLists.MeleeWeapons;
                    break;
                case WeaponClass.Handgun:
                    values = WeaponLists.Handguns;
                    break;
                case WeaponClass.Shotgun:
                    values = WeaponLists.Shotguns;
                    break;
                case WeaponClass.AssaultRifle:
                    values = WeaponLists.AssaultRifles;
                    break;
                case WeaponClass.SniperRifle:
                    values = WeaponLists.SniperRifles;
                    break;
                case WeaponClass.Heavy:
                    values = WeaponLists.HeavyWeapons;
                    break;
                default:
                    values = WeaponLists.AllWeapons;
                    break;
            }
            
            return values[RandomHelper.Next(values.Length)];
        }

        /// <summary>
        /// Returns a new list on each call, so assigning it to ActiveExtraActions never shares a
        /// list with the previous target. Gangsters, and any type with no case here, get an empty
        /// list. Drifters and professionals each get two actions.
        /// </summary>
        private static System.Collections.Generic.List<ExtraAction> RandomExtraActions()
        {
            System.Collections.Generic.List<ExtraAction> values = new System.Collections.Generic.List<ExtraAction>();
            
            switch (Target.Type)
            {
                case TargetType.Civilian:
                    values.Add(ExtraAction.CallCops);
                    break;
                case TargetType.Cop:
                    values.Add(ExtraAction.CallBackup);
                    break;
                case TargetType.Biker:
                    values.Add(ExtraAction.CallCops);
                    break;
                case TargetType.Mercenary:
                    values.Add(ExtraAction.CallBackup);
                    break;
                case TargetType.Drifter:
                    values.Add(ExtraAction.Hide);
                    values.Add(ExtraAction.Surrender);
                    break;
                case TargetType.Professional:
                    values.Add(ExtraAction.CallBackup);
                    values.Add(ExtraAction.CallCops);
                    break;
                case TargetType.Executive:
                    values.Add(ExtraAction.CallBackup);
                    break;
            }
            
            return values;
        }

        /// <summary>
        /// Settings.AlwaysFlee overrides the random roll completely, so FightChance has no effect
        /// while it is set.
        /// </summary>
        private static Behavior RandomReaction()
        {
            if (Settings.AlwaysFlee)
            {
                return Behavior.Flee;
            }
            
            // A draw at or below Settings.FightChance produces Fight, so raising FightChance makes
            // fighting more likely. The scale of FightChance has to match the range that
            // RandomHelper.Next() returns.
            if (RandomHelper.Next() <= Settings.FightChance)
            {
                return Behavior.Fight;
            }
            
            return Behavior.Flee;
        }

        /// <summary>
        /// Ties alertness to skill: None and Amateur can only be Medium or Low, Professional and
        /// Veteran can only be High or VeryHigh, and Elite is always VeryHigh because its list has
        /// a single entry. A skill with no case here can get any of the four levels.
        /// </summary>
        private static Alertness RandomAlertness()
        {
            System.Collections.Generic.List<Alertness> values;
            
            switch (Target.Skill)
            {
                case Skill.None:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.Medium,
                        Alertness.Low
                    };
                    break;
                case Skill.Amateur:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.Medium,
                        Alertness.Low
                    };
                    break;
                case Skill.Professional:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.VeryHigh,
                        Alertness.High
                    };
                    break;
                case Skill.Veteran:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.VeryHigh,
                        Alertness.High
                    };
                    break;
                case Skill.Elite:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.VeryHigh
                    };
                    break;
                default:
                    values = new System.Collections.Generic.List<Alertness>()
                    {
                        Alertness.VeryHigh,
                        Alertness.High,
                        Alertness.Medium,
                        Alertness.Low
                    };
                    break;
            }

            // Uses RandomHelper.RandomElement instead of indexing by count, but the candidate
            // lists are built the same way as in the other pickers.
            return RandomHelper.RandomElement(values);
        }

        /// <summary>
        /// Higher alertness gives a shorter wait between extra actions. For example, VeryHigh draws
        /// between 3 and 7 seconds, which Generate turns into 3000 to 7000 milliseconds. An
        /// alertness with no case here draws from a wide 10 to 60 second range.
        /// </summary>
        private static int RandomIntervalSeconds()
        {
            switch (Target.Alertness)
            {
                case Alertness.Low:
                    return RandomHelper.Next(30, 60);
                    
                case Alertness.Medium:
                    return RandomHelper.Next(14, 30);
                    
                case Alertness.High:
                    return RandomHelper.Next(7, 14);
                    
                case Alertness.VeryHigh:
                    return RandomHelper.Next(3, 7);
                    
                default:
                    return RandomHelper.Next(10, 60);
            }
        }

        /// <summary>
        /// Appends weight copies of the level to the caller's list, so the list's final size is the
        /// sum of all weights and each level's chance is its weight divided by that sum. A weight
        /// of zero or less adds nothing, which removes that level from the draw. Large weights grow
        /// the list one entry per unit of weight.
        /// </summary>
        public static void AddWeighted(ArmorLevel level, int weight, System.Collections.Generic.List<ArmorLevel> list)
        {
            for (int i = 0; i < weight; i++)
            {
                list.Add(level);
            }
        }
    }
}
