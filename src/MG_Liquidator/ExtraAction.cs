namespace MG_Liquidator
{
    /// <summary>
    /// The target's extra actions (TargetAI_ExtraActions). Values without their own case there
    /// fall back to calling the police.
    /// </summary>
    public enum ExtraAction
    {
        CallCops,
        CallBackup,
        PhoneHack,
        CarHack,
        SuicideVest,
        Hide,
        Surrender
    }
}
