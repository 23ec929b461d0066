using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a Band within a list
	/// </summary>
	public interface IBand : IReportItem, IReportItemContainer
	{
		/// <summary>
		/// Determines if band is allow to grow
		/// </summary>
		bool CanGrow { get; }
		/// <summary>
		/// Determines if band is allow to shrink
		/// </summary>
		bool CanShrink { get; }
		/// <summary>
		/// Determines if band should keep together. This setting is ignored on group header bands.
		/// </summary>
		bool KeepTogether { get; }
		/// <summary>
		/// Identifies whether a PageBreak should be inserted before or after the Band.
		/// </summary>
		PageBreakLocation PageBreak { get; }
		/// <summary>
		/// Identifies whether a page or column break should be inserted after the band.
		/// </summary>
		EndSection EndSection { get; }
	}
}
