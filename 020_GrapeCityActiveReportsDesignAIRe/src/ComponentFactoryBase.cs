/*
 * Creates the report items that the table and chart builders need, and names each one through the
 * injected name-creation service. Derived builders call CreateComponent with one of the four
 * supported model types and cast the result. Any other type throws ArgumentException, so a new
 * item kind needs its own branch here.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.PageReportModel;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	internal abstract class ComponentFactoryBase
	{
		public ComponentFactoryBase(INameCreationService nameCreationService)
		{
			// A missing service fails here, at construction, rather than at the first
			// CreateComponent call.
			NameCreationService = nameCreationService ?? throw new ArgumentNullException(nameof(nameCreationService));
		}

		private INameCreationService NameCreationService { get; }

		internal ReportItem CreateComponent(Type type)
		{
			if(type == typeof(TextBox))
			{
				var textBox = new TextBox();
				textBox.Name = NameCreationService?.CreateName(type) ?? string.Empty;
				return textBox;
			}

			if(type == typeof(Table))
			{
				var table = new Table();
				table.Name = NameCreationService?.CreateName(type) ?? string.Empty;
				return table;
			}

			if(type == typeof(Tablix))
			{
				var tablix = new Tablix();
				tablix.Name = NameCreationService?.CreateName(type) ?? string.Empty;
				return tablix;
			}

			if(type == typeof(Chart))
			{
				var chart = new Chart();
				chart.Name = NameCreationService?.CreateName(type) ?? string.Empty;
				return chart;
			}

			throw new ArgumentException("Unsupported type is detected: " + type.Name);
		}
	}
}
