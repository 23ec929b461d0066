/*
 * Shows an action editor for one legend encoding of the selected plot: color, shape or size. The
 * legend type, fixed at construction, decides which encoding's Action is edited. Any other type
 * throws NotSupportedException while the page is being built.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using LegendType = GrapeCity.DataVisualization.Options.LegendType;
  internal class ChartPlotEncodingActionPage : ChartPageBase
  {
    /// <summary>
    /// Read by InitializeComponent, so it must be set before that call.
    /// </summary>
    private LegendType _type;

    public ChartPlotEncodingActionPage(DvChartDesigner provider, LegendType legendType)
      : base(provider, "PlotEncodingAction_Panel")
    {
      // The type is stored before InitializeComponent because the switch there reads it.
      this._type = legendType;
      this.InitializeComponent();
    }

    /// <summary>
    /// The chosen encoding's Action is wrapped with the chart component, so edits apply to that
    /// encoding. The editor then replaces any existing controls.
    /// </summary>
    private void InitializeComponent()
    {
      Plot component = this.ChartDesigner.SelectedPlot.Component;
      Action action;
      switch (this._type)
      {
        case LegendType.Color:
          action = component.Encodings.Color.Action;
          break;
        case LegendType.Shape:
          action = component.Encodings.Shape.Action;
          break;
        case LegendType.Size:
          action = component.Encodings.Size.Action;
          break;
        default:
          throw new NotSupportedException();
      }
      ActionEditor actionEditor = new ActionEditor(this.ServiceProvider, new DesignAction((IComponent) this.Chart, action), false);
      using (new SuspendLayoutTransaction((Control) this))
      {
        this.Controls.Clear();
        this.Controls.Add((Control) actionEditor);
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotEncodingActionContext;
  }
}
