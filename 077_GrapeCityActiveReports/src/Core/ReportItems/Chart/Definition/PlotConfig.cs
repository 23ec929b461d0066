using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The settings of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public class PlotConfig
	{
		public Arrangement SeriesArrangement { get; set; }
		public ClippingMode ClippingMode { get; set; }
		public double Offset { get; set; }
		public double InnerRadius { get; set; }
		public AxisMode AxisMode { get; set; }
		public ShowNulls ShowNulls { get; set; }
		public int StartAngle { get; set; }
		public bool SwapAxes { get; set; }
		public int Sweep { get; set; } = 360;
		public OverlappingLabels OverlappingLabels { get; set; }
		public LineAspect LineAspect { get; set; }
		public BarOption Bar { get; set; } = new BarOption();
		public Collection<Pointer> Pointers { get; set; } = new Collection<Pointer>();
		public Collection<CustomLabel> CustomLabels { get; set; } = new Collection<CustomLabel>();
		public Collection<Overlay> Overlays { get; set; } = new Collection<Overlay>();
	}
}
