namespace MG_Liquidator
{
    public static class MissionController
    {
        /// <summary>
        /// Ends the contract after its entities were cleaned: nothing is active or awaited and
        /// the stage, the special event and the blitz order are cleared, so the next call starts
        /// a new contract.
        /// </summary>
        public static void ResetMission()
        {
            LiquidatorMission.MissionActive = false;
            LiquidatorMission.AwaitingArrival = false;
            GameState.ActiveStage = ContractStatus.None;
            GameState.CurrentSpecialEvent = SpecialEvent.None;
            GameState.IsBlitzMission = false;
            GameState.BlitzTimer = 0;
        }
    }
}
