// Runs the mod as the host does: a fresh world, every Script class created, frames ticked.
using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using iFruitAddon2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MG_Liquidator.Tests
{
    static class HostRun
    {
        public static StringWriter Output { get; private set; }

        /// <summary>Starts the mod with no settings file, no saved progress and no contract.</summary>
        public static void Start()
        {
            Output = new StringWriter();
            Console.SetOut(Output);
            File.Delete("scripts/MG_Liquidator.ini");
            LiquidatorMission.MissionActive = false;
            Main.CleanupAll();
            Restart();
        }

        /// <summary>Starts the mod again, as the game does at the next session, reading the settings file.</summary>
        public static void Restart()
        {
            HostRuntime.Reset();
            HostRuntime.CreateScripts(typeof(Main).Assembly);
            HostRuntime.RunFrame();
        }

        /// <summary>Holds the keys one after another, a second apart, dials the contact and runs frames until the call is
        /// over (the phone put away and the cellphone no longer disabled by the call) and the last key is released.</summary>
        public static void Call(params Keys[] keys)
        {
            int released = HostRuntime.GameTime + keys.Length * 1000;
            for (int i = 0; i < keys.Length; i++) HostRuntime.ScheduleKey(keys[i], HostRuntime.GameTime + 500 + i * 1000, 300);
            CustomiFruit.Dial(PhoneContactScript.ContactName);
            Until(() => !PhoneContactScript.Phone.IsOpen && !PlayerState.DisableCellphone && HostRuntime.GameTime >= released);
        }

        /// <summary>Runs frames until done holds, for at most maxMs of game time.</summary>
        public static void Until(Func<bool> done, int maxMs = 60000)
        {
            int end = HostRuntime.GameTime + maxMs;
            while (!done() && HostRuntime.GameTime < end) HostRuntime.RunFrame();
            Xunit.Assert.True(done(), "not reached within " + maxMs + " ms of game time");
        }
    }
}
