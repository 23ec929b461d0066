/*
 * Builds the smart-panel group for a chart plot's bar settings. It creates six value editors with
 * their labels above: five bound to properties of plot.Config.Bar, and one, ShowNulls, bound to
 * plot.Config itself. All of them go into a two-row, three-column grid inside a titled category,
 * which is then added to this container. All of this happens in the constructor; the fields only
 * keep the editors it creates.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using IServiceProvider = System.IServiceProvider;

	internal sealed class BarSettingsEditor : DesignerActionContainer
	{
		readonly TypedValueEditor _bottomWidth;
		readonly TypedValueEditor _topWidth;
		readonly TypedValueEditor _neckHeight;
		readonly TypedValueEditor _overlap;
		readonly TypedValueEditor _width;
		readonly TypedValueEditor _showNulls;

		public BarSettingsEditor(IServiceProvider provider, PlotDesigner plot) : base(provider, showLabels:false)
		{
			var bottomWidth = ComponentProperty.Create(plot.Config.Bar, "BottomWidth");
			_bottomWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.BottomWidthLabel, bottomWidth);

			var topWidth = ComponentProperty.Create(plot.Config.Bar, "TopWidth");
			_topWidth = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.TopWidthLabel, topWidth);

			var neckHeight = ComponentProperty.Create(plot.Config.Bar, "NeckHeight");
			_neckHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.NeckHeightLabel, neckHeight);

			var overlap = ComponentProperty.Create(plot.Config.Bar, "Overlap");
			_overlap = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.BarOverlapLabel, overlap);

			var width = ComponentProperty.Create(plot.Config.Bar, "Width");
			_width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.BarWidthLabel, width);

			// ShowNulls is read from the plot config rather than its Bar sub-object. Its editor is
			// visible only for the five plot types listed, so for any other type Visible stays
			// false.
			var showNulls = ComponentProperty.Create(plot.Config, "ShowNulls");
			_showNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.ShowNullsLabel, showNulls) { 
				Visible = plot.Component.Type == PlotType.Bar ||
						  plot.Component.Type == PlotType.Line || plot.Component.Type == PlotType.Area ||
						  plot.Component.Type == PlotType.ComboColumnLineOnPrimaryAxis ||
						  plot.Component.Type == PlotType.ComboLineColumnOnPrimaryAxis
			};

			// When ShowNulls is hidden, the last cell of the second row is passed as null rather
			// than as an invisible editor, so the grid gets an empty slot there.
			Control body = Category(Resources.SmartPanels.DvChart.BarSettingsGroupLabel, this.Grid(new Control[,]
			{
				{ _bottomWidth, _topWidth, _neckHeight},
				{ _width, _overlap, _showNulls.Visible ? _showNulls : null },
			}, spanLast: true));

			Controls.Add(body);
		}
	}
}
