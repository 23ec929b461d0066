using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Sparkline
{
	/// <summary>
	/// The base of the sparkline's smart panel pages (written from its callers, the Sparkline pages,
	/// after the bullet chart's ChartPageBase beside them): a page sited on the report item, holding
	/// its designer.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal class ChartPageBase : DesignerActionPage
	{
		protected ChartPageBase(SparklineChartDesigner designer, string panelName) : base(designer.ReportItem.Site, panelName)
		{
			Designer = designer;
			AutoScroll = true;
		}

		public SparklineChartDesigner Designer { get; }
	}
}
