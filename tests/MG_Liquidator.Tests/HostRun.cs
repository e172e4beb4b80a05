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
            HostRuntime.Reset();
            HostRuntime.CreateScripts(typeof(Main).Assembly);
            HostRuntime.RunFrame();
        }

        /// <summary>Holds the keys one after another, a second apart, then dials the contact.</summary>
        public static void Call(params Keys[] keys)
        {
            for (int i = 0; i < keys.Length; i++) HostRuntime.ScheduleKey(keys[i], HostRuntime.GameTime + 500 + i * 1000, 300);
            CustomiFruit.Dial(PhoneContactScript.ContactName);
            HostRuntime.RunFrames(2);
        }
    }
}
