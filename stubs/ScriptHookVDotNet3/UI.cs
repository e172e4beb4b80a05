// Stand-in for ScriptHookVDotNet 3 (GTA.UI.Screen, GTA.UI.Notification): text shown on screen is printed
// to stdout as "[subtitle] text", "[help] text" or "[notify] text" and kept in HostRuntime. Showing the
// same subtitle or help text again while it is still on screen only keeps it there longer.
namespace GTA.UI
{
    public static class Screen
    {
        public static void ShowSubtitle(string message, int duration = 2500)
        {
            HostRuntime.LastSubtitle = message;
            HostRuntime.Show("subtitle", message, duration);
        }

        /// <summary>A duration of -1 stands for the game's default of about 5 s.</summary>
        public static void ShowHelpText(string helpText, int duration = -1, bool beep = true, bool looped = false)
        {
            HostRuntime.LastHelpText = helpText;
            HostRuntime.Show("help", helpText, duration < 0 ? 5000 : duration);
        }

        /// <summary>Shown for the current frame only.</summary>
        public static void ShowHelpTextThisFrame(string helpText) => ShowHelpText(helpText, HostRuntime.FrameMs);
    }

    public static class Notification
    {
        public static int Show(string message, bool blinking = false)
        {
            HostRuntime.LastNotification = message;
            HostRuntime.Show("notify", message, 0);
            return HostRuntime.ScreenLines.Count;
        }
    }
}
