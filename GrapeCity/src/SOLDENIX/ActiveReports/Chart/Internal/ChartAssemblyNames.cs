/*
 * Holds compile-time string constants: the public key token, the chart design assembly's full
 * name, a serializer type's assembly-qualified name, and an editors namespace name.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class ChartAssemblyNames
	{
		public const string PublicKeyToken = "cc4967777c49a3ff";
		/// <summary>
		/// The version and token inside this string and the next are literals that repeat
		/// ChartVersion.Version and PublicKeyToken, so a change to either has to be copied into
		/// both strings by hand.
		/// </summary>
		public const string ChartDesignAssembly = "SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
		public const string NodeSerializerTypeName = "GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
		public const string ArChartEditorsNs = "GrapeCity.ActiveReports.Chart.Win.Editors";
	}
}
