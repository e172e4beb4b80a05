// Stand-in for ScriptHookVDotNet 3 (GTA.UI.Screen, GTA.UI.Notification): text shown on screen is printed
// to stdout as "[subtitle] text", "[help] text" or "[notify] text" and kept in HostRuntime. Showing the
// same subtitle or help text again while it is still on screen only keeps it there longer.
namespace GTA.UI
{
    public static class Screen
    {
        public static void ShowSubtitle(string text, int duration = 2500)
        {
            HostRuntime.LastSubtitle = text;
            HostRuntime.Show("subtitle", text, duration);
        }

        /// <summary>A duration of -1 stands for the game's default of about 5 s.</summary>
        public static void ShowHelpText(string text, int duration = -1, bool sound = true, bool repeat = false)
        {
            HostRuntime.LastHelpText = text;
            HostRuntime.Show("help", text, duration < 0 ? 5000 : duration);
        }

        /// <summary>Shown for the current frame only.</summary>
        public static void ShowHelpTextThisFrame(string text) => ShowHelpText(text, HostRuntime.FrameMs);
    }

    public static class Notification
    {
        public static int Show(string text, bool flash = false)
        {
            HostRuntime.LastNotification = text;
            HostRuntime.Show("notify", text, 0);
            return HostRuntime.ScreenLines.Count;
        }
    }
}
