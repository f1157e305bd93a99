namespace Zensano.Data
{
    /// <summary>
    /// What the installed app is. The platform head sets it at start.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Reports Android until the platform head sets it.
        /// </summary>
        public static bool IsAndroidSystem { get; set; } = true;

        /// <summary>The installed version, as M.m.p-build.</summary>
        public static string CurrentVersion { get; set; } = "1.0.0-1";

        public static string GetEncodedInfo()
        {
            // Platform and version are joined by '|' and then Base62-encoded, e.g.
            // "Android|1.0.0-1".
            return $"{(IsAndroidSystem ? "Android" : "iOS")}|{CurrentVersion}".ToBase62();
        }
    }
}
