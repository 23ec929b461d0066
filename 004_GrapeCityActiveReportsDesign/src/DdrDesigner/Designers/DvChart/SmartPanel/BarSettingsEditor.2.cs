/*
 * Builds the bar-settings smart-panel group for a chart plot: five editors bound to properties of
 * the plot's Bar configuration, plus a ShowNulls editor bound to the plot configuration itself.
 * Each TypedValueEditor edits its target through a ComponentProperty created from the object and
 * the property name as a string. The editors are then laid out as a two-row, three-column grid
 * inside one category and added to the container.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal sealed partial class BarSettingsEditor : DesignerActionContainer
	{
		public BarSettingsEditor(IServiceProvider serviceProvider, PlotDesigner designer) : base(serviceProvider, false)
		{
			// The property is looked up by name on designer.Config.Bar, so renaming that property
			// on the bar definition silently breaks this binding.
			var bottomWidth = ComponentProperty.Create(designer.Config.Bar, "BottomWidth");
			_bottomWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				string.Format("{0}:", Resources.Ddr.Resources.BarDesigner_BottomWidth_DisplayName),
				bottomWidth);

			var topWidth = ComponentProperty.Create(designer.Config.Bar, "TopWidth");
			_topWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				string.Format("{0}:", Resources.Ddr.Resources.BarDesigner_TopWidth_DisplayName),
				topWidth);

			var neckHeight = ComponentProperty.Create(designer.Config.Bar, "NeckHeight");
			_neckHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				string.Format("{0}:", Resources.Ddr.Resources.BarDesigner_NeckHeight_DisplayName),
				neckHeight);

			var overlap = ComponentProperty.Create(designer.Config.Bar, "Overlap");
			_overlap = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				string.Format("{0}:", Resources.Ddr.Resources.BarDesigner_Overlap_DisplayName),
				overlap);

			var width = ComponentProperty.Create(designer.Config.Bar, "Width");
			_width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				string.Format("{0}:", Resources.Ddr.Resources.BarDesigner_Width_DisplayName),
				width);

			var showNulls = ComponentProperty.Create(designer.Config, "ShowNulls");
			_showNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.DvChartSmartPanel.ShowNullsLabel, showNulls);
			// ShowNulls is offered only for Bar, Column, Area, Line, StackedBar and StackedColumn
			// plots; for every other plot type the editor stays hidden.
			_showNulls.Visible = designer.Component.Type switch
			{
				PlotType.Bar or PlotType.Column or PlotType.Area or PlotType.Line or PlotType.StackedBar or PlotType.StackedColumn => true,
				_ => false,
			};
			// The grid is built from the Visible flag set just above, so that flag must be
			// assigned first. When ShowNulls is hidden, its cell in the second row receives null
			// instead of the editor.
			Control property1 = this.Category(Design.Resources.DvChartSmartPanel.BarSettingsGroupLabel,
				new Control[] { this.Grid(new Control[,]
				{
					{_bottomWidth, _topWidth, _neckHeight},
					{_width , _overlap, _showNulls.Visible ? _showNulls : null}
				}, true) });

			// The category control is the only child added here.
			Controls.Add(property1);
		}
	}
}
