using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using Def = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using DV = GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// The chart of the previews drawn away from a report (the wizards' chart previews, the report colors
	/// and style editors, the chart thumbnails): the page model's DV chart, or the chart definition model
	/// the wizards build (handed over as the DV chart ChartXmlWriter writes for it), wrapped the way the DV
	/// chart designer wraps its chart (DesignTimeDvChart), with the services of the given provider and the
	/// chart's own style.
	/// </summary>
	internal sealed class ChartComponent : DesignTimeDvChart, IChart
	{
		private readonly IStyle _style;

		public ChartComponent(DV.Chart chart, IServiceProvider services)
			: base(chart, services as ISite ?? new PreviewSite(services))
		{
			_style = new DesignStyle(chart.Style, ExpressionEvaluatorService);
		}

		public ChartComponent(Def.Chart chart, IServiceProvider services)
			: this(ChartXmlWriter.ToDV(chart), services)
		{
		}

		IStyle IReportItem.Style => _style;

		/// <summary>The site of a chart drawn outside the designer host: only the services.</summary>
		private sealed class PreviewSite : ISite
		{
			private readonly IServiceProvider _services;

			public PreviewSite(IServiceProvider services)
			{
				_services = services;
			}

			public IComponent Component => null;
			public IContainer Container => null;
			public bool DesignMode => true;
			public string Name { get; set; }

			public object GetService(Type serviceType) => _services?.GetService(serviceType);
		}
	}
}
