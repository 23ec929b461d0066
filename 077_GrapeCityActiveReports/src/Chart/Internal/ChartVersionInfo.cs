/*
 * Holds the chart version as a constant, the same value the assembly-name strings embed.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using System;

    internal static class ChartVersionInfo
    {
        public const string Version = "19.0.3.0";
    }
}
