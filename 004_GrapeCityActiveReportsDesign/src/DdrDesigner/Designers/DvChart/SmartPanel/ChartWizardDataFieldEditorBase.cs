/*
 * Base for chart wizard data-field editors, making sure the selected plot has at least one data
 * value and creating a blank one if none exists. It then points _currentDataField at the first
 * value, so derived constructors, which run after this one, can read its subfields.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using DesignExpr = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DesignExpressionCollection;
using DesignDict = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DesignDictionaryCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardDataFieldEditorBase : ChartWizardFieldEditorBase
	{
		/// <summary>
		/// The null-conditional chain yields null instead of throwing when no plot, encodings or
		/// values exist.
		/// </summary>
		protected ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;

		public ChartWizardDataFieldEditorBase(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
			: base(serviceProvider, chartDesigner)
		{
			// Missing Encodings or Values count the same as an empty collection.
			if ((chartDesigner.SelectedPlot.Encodings?.Values?.Count ?? 0) == 0)
			{
				chartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, default(AggregateType));
				// The new value is blanked: every expression in its Value collection and Subfields
				// is set to the empty expression, and a null collection is skipped.
				DesignExpr designExpressions = ChartDesigner.SelectedPlot.Encodings.Values[0].Value;
				designExpressions?.ForEach(d => { d.Expression = ExpressionInfo.EmptyString; });
				DesignDict designDict = ChartDesigner.SelectedPlot.Encodings.Values[0].Subfields;
				designDict?.ForEach(e => { e.Expression = ExpressionInfo.EmptyString; });
			}
			// This is always the first value, whether it existed before or was just added.
			_currentDataField = ChartDesigner.SelectedPlot.Encodings.Values[0];
		}
	}
}
