namespace SelnoBex
{
    /// <summary>
    /// Numbers the relationship groups that TargetGroup.Setup creates, one per setup.
    /// </summary>
    public static class MissionGroup
    {
        private static int counter;

        /// <summary>
        /// Each read returns the next number, starting at 1.
        /// </summary>
        public static int Counter => ++counter;
    }
}
