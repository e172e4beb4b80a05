// Stand-in for the ScriptHookVDotNet host: loads the mod assembly by reflection, creates its scripts
// through GTA.HostRuntime, runs a first frame, then runs commands read line by line from stdin;
// at quit or the end of input it stops the scripts.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using iFruitAddon2;

/// <summary>
/// Loads the mod from the first argument, or else from MG_Liquidator.dll in the working folder or
/// beside the host, and answers every assembly request with an already loaded assembly of the same
/// simple name. Each input line is split on spaces and tabs and dispatched on its first word. An
/// exception only prints an error, and the loop goes on. An unknown word prints the command list.
/// </summary>
static class Program
{
    const string Usage = "commands: frames N | wait MS | press KEY [at T] [hold MS] | hold KEY MS | dial NAME | move X Y Z | money N | kill ID | list | screen | time | quit";

    static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : "MG_Liquidator.dll";
        if (args.Length == 0 && !File.Exists(path))
            path = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "MG_Liquidator.dll");
        Directory.CreateDirectory("scripts");
        // The mod must share this process's copy of the stubs, whatever copies lie beside it.
        AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == new AssemblyName(e.Name).Name);
        Assembly mod;
        try
        {
            mod = Assembly.LoadFrom(Path.GetFullPath(path));
        }
        catch (Exception e)
        {
            Console.WriteLine($"[host] cannot load {path}: {e.Message}");
            return 1;
        }
        try
        {
            HostRuntime.CreateScripts(mod);
        }
        catch (ReflectionTypeLoadException e)
        {
            Console.WriteLine($"[host] cannot read types of {path}: {e.LoaderExceptions.FirstOrDefault()?.Message}");
            return 1;
        }
        Console.WriteLine($"[host] {HostRuntime.Scripts.Count} scripts: {string.Join(", ", HostRuntime.Scripts.Select(s => s.GetType().Name))}");
        HostRuntime.RunFrame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine($"[host] error in '{line}': {e.Message}");
            }
        }
        // Stops every script, so none is aborted in the middle of a wait as the process ends.
        HostRuntime.Reset();
        return 0;
    }

    static void Run(string line)
    {
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "frames":
                HostRuntime.RunFrames(int.Parse(w[1]));
                Console.WriteLine($"[host] time {HostRuntime.GameTime}");
                break;
            case "wait":
                HostRuntime.RunFor(int.Parse(w[1]));
                Console.WriteLine($"[host] time {HostRuntime.GameTime}");
                break;
            case "press":
            case "hold":
            {
                Keys key = (Keys)Enum.Parse(typeof(Keys), w[1], true);
                int at = HostRuntime.GameTime, hold = 300;
                if (w[0] == "hold") hold = int.Parse(w[2]);
                for (int i = 2; w[0] == "press" && i + 1 < w.Length; i += 2)
                {
                    if (w[i] == "at") at = int.Parse(w[i + 1]);
                    else if (w[i] == "hold") hold = int.Parse(w[i + 1]);
                    else throw new FormatException("expected 'at T' or 'hold MS'");
                }
                HostRuntime.ScheduleKey(key, at, hold);
                Console.WriteLine($"[host] {key} held from {at} for {hold} ms");
                break;
            }
            case "dial":
                CustomiFruit.Dial(rest);
                break;
            case "move":
            {
                var p = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                Ped me = Game.Player.Character;
                if (me.CurrentVehicle != null) me.CurrentVehicle.Position = p;
                else me.Position = p;
                Console.WriteLine($"[host] player at {Pos(me.Position)}");
                break;
            }
            case "money":
                Game.Player.Money += int.Parse(w[1]);
                Console.WriteLine($"[host] money {Game.Player.Money}");
                break;
            case "kill":
            {
                int id = int.Parse(w[1]);
                if (HostRuntime.Entities.FirstOrDefault(e => e.Handle == id) is Ped ped)
                {
                    ped.Health = 0;
                    Console.WriteLine($"[host] ped #{id} killed");
                }
                else Console.WriteLine($"[host] no ped #{id}");
                break;
            }
            case "list":
                List();
                break;
            case "screen":
                foreach (string s in HostRuntime.ScreenLines) Console.WriteLine(s);
                Console.WriteLine($"[host] last subtitle: {HostRuntime.LastSubtitle}; last help: {HostRuntime.LastHelpText}; last notification: {HostRuntime.LastNotification}");
                break;
            case "time":
                Console.WriteLine($"[host] time {HostRuntime.GameTime}");
                break;
            default:
                Console.WriteLine("[host] " + Usage);
                break;
        }
    }

    static void List()
    {
        foreach (Entity e in HostRuntime.Entities)
        {
            string kind = e is Ped ? "ped" : e is Vehicle ? "vehicle" : "prop";
            string s = $"{kind} #{e.Handle} {e.Model} {Pos(e.Position)} {(e.IsDead ? "dead" : "alive")} health {e.Health}";
            if (e is Ped p)
            {
                if (p.CurrentVehicle != null) s += $" in #{p.CurrentVehicle.Handle}";
                if (p.Task.Current != "None") s += $" task {p.Task.Current}";
                if (p == Game.Player.Character) s += $" player money {Game.Player.Money} wanted {Game.Player.WantedLevel}";
            }
            if (e is Vehicle v) s += $" occupants {v.Occupants.Length}";
            Console.WriteLine(s);
        }
        foreach (Blip b in HostRuntime.Blips)
            Console.WriteLine($"blip #{b.Handle} {(b.Entity != null ? "on #" + b.Entity.Handle : "at")} {Pos(b.Position)} sprite {b.Sprite} color {b.Color}{(b.Name != null ? " name " + b.Name : "")}{(b.ShowRoute ? " route" : "")}");
        if (World.WaypointPosition != Vector3.Zero) Console.WriteLine($"waypoint {Pos(World.WaypointPosition)}");
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Pos(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.X, v.Y, v.Z);
}
