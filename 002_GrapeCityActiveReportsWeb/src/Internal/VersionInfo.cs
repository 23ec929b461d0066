/*
 * Reads this assembly's version once, at type initialization, and exposes it as strings: the full
 * value and its major number alone.
 */
using System;

namespace GrapeCity.ActiveReports.Web.Internal
{
    internal static class VersionInfo
    {
        public static readonly string MajorVersion = typeof(VersionInfo).Assembly.GetName().Version.Major.ToString();
        public static readonly string Version = typeof(VersionInfo).Assembly.GetName().Version.ToString();
    }
}
