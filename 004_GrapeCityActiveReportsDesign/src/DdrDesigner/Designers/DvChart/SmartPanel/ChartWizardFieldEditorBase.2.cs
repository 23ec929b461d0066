using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	/// <summary>
	/// Base class for a wizard panel where user selects fields for the series.
	/// </summary>
	internal class ChartWizardFieldEditorBase : DesignerActionContainer
	{
		private readonly DvChartDesigner _chartDesigner;
		private readonly Chart _chart;
		/// <summary>
		/// Property names looked up by ComponentProperty and TypedValueEditor; they must match the
		/// model's property names exactly.
		/// </summary>
		protected const string AggregatePropertyName = "Aggregate";
		protected const string ExpressionPropertyName = "Expression";
		protected const string NamePropertyName = "Caption";
		protected const string SortingFieldPropertyName = "SortingField";
		protected const string SortDirectionPropertyName = "Sort";

		/// <summary>
		/// Passes false to the container base. The chart is read once from the designer's
		/// ReportItem and kept for the panel's lifetime.
		/// </summary>
		public ChartWizardFieldEditorBase(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, false)
		{
			this._chartDesigner = chartDesigner;
			this._chart = chartDesigner.ReportItem;
		}

		protected Chart Chart { get { return this._chart; } }

		protected DvChartDesigner ChartDesigner { get { return this._chartDesigner; } }

		/// <summary>
		/// Applies view data to the underlying page model.
		/// </summary>
		public virtual void ApplyProperties()
		{
		}
	}
}
