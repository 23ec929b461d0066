/*
 * Common base for the chart smart-panel pages. It keeps the chart designer, the chart report item
 * and a property provider created for that chart, and exposes them to derived pages. Each page
 * gets a vertical stack layout unless the three-argument constructor is called with
 * enableStackLayout false.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyControls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal partial class ChartPageBase : DesignerActionPage
	{
		protected ChartPageBase(ChartDesigner chartDesigner, bool enableStackLayout, string helpTopic)
			: base(chartDesigner.ReportItem.Site, helpTopic)
		{
			_chartDesigner = chartDesigner;
			_chart = chartDesigner.ReportItem;
			_properties = PropertyItemProvider.Create(_chart);

			if (enableStackLayout)
			{
				var stackManager = new StackLayoutManager(this, ServiceProvider);
				stackManager.Direction = StackLayoutDirection.Vertical;
				// Registering the manager in ComponentsToDispose ties its lifetime to the page.
				ComponentsToDispose.Add(stackManager);
			}
		}

		protected ChartPageBase(ChartDesigner chartDesigner, string helpTopic)
			: this(chartDesigner, true, helpTopic)
		{
		}

		protected GrapeCity.ActiveReports.PageReportModel.Chart Chart
		{
			get { return _chart; }
		}

		protected ChartDesigner ChartDesigner
		{
			get { return _chartDesigner; }
		}

		protected PropertyDescriptor LegendDescriptor
		{
			get
			{
				// Looked up once on first use and cached. Derived pages pass it to
				// AddComponentUpdateNotification so edits to legend members are reported as
				// changes of the chart's Legend property.
				if (_legendDescriptor == null)
				{
					_legendDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Chart))[nameof(GrapeCity.ActiveReports.PageReportModel.Chart.Legend)];
				}
				return _legendDescriptor;
			}
		}

		protected PropertyItemProvider Properties
		{
			get { return _properties; }
		}
	}
}
