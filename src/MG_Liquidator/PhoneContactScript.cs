/*
 * Puts a single contact on the in-game iFruit phone and runs the contract menus when the player
 * calls it. The constructor stores the running script in a static field, and Initialize needs that
 * field to hook OnTick, so the script must exist before Initialize is called. OnTick then calls
 * Phone.Update every tick. Answering the contact runs OnContactAnswered, which polls number keys
 * in Wait-paced loops to offer paid services during an active mission, or a difficulty and
 * language otherwise. It then writes difficulty caps into GameState and starts, cancels or
 * finishes a contract through LiquidatorMission, while IsCallActive marks the call for other code.
 */
using GTA;
using GTA.UI;
using GTA.Math;
using GTA.Native;
using System;
using System.Windows.Forms;
using System.Drawing;
using iFruitAddon2;
using SelnoBex;

namespace MG_Liquidator
{
    /// <summary>
    /// All state is static, so the answer handler and other code reach the phone, contact and call
    /// flag without an instance; only the Tick subscription uses the instance.
    /// </summary>
    internal class PhoneContactScript : Script
    {
        /// <summary>
        /// Assigned by the constructor and dereferenced by Initialize, so Initialize needs the
        /// script to have been constructed first.
        /// </summary>
        private static PhoneContactScript instance;

        public PhoneContactScript()
        {
            instance = this;
        }

        /// <summary>
        /// Read only inside Initialize, so changing it afterwards does not rename a contact that
        /// already exists.
        /// </summary>
        public static string ContactName { get; set; } = "Bane";
        /// <summary>
        /// Compared in lower case against easy, normal and hard; any other value, including the
        /// default, leaves the difficulty menu to be shown. For example "Hard" lowers to "hard",
        /// difficulty becomes 3 and the menu loop never runs.
        /// </summary>
        public static string QuickModeDifficulty { get; set; } = "null";

        /// <summary>
        /// When false, Initialize does nothing: no phone, contact or tick handler is created, so
        /// Phone and Contact stay null.
        /// </summary>
        public static bool PhoneEnabled { get; set; } = true;

