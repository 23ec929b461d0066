using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>Contains the names of custom chart properties that are supported by default.</summary>
	/// <remarks>Property names are case-insensitive.</remarks>
	internal static class ChartPropertyRegistry
	{
		/// <summary>The name of the minimum point height property.</summary>
		public const string MinPointHeight = "MinPointHeight";
	
		/// <summary>The name of the point gap property.</summary>
		public const string PointGap = "PointGap";
	
		/// <summary>The name of the base style property.</summary>
		public const string BaseStyle = "BaseStyle";
		
		/// <summary>The name of the neck width property.</summary>
		public const string NeckWidth = "NeckWidth";

		/// <summary>The name of the neck height property.</summary>
		public const string NeckHeight = "NeckHeight";
	
		/// <summary>The name of the funnel style property.</summary>
		public const string FunnelStyle = "FunnelStyle";
	
		/// <summary>The name of the new line break property.</summary>
		public const string NewLineBreak = "NewLineBreak";
	
		/// <summary>The name of the reversal amount property.</summary>
		public const string ReversalAmount = "ReversalAmount";
	
		/// <summary>The name of the box size property.</summary>
		public const string BoxSize= "BoxSize";
	
		/// <summary>
		/// Only the keys matter; every value is true and IsSupported never reads it, so this works
		/// as a case-insensitive set.
		/// </summary>
		private static readonly Dictionary<string, bool> Properties;

		static ChartPropertyRegistry()
		{
			// The invariant-culture ignore-case comparer makes "boxsize" and "BOXSIZE" match
			// BoxSize independent of the current thread culture.
			Properties = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase); //ignore case
			// Add throws on a duplicate key, so two constants whose names differ only by case
			// would fail the type initializer and make the whole class unusable.
			Properties.Add(MinPointHeight, true);
			Properties.Add(PointGap, true);
			Properties.Add(BaseStyle, true);
			Properties.Add(NeckWidth, true);
			Properties.Add(NeckHeight, true);
			Properties.Add(FunnelStyle, true);
			Properties.Add(NewLineBreak, true);
			Properties.Add(ReversalAmount, true);
			Properties.Add(BoxSize,true);
		}

		/// <summary>Determines whether property with given name is supported by default.</summary>
		/// <param name="propertyName">The name of the property to check.</param>
		/// <returns><c>true</c> if this property is supported; otherwise <c>false</c>.</returns>
		public static bool IsSupported(string propertyName)
		{
			// ContainsKey throws ArgumentNullException for a null name, so callers must not pass
			// null; an empty string simply returns false.
			return Properties.ContainsKey(propertyName);
		}
	}
}
