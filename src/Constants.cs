namespace LORRIVEX.JsonAdapter
{
    /// <summary>
    /// Constants of the adapter.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The adapter's version: the assembly version set in the build file, as
        /// DirectConnectExtendedCommands.GetAdapterVersion answers it.
        /// </summary>
        public static readonly string Version = typeof(Constants).Assembly.GetName().Version.ToString(3);
    }
}
