/*
 * Base for chart wizard editors: it keeps the chart designer and its report item and exposes them
 * as ChartDesigner and Chart, and ApplyProperties does nothing unless a derived editor overrides
 * it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System;
using System.CodeDom;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartWizardFieldEditorBase : DesignerActionContainer
	{
		public ChartWizardFieldEditorBase(IServiceProvider provider, DvChartDesigner chartDesigner)
			: base(provider, false)
		{
			_chartDesigner = chartDesigner;
			// chartDesigner is dereferenced here, so it must not be null.
			_chart = chartDesigner.ReportItem;
		}

		
		/// <summary>
		/// Derived editors override this to write their edits back to the chart model; the base
		/// version changes nothing.
		/// </summary>
		public virtual void ApplyProperties()
		{
		}

		protected Chart Chart => _chart;
		protected DvChartDesigner ChartDesigner => _chartDesigner;
	}
}
