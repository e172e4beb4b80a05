// Stand-in for ScriptHookVDotNet 3's script runtime (its script domain), with a stub-only public API that
// drives the in-memory world for the host and for tests:
//   Reset()                        empty world with only the player, clock 0, no scripts, screen lines or native log
//   CreateScripts(assembly)        create every non-abstract Script class in Assembly.GetTypes() order
//   RunFrame() / RunFrames(n) / RunFor(ms)   advance the clock 16 ms per frame, raise KeyDown for presses
//                                  that began, then Tick on each script (exceptions are printed, not thrown)
//   ScheduleKey(key, at, holdMs)   hold a key from game time `at` for holdMs (Game.IsKeyPressed sees it)
//   A dead player is brought back World.RespawnMs after the death, between two frames.
//   Scripts, Entities, Blips, GameTime, Player, PhoneOut, ScreenLines, LastSubtitle, LastHelpText, LastNotification, Markers
//   Function.Log (GTA.Native) lists every native call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class HostRuntime
    {
        public const int FrameMs = 16;

        /// <summary>A single tick or constructor that waits longer than this (game ms) is aborted, so the host cannot hang.</summary>
        public static int MaxWaitPerTick = 600000;

        sealed class KeyPress { public Keys Key; public int At, Until; public bool Started; }

        static readonly List<KeyPress> keys = new List<KeyPress>();
        static readonly Queue<Keys> pendingKeyDown = new Queue<Keys>();
        static int waitedThisTick;

        static HostRuntime() { Reset(); }

        public static int GameTime { get; private set; }
        public static Player Player { get; private set; }
        public static List<Script> Scripts { get; } = new List<Script>();

        /// <summary>Stub only: true while the player has the phone out (iFruitAddon2's stand-in sets it from a dial until the phone closes).</summary>
        public static bool PhoneOut { get; set; }

        /// <summary>Every ped, vehicle and prop in the world, in creation order.</summary>
        public static IReadOnlyList<Entity> Entities => World.entities;

        public static IReadOnlyList<Blip> Blips => World.blips;

        /// <summary>Every line shown on screen so far, e.g. "[subtitle] text".</summary>
        public static List<string> ScreenLines { get; } = new List<string>();
        public static string LastSubtitle { get; internal set; }
        public static string LastHelpText { get; internal set; }
        public static string LastNotification { get; internal set; }

        /// <summary>Markers drawn during the current frame.</summary>
        public static List<(MarkerType Type, Vector3 Position)> Markers { get; } = new List<(MarkerType, Vector3)>();

        /// <summary>Raised by Reset, so companion stubs (iFruitAddon2) can clear their own state.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            World.Reset();
            Native.Function.Log.Clear();
            Scripts.Clear();
            ScreenLines.Clear();
            onScreen.Clear();
            Markers.Clear();
            keys.Clear();
            pendingKeyDown.Clear();
            LastSubtitle = LastHelpText = LastNotification = null;
            PhoneOut = false;
            GameTime = 0;
            Player = new Player(World.CreatePed(new Model("player_zero"), new Vector3(215f, -810f, 30f)));
            Player.Character.IsPersistent = true;
            Player.Character.RelationshipGroup = new RelationshipGroup(Game.GenerateHash("PLAYER"));
            Resetting?.Invoke();
        }

        static readonly Dictionary<string, (string Text, int Until)> onScreen = new Dictionary<string, (string, int)>();

        /// <summary>Records and prints "[kind] text", unless the same text of that kind is still on screen.</summary>
        internal static void Show(string kind, string text, int durationMs)
        {
            bool still = kind != "notify" && onScreen.TryGetValue(kind, out var shown) && shown.Text == text && GameTime <= shown.Until;
            onScreen[kind] = (text, GameTime + durationMs + FrameMs);
            if (still) return;
            ScreenLines.Add($"[{kind}] {text}");
            Console.WriteLine($"[{kind}] {text}");
        }

        /// <summary>Creates every non-abstract class deriving from Script; a constructor that throws is printed and skipped.</summary>
        public static void CreateScripts(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(Script).IsAssignableFrom(t)))
            {
                waitedThisTick = 0;
                try
                {
                    Scripts.Add((Script)Activator.CreateInstance(t, true));
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[error] creating script {t.FullName}: {(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e)}");
                }
            }
        }

        public static void ScheduleKey(Keys key, int atGameTime, int holdMs)
            => keys.Add(new KeyPress { Key = key, At = atGameTime, Until = atGameTime + holdMs });

        internal static bool IsKeyHeld(Keys key) => keys.Any(k => k.Key == key && k.At <= GameTime && GameTime < k.Until);

        /// <summary>One frame of game time: clock, world movement, and key presses that begin now.</summary>
        static void Step()
        {
            GameTime += FrameMs;
            Markers.Clear();
            World.Update(FrameMs / 1000f);
            foreach (KeyPress k in keys.Where(k => !k.Started && k.At <= GameTime).ToList())
            {
                k.Started = true;
                pendingKeyDown.Enqueue(k.Key);
            }
            keys.RemoveAll(k => k.Started && k.Until <= GameTime);
        }

        internal static void Wait(int ms)
        {
            int end = GameTime + System.Math.Max(ms, 1);
            while (GameTime < end)
            {
                Step();
                waitedThisTick += FrameMs;
                if (waitedThisTick > MaxWaitPerTick) throw new TimeoutException($"script waited over {MaxWaitPerTick} ms of game time in one tick");
            }
        }

        public static void RunFrame()
        {
            World.RespawnPlayer();
            Step();
            while (pendingKeyDown.Count > 0)
            {
                var e = new KeyEventArgs(pendingKeyDown.Dequeue());
                foreach (Script s in Scripts.ToList()) Guard(s, "KeyDown", () => s.RaiseKeyDown(e));
            }
            foreach (Script s in Scripts.ToList()) Guard(s, "Tick", s.RaiseTick);
        }

        static void Guard(Script s, string what, Action action)
        {
            waitedThisTick = 0;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine($"[error] {s.GetType().FullName} {what}: {e}");
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Runs frames until ms of game time have passed (waits inside scripts count).</summary>
        public static void RunFor(int ms)
        {
            int end = GameTime + ms;
            while (GameTime < end) RunFrame();
        }
    }
}
