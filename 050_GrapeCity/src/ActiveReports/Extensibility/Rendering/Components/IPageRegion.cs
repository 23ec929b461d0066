using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// This interface represents a generic data region within the layout 
	/// </summary>
	public interface IPageRegion : IReportItem
	{
		/// <summary>
		/// Whether there is a PageBreak before the data region starts.
		/// </summary>
		bool PageBreakAtStart { get; }

		/// <summary>
		/// Whether a PageBreak should be inserted after the data region ends 
		/// </summary>
		bool PageBreakAtEnd { get; }

		/// <summary>
		/// Identifies whether a page or column break should be inserted after the data region.
		/// </summary>
		EndSection EndSection { get; }
	}
}
