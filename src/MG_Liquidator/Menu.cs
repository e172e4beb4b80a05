namespace MG_Liquidator
{
    /// <summary>
    /// The contact's call menu, which PhoneContactScript runs while the contact is on the line.
    /// </summary>
    public static class Menu
    {
        /// <summary>
        /// The menu starts closed: no call counts as active until the contact answers.
        /// </summary>
        public static void Create()
        {
            PhoneContactScript.IsCallActive = false;
        }
    }
}