        public static void Initialize()
        {
            if (PhoneEnabled)
            {
                Phone = new CustomiFruit();
                Contact = new iFruitContact(ContactName);
                Contact.Answered += OnContactAnswered;
                Contact.DialTimeout = 0;
                Contact.Active = true;
                Contact.Icon = ContactIcon.Skull;
                iFruitContactCollection contacts = Phone.Contacts;
                // Clearing first leaves this contact as the only entry in the phone's contact
                // list.
                contacts.Clear();
                contacts.Add(Contact);
                // Subscribed only here, so the phone is updated each tick only once Initialize has
                // run with the phone enabled.
                instance.Tick += instance.OnTick;
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Without this call the custom phone and its contact are never updated.
            Phone.Update();
        }

        private static void OnContactAnswered(iFruitContact contact)
        {
            // Stays 0 on the services and arrival paths; its value is only logged on the
            // new-contract path.
            int difficulty = 0;
            // Set for the whole call. It is cleared on the normal path at the end, and before the
            // early return.
            IsCallActive = true;

            // While calls are blocked the contact offers nothing and only insults the player.
            if (GameState.CallsBlocked)
            {
                LiquidatorMission.InsultCall();
            }
            // When PlayerState.DisableCellphone is set, every menu is skipped and the call goes
            // straight to cleanup.
            else if (!PlayerState.DisableCellphone)
            {
                string rankName = GameState.GetRankName();
                int experience = GameState.Experience;
                float heatLevel = GameState.HeatLevel;

                bool missionActive = LiquidatorMission.MissionActive;
                MG_Log.Write(string.Format("iFruit Contact called. MissionActive={0}, Rank={1}, XP={2}, Heat={3}%", missionActive, rankName, experience, heatLevel));

                if (missionActive)
                {
                    // Mission Active - Show options: Bribe (NumPad1), GPS (NumPad2), Close (NumPad0)
                    int choice = 0;
                    // Counts 100 ms per poll, so the loop makes at most 100 polls; a timeout
                    // leaves choice at 0 and nothing is bought.
                    int elapsed = 0;

                    while (elapsed < 10000 && choice == 0)
                    {
                        // Shown for 200 ms each pass, twice the poll wait, so the subtitle stays
                        // up between polls.
                        MessageDisplay.ShowSubtitle(string.Format(Localization.Get("ServicesMenu"), rankName), 200);

                        Wait(100);

                        // Keypad and number-row keys are both accepted; only the first matching
                        // key in this order counts in a pass.
                        if (Game.IsKeyPressed(Keys.NumPad1) || Game.IsKeyPressed(Keys.D1))
                        {
                            choice = 1;
                        }
                        else if (Game.IsKeyPressed(Keys.NumPad2) || Game.IsKeyPressed(Keys.D2))
                        {
                            choice = 2;
                        }
                        else if (Game.IsKeyPressed(Keys.NumPad0) || Game.IsKeyPressed(Keys.D0))
                        {
                            choice = -1;
                        }

                        elapsed += 100;
                    }

                    if (choice == 1) // Bribe police
                    {
                        // Exactly 5000 is enough; with less the money is left untouched and only a
                        // notice is shown.
                        if (Game.Player.Money >= 5000)
                        {
                            Game.Player.Money -= 5000;
                            Game.Player.WantedLevel = 0;
                            MG_Log.Write("iFruit: Player purchased Bribe Police for $5000.");
                        }
                        else
                        {
                            Notification.Show(Localization.Get("NotEnoughFunds"), false);
                        }
                    }
                    else if (choice == 2) // GPS
                    {
                        if (Game.Player.Money >= 2000)
                        {
                            Game.Player.Money -= 2000;
                            // The 2000 fee is taken even when no target ped exists; the waypoint
                            // moves only when one does.
                            Ped target = Target.Ped;
                            if (target != null && target.Exists())
                                World.WaypointPosition = target.Position;
                            MG_Log.Write("iFruit: Player purchased GPS Tracker for $2000.");
                        }
                        else
                        {
                            Notification.Show(Localization.Get("NotEnoughFunds"), false);
                        }
                    }
                    else if (choice == -1) // Close
                    {
                        MG_Log.Write("iFruit: Player closed services menu.");
                    }
                }
                else if (!LiquidatorMission.AwaitingArrival)
                {
                    // Difficulty Selection Menu
                    difficulty = 0;
                    int elapsed = 0;
                    // Page 0 is the difficulty menu and page 1 the language menu.
                    int menuPage = 0;
                    // Language restored when the language page is left with 0; it is updated
                    // whenever a choice is saved with 6.
                    Language previousLanguage = Localization.CurrentLanguage;

                    if (QuickModeDifficulty.ToLower() == "easy")
                        difficulty = 1;
                    else if (QuickModeDifficulty.ToLower() == "normal")
                        difficulty = 2;
                    else if (QuickModeDifficulty.ToLower() == "hard")
                        difficulty = 3;

                    // Up to 200 polls of 100 ms. Each page switch resets elapsed, so time spent
                    // choosing a language does not use up the difficulty timeout.
                    while (elapsed < 20000 && difficulty == 0)
                    {
                        if (menuPage == 0)
                        {
                            MessageDisplay.ShowSubtitle(string.Format(Localization.Get("BaneMenu"), rankName, experience, heatLevel), 150);

                            Wait(100);

                            if (Game.IsKeyPressed(Keys.NumPad1) || Game.IsKeyPressed(Keys.D1))
                            {
                                difficulty = 1; // Easy
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad2) || Game.IsKeyPressed(Keys.D2))
                            {
                                difficulty = 2; // Normal
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad3) || Game.IsKeyPressed(Keys.D3))
                            {
                                difficulty = 3; // Hard
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad4) || Game.IsKeyPressed(Keys.D4)) // LANGUAGE
                            {
                                menuPage = 1;
                                elapsed = 0;
                                // The extra wait gives a held 4 time to be released before page 1,
                                // where 4 selects French, starts reading keys.
                                Wait(200);
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad0) || Game.IsKeyPressed(Keys.D0))
                            {
                                difficulty = -1; // Close
                            }
                        }
                        else if (menuPage == 1)
                        {
                            // Open Language Selection, but keep the prompt alive
                            MessageDisplay.ShowSubtitle(Localization.Get("LanguageMenu"), 150);

                            Wait(100);

                            if (Game.IsKeyPressed(Keys.NumPad1) || Game.IsKeyPressed(Keys.D1))
                            {
                                // The change shows at once because the next pass fetches the menu
                                // text in the new language, but it is only written to settings
                                // when 6 is pressed.
                                Localization.CurrentLanguage = Language.English;
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad2) || Game.IsKeyPressed(Keys.D2))
                            {
                                Localization.CurrentLanguage = Language.Russian;
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad3) || Game.IsKeyPressed(Keys.D3))
                            {
                                Localization.CurrentLanguage = Language.Italian;
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad4) || Game.IsKeyPressed(Keys.D4))
                            {
                                Localization.CurrentLanguage = Language.French;
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad5) || Game.IsKeyPressed(Keys.D5))
                            {
                                Localization.CurrentLanguage = Language.Korean;
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad6) || Game.IsKeyPressed(Keys.D6))
                            {
                                // Save the chosen language
                                Settings.SaveValue("Settings", "Language", Localization.CurrentLanguage.ToString());
                                previousLanguage = Localization.CurrentLanguage;
                                // Returning to page 0 with elapsed reset gives the difficulty menu
                                // a full timeout again.
                                menuPage = 0;
                                elapsed = 0;
                                Wait(200);
                            }
                            else if (Game.IsKeyPressed(Keys.NumPad0) || Game.IsKeyPressed(Keys.D0))
                            {
                                // Restore the selection
                                Localization.CurrentLanguage = previousLanguage;
                                menuPage = 0;
                                elapsed = 0;
                                Wait(200);
                            }
                        }

                        elapsed += 100;
                    }

                    // A timeout with no key pressed picks Normal.
                    if (difficulty == 0)
                        difficulty = 2;
                    // Backing out of the difficulty menu declines the offer, and DeclineMission
                    // ends the call. Returning here exits before the cleanup at the end of the
                    // method, so the phone is closed and the call marked over before it.
                    if (difficulty == -1)
                    {
                        LiquidatorMission.DeclineMission();
                        Phone.Close(0);
                        IsCallActive = false;
                        return;
                    }

                    // Each level sets all four caps; for example Normal gives 15 enemies, 2
                    // vehicles, a vehicle chance of 15 and 3 targets.
                    switch (difficulty)
                    {
                        case 1:
                            GameState.MaxEnemies = 5;
                            GameState.MaxVehicles = 1;
                            GameState.MaxVehicleChance = 5;
                            GameState.MaxTargets = 1;
                            MessageDisplay.ShowSubtitle(string.Format(Localization.Get("DifficultySelected"), Localization.Get("EasyColored")), 4000);
                            break;
                        case 2:
                            GameState.MaxEnemies = 15;
                            GameState.MaxVehicles = 2;
                            GameState.MaxVehicleChance = 15;
                            GameState.MaxTargets = 3;
                            MessageDisplay.ShowSubtitle(string.Format(Localization.Get("DifficultySelected"), Localization.Get("NormalColored")), 4000);
                            break;
                        case 3:
                            GameState.MaxEnemies = 50;
                            GameState.MaxVehicles = 10;
                            GameState.MaxVehicleChance = 100;
                            GameState.MaxTargets = 15;
                            MessageDisplay.ShowSubtitle(string.Format(Localization.Get("DifficultySelected"), Localization.Get("HardColored")), 4000);
                            break;
                    }
                }

                // Reads MissionActive afresh, so when a mission was active at the start and still
                // is, the call ends in CancelByPhone after the services choice.
                if (LiquidatorMission.MissionActive)
                {
                    MG_Log.Write("iFruit: Player accessed menu during active contract. Showing cancel menu.");
                    LiquidatorMission.CancelByPhone();
                }
                else if (LiquidatorMission.AwaitingArrival)
                {
                    // Reached without any menu when a contract is awaiting arrival; if
                    // GameState.IsCompleted is false the call does nothing more here.
                    if (GameState.IsCompleted)
                    {
                        MG_Log.Write("iFruit: Player completed contract. Saving statistics.");
                        // The success is recorded before Cleanup runs.
                        Statistics.RecordOutcome(MissionOutcome.Success);
                        LiquidatorMission.Cleanup();
                    }
                }
                else
                {
                    // Reached only after the difficulty menu, so the caps chosen above are already
                    // in GameState when StartNewContract runs.
                    MG_Log.Write(string.Format("iFruit: Starting new contract. Difficulty chosen={0} (1=Easy, 2=Normal, 3=Hard).", difficulty));
                    LiquidatorMission.StartNewContract();
                }
            }

            // ---------------------------------------------------------
            // FINISH / CLEANUP
            // ---------------------------------------------------------
            Phone.Close(0);

            IsCallActive = false;
        }

        /// <summary>
        /// Created by Initialize; null until then, or for good when PhoneEnabled is false.
        /// </summary>
        public static CustomiFruit Phone { get; private set; }
        public static iFruitContact Contact { get; set; }
        /// <summary>
        /// True only while OnContactAnswered is running; both of its return paths set it back to
        /// false.
        /// </summary>
        public static bool IsCallActive { get; set; } = false;
    }
}
