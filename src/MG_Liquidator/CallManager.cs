namespace MG_Liquidator
{
    /// <summary>
    /// The phone side of the mod's calls.
    /// </summary>
    public static class CallManager
    {
        /// <summary>
        /// Puts the contact's phone away, ending the call on screen.
        /// </summary>
        public static void EndCall()
        {
            PhoneContactScript.Phone?.Close(0);
        }
    }
}
