/*
 * Builds the general page for one legend series, with a heading, a mode editor, a field editor and
 * an action editor for the plot's color, shape or size series, chosen by legend type. Funnel plots
 * leave the field editor out. It is enabled only while the mode is AutoGenerateItems, which
 * ModeValueChanged checks again after every mode edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartLegendSeriesGeneralPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private TypedValueEditor _Field;
		private TypedValueEditor _legendMode;
		private ActionEditor _actionEditor;
		private LegendSeriesDesigner _legend;
		public ChartLegendSeriesGeneralPage(DvChartDesigner chartDesigner, LegendSeriesDesigner legend, bool hidetitle)
			: base(chartDesigner, false, "LegendSeries_Panel")
		{
			_legend = legend;
			InitializeComponent(legend, hidetitle);
		}
		/// <summary>
		/// Any legend type other than Color, Shape or Size throws NotSupportedException; hidetitle
		/// drops the heading from the stack.
		/// </summary>
		private void InitializeComponent(LegendSeriesDesigner legendDesigner, bool hidetitle)
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = SmartPanels.DvChart.LegendSeriesTitle
			};
			ComponentProperty property = ComponentProperty.Create(legendDesigner, "Field");
			_Field = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.LegendSeriesField, property);
			ComponentProperty property2 = ComponentProperty.Create(legendDesigner, "Mode");
			_legendMode = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SmartPanels.DvChart.LegendMode, property2);
			_legendMode.ValueChanged += ModeValueChanged;
			Plot component = ChartDesigner.SelectedPlot.Component;
			GrapeCity.ActiveReports.PageReportModel.Action action;
			switch (_legend.LegendType)
			{
			case LegendType.Color:
				action = component.ColorSeries.Action;
				break;
			case LegendType.Shape:
				action = component.ShapeSeries.Action;
				break;
			case LegendType.Size:
				action = component.SizeSeries.Action;
				break;
			default:
				throw new NotSupportedException();
			}
			_actionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, action), del: false);
			List<Control> list;
			if (ChartDesigner.SelectedPlot.Component.Type == PlotType.Funnel)
			{
				list = new List<Control> { _headingLabel, _legendMode, _actionEditor };
			}
			else
			{
				list = new List<Control> { _headingLabel, _legendMode, _Field, _actionEditor };
			}
			if (_legend.Mode != LegendMode.AutoGenerateItems || _legend.Mode == LegendMode.FixedItems)
			{
				_Field.Enabled = false;
			}
			if (hidetitle)
			{
				list.Remove(_headingLabel);
			}
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(Stack(stretch: true, list.ToArray()));
			}
		}
		private void ModeValueChanged(object sender, EventArgs e)
		{
			if (ChartDesigner.SelectedPlot.Component.Type != PlotType.Funnel)
			{
				using (new SuspendLayoutTransaction(this))
				{
					if (_legend.Mode == LegendMode.AutoGenerateItems)
					{
						_Field.Enabled = true;
						return;
					}
					_Field.Enabled = false;
				}
			}
		}
		public override Guid UserContext => SmartPanelContexts.DvChartLegendAppearanceContext;
	}
}
