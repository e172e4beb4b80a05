/*
 * Turns a press of the action key into a request flag. The flag is set only while the mission is
 * active and no phone use, call or block is in the way, and it stays set until other code clears
 * it.
 */
using System.Windows.Forms;
using GTA;

namespace MG_Liquidator;

internal class ActionKeyScript : Script
{
    private static ActionKeyScript instance;
    public ActionKeyScript()
    {
        instance = this;
    }
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == ActionKey && LiquidatorMission.MissionActive && !PlayerState.IsUsingCellphone && !ActionBlocked && !PhoneContactScript.IsCallActive && !ActionRequested)
        {
            ActionRequested = true;
        }
    }
    public static void RegisterKeyHandler()
    {
        // Subscribes through the instance stored by the constructor, so the script must be
        // constructed before this is called.
        if (KeyHandlingEnabled)
        {
            instance.KeyDown += instance.OnKeyDown;
        }
    }
    public static bool KeyHandlingEnabled { get; set; } = true;
    public static Keys ActionKey { get; set; } = Keys.NumPad1;
    public static bool ActionRequested { get; set; } = false;
    public static bool ActionBlocked { get; set; } = false;
}
