// Stand-in for ScriptHookVDotNet 3's script runtime (its script domain), with a stub-only public API that
// drives the in-memory world for the host and for tests:
//   Reset()                        stops every script, then an empty world with only the player, clock 0,
//                                  no screen lines or native log
//   CreateScripts(assembly)        create every non-abstract Script class in Assembly.GetTypes() order, each
//                                  with a thread of its own
//   RunFrame() / RunFrames(n) / RunFor(ms)   one frame moves the clock 16 ms and the world, queues the key
//                                  presses that begin, then resumes, in creation order, each script whose
//                                  wait has ended: its queued KeyDown events, then its Tick. Script.Wait(ms)
//                                  parks only the calling script until the clock reaches its resume time
//                                  (Wait(0): the next frame); one script runs at a time, the host waiting
//                                  meanwhile, so a run is deterministic. An exception is printed and its
//                                  script goes on at the next frame. Wait outside any script runs frames.
//   ScheduleKey(key, at, holdMs)   hold a key from game time `at` for holdMs (Game.IsKeyPressed sees it)
//   A dead player is brought back World.RespawnMs after the death, between two frames.
//   Scripts, Entities, Blips, GameTime, Player, PhoneOut, ScreenLines, LastSubtitle, LastHelpText, LastNotification
//   Function.Log (GTA.Native) lists every native call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class HostRuntime
    {
        public const int FrameMs = 16;

        sealed class KeyPress { public Keys Key; public int At, Until; public bool Started; }

        /// <summary>A script and its own thread. The thread runs only between the host's Go.Release and its
        /// next hand-back on HostTurn, while the host waits.</summary>
        sealed class ScriptThread
        {
            public Script Script;
            public Thread Thread;
            public readonly SemaphoreSlim Go = new SemaphoreSlim(0);
            public readonly Queue<Keys> KeysDown = new Queue<Keys>();
            public int ResumeAt;
            public bool Stopping;
        }

        /// <summary>Thrown out of Script.Wait in a script that Reset stops, so its thread unwinds and ends.</summary>
        sealed class ScriptStopped : Exception { }

        static readonly List<KeyPress> keys = new List<KeyPress>();
        static readonly List<ScriptThread> threads = new List<ScriptThread>();
        static readonly SemaphoreSlim hostTurn = new SemaphoreSlim(0);
        [ThreadStatic] static ScriptThread current;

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

        /// <summary>Raised by Reset, so companion stubs (iFruitAddon2) can clear their own state.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            foreach (ScriptThread t in threads)
            {
                t.Stopping = true;
                if (t.Thread.IsAlive) Resume(t);
            }
            threads.Clear();
            World.Reset();
            Native.Function.Log.Clear();
            Scripts.Clear();
            ScreenLines.Clear();
            onScreen.Clear();
            keys.Clear();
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

        /// <summary>Creates every non-abstract class deriving from Script, each with its thread, which first runs
        /// at the next frame; a constructor that throws is printed and skipped.</summary>
        public static void CreateScripts(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(Script).IsAssignableFrom(t)))
            {
                try
                {
                    var t = new ScriptThread { Script = (Script)Activator.CreateInstance(type, true) };
                    t.Thread = new Thread(() => RunScript(t)) { IsBackground = true, Name = type.Name };
                    Scripts.Add(t.Script);
                    threads.Add(t);
                    t.Thread.Start();
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[error] creating script {type.FullName}: {(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e)}");
                }
            }
        }

        /// <summary>A script's thread: at each turn its queued KeyDown events, then its Tick, then a park until the next frame.</summary>
        static void RunScript(ScriptThread t)
        {
            current = t;
            t.Go.Wait();
            while (!t.Stopping)
            {
                string what = "KeyDown";
                try
                {
                    while (t.KeysDown.Count > 0) t.Script.RaiseKeyDown(new KeyEventArgs(t.KeysDown.Dequeue()));
                    what = "Tick";
                    t.Script.RaiseTick();
                }
                catch (Exception e)
                {
                    if (!t.Stopping) Console.WriteLine($"[error] {t.Script.GetType().FullName} {what}: {e}");
                }
                if (t.Stopping) break;
                Park(t, GameTime + 1);
            }
            hostTurn.Release();
        }

        /// <summary>Hands the turn back to the host until a frame at or after resumeAt resumes this script.</summary>
        static void Park(ScriptThread t, int resumeAt)
        {
            t.ResumeAt = resumeAt;
            hostTurn.Release();
            t.Go.Wait();
        }

        /// <summary>Gives the turn to a script and waits until it parks or ends.</summary>
        static void Resume(ScriptThread t)
        {
            t.Go.Release();
            hostTurn.Wait();
        }

        public static void ScheduleKey(Keys key, int atGameTime, int holdMs)
            => keys.Add(new KeyPress { Key = key, At = atGameTime, Until = atGameTime + holdMs });

        internal static bool IsKeyHeld(Keys key) => keys.Any(k => k.Key == key && k.At <= GameTime && GameTime < k.Until);

        /// <summary>In a script: parks that script alone for ms of game time (0: until the next frame).
        /// Elsewhere: runs frames until ms have passed (at least one).</summary>
        internal static void Wait(int ms)
        {
            ScriptThread t = current;
            int end = GameTime + System.Math.Max(ms, 1);
            if (t == null)
            {
                while (GameTime < end) RunFrame();
                return;
            }
            if (!t.Stopping) Park(t, end);
            if (t.Stopping) throw new ScriptStopped();
        }

        /// <summary>One frame: the clock, world movement and key presses that begin, then every script whose wait has ended.</summary>
        public static void RunFrame()
        {
            World.RespawnPlayer();
            GameTime += FrameMs;
            World.Update(FrameMs / 1000f);
            foreach (KeyPress k in keys.Where(k => !k.Started && k.At <= GameTime).ToList())
            {
                k.Started = true;
                foreach (ScriptThread t in threads) t.KeysDown.Enqueue(k.Key);
            }
            keys.RemoveAll(k => k.Started && k.Until <= GameTime);
            foreach (ScriptThread t in threads.ToList())
                if (t.ResumeAt <= GameTime && t.Thread.IsAlive) Resume(t);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Runs frames until ms of game time have passed.</summary>
        public static void RunFor(int ms)
        {
            int end = GameTime + ms;
            while (GameTime < end) RunFrame();
        }
    }
}
