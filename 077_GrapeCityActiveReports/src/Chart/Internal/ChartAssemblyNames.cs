/*
 * Holds constant strings naming a chart design assembly, a serializer type inside that assembly
 * and an editors namespace; the two assembly-qualified strings carry the same version and public
 * key token, so they resolve by strong name.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    using System;

    internal static class ChartAssemblyNames
    {
        public const string PublicKeyToken = "cc4967777c49a3ff";
        public const string ChartDesignAssembly
          = "SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string NodeSerializerTypeName
          = "GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
        public const string ArChartEditorsNs = "GrapeCity.ActiveReports.Chart.Win.Editors";
    }
}
