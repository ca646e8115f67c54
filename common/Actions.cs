namespace Enterprise.Common
{
    /// <summary>
    /// No-op callbacks, usable wherever a delegate of the matching shape is expected.
    /// </summary>
    public static class Actions
    {
        public static void DoNothing()
        {
        }

        public static void DoNothing<T>(T argument)
        {
        }

        public static void DoNothing<T1, T2, T3>(T1 argument1, T2 argument2, T3 argument3)
        {
        }
    }
}
