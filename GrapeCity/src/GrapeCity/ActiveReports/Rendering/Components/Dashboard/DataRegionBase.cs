using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
	/// <summary>
	/// Written from its caller (SparklineChart; declared nowhere): the base of the dashboard items that
	/// show a data region. The renderers factory initializes a custom report item with its data scope
	/// adapted to CustomData (CustomDataAdapter.AsCustomData), which this base hands on; an item whose
	/// scope carries no custom data has none.
	/// </summary>
	internal abstract class DataRegionBase : ReportItemBase
	{
		protected CustomData CustomData => DataScope as CustomData;
	}
}
