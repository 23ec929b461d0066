/*
 * Builds the plot area page of the chart smart panel as one auto-scrolling column. A heading sits
 * above a border editor, a background fill editor and a padding editor under its own group label.
 * Each editor is bound to the matching object on the designer's PlotArea. The controls are created
 * once, from the constructor, and this page subscribes to no designer events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using DvChartStrings=GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using DesignerActionPanelControl = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotAreaPage : ChartPageBase
	{
		#region Properties

		public override Guid UserContext 
		{
			get { return ChartUserContexts.DvChartPlotAreaContext; }
		}
		#endregion
		/// <summary>
		/// Unlike the appearance page, nothing here rebuilds on template changes, so the editors
		/// stay bound to the PlotArea objects read at construction.
		/// </summary>
		public ChartPlotAreaPage(DvChartDesigner designer) : base(designer, false, "PlotArea_Panel") 
		{
			InitializeComponent();
		}
		#region Formatting controls
		ChildPanelHeadingLabel _headingLabel;
		LineStyleEditor _styleBorderEditor;
		StyleBackgroundFillEditor _styleFillEditor;
		ControlGroupHeadingLabel _paddingEditorLabel;
		PaddingEditControl _paddingEditor;
		/// <summary>
		/// This method is called from the public constructor to initialize the plot area controls.
		/// </summary>
		private void InitializeComponent () 
		{
			// The border, fill and padding editors each receive their own PlotArea sub-object, so
			// edits go straight to those objects.
			_styleBorderEditor =  new LineStyleEditor(ServiceProvider, ChartDesigner.PlotArea.Border, DvChartStrings.BorderGroupLabel);
			_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, ChartDesigner.PlotArea.BackgroundColor, Chart, true, false);
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartStrings.PlotAreaPageHeading };
			_paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartStrings.PaddingGroupLabel };
			_paddingEditor = new PaddingEditControl(ServiceProvider, ChartDesigner.PlotArea.Padding);
			using (new SuspendLayoutTransaction(this))
			{
				// Clearing first means a repeated call replaces the stack instead of adding a
				// second one.
				Controls.Clear();
				Controls.Add(Stack(true, _headingLabel, _styleBorderEditor, _styleFillEditor, _paddingEditorLabel, _paddingEditor));
				AutoScroll = true;
			}
		}
		#endregion
	}
}
