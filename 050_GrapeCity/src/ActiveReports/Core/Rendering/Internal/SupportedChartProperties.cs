/*
 * Checks whether a custom chart property name is one the renderer recognizes by looking it up in a
 * fixed, case-insensitive set built once in the static constructor. The public constants give
 * callers the same names as string literals.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal static class SupportedChartProperties
	{
		public const string MinPointHeight = "MinPointHeight";

		public const string PointGap = "PointGap";

		public const string BaseStyle = "BaseStyle";

		public const string NeckWidth = "NeckWidth";

		public const string NeckHeight = "NeckHeight";

		public const string FunnelStyle = "FunnelStyle";

		public const string NewLineBreak = "NewLineBreak";

		public const string ReversalAmount = "ReversalAmount";

		public const string BoxSize = "BoxSize";

		/// <summary>
		/// Only the keys matter. Every value is true and is never read.
		/// </summary>
		private static readonly Dictionary<string, bool> Properties;

		public static bool IsSupported(string name)
		{
			// Matching ignores case under the invariant culture, so "pointgap" and "POINTGAP" both
			// return true. A null name makes the dictionary lookup throw ArgumentNullException.
			return SupportedChartProperties.Properties.ContainsKey(name);
		}

		static SupportedChartProperties()
		{
			// The comparer must be set here for IsSupported to ignore case. Add throws on a
			// duplicate key, so each name can appear only once in this list.
			SupportedChartProperties.Properties = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
			SupportedChartProperties.Properties.Add("MinPointHeight", true);
			SupportedChartProperties.Properties.Add("PointGap", true);
			SupportedChartProperties.Properties.Add("BaseStyle", true);
			SupportedChartProperties.Properties.Add("NeckWidth", true);
			SupportedChartProperties.Properties.Add("NeckHeight", true);
			SupportedChartProperties.Properties.Add("FunnelStyle", true);
			SupportedChartProperties.Properties.Add("NewLineBreak", true);
			SupportedChartProperties.Properties.Add("ReversalAmount", true);
			SupportedChartProperties.Properties.Add("BoxSize", true);
		}
	}
}
