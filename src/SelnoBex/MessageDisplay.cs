/*
 * Static wrappers that send text to the game's subtitle, notification and help-text displays, so
 * callers can skip durations and flags.
 */
namespace SelnoBex
{
    using GTA;
    using GTA.UI;
    using GTA.Math;
    using GTA.Native;
    using GTA.NaturalMotion;
    using iFruitAddon2;

    public static class MessageDisplay
    {
        public static void ShowSubtitle(string text)
        {
            // Subtitles with no duration given stay on screen for 2500 ms.
            Screen.ShowSubtitle(text, 2500);
        }
        
        public static void ShowSubtitle(string text, int duration)
        {
            Screen.ShowSubtitle(text, duration);
        }
        
        public static void ShowNotification(string text)
        {
            Notification.Show(text, false);
        }
        
        public static void ShowNotification(string text, int duration)
        {
            Notification.Show(text, false);
        }
        
        public static void ShowHelpText(string text)
        {
            // Passes -1 as the duration, with the same two flags as the overload below, so the two
            // help-text calls differ only in duration.
            Screen.ShowHelpText(text, -1, true, false);
        }
        
        public static void ShowHelpText(string text, int duration)
        {
            Screen.ShowHelpText(text, duration, true, false);
        }
    }
}
