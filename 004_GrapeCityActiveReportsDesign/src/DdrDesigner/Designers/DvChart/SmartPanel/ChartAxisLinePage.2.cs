/*
 * Builds a smart-panel page whose editors bind straight to the selected axis: a check box for its
 * AxisLine property, then color, width and style editors on its LineStyle, under a heading and an
 * appearance label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartAxisLinePage : ChartPageBase
  {
    public ChartAxisLinePage( DvChartDesigner designer ) : base( designer, "AxisLine_Panel" )
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      this._headingLabel = new ChildPanelHeadingLabel( this.ServiceProvider );
      this._appearanceGroupLabel = new ControlGroupHeadingLabel( this.ServiceProvider ) { Text = Resources.DvChartSmartPanel.AppearanceGroupLabel };
      this._axisLineColor = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ColorLabel, ComponentProperty.Create( axis.LineStyle, "Color" ) );
      this._axisLineWeight = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.WidthLabel, ComponentProperty.Create( axis.LineStyle, "Width" ) );
      this._axisLineStyle = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.StyleLabel, ComponentProperty.Create( axis.LineStyle, "Style" ) );
      this._axisLineVisible = new TypedValueEditor( this.ServiceProvider, LayoutStyle.NoLabel, Resources.DvChartSmartPanel.ShowLineCheckLabel, ComponentProperty.Create( axis, "AxisLine" ) );

      using ( new SuspendLayoutTransaction( this ) )
      {
        this.Controls.Clear();

        this._headingLabel.Text = Resources.DvChartSmartPanel.LinePageHeading;

        this.Controls.Add( this._headingLabel );
        this.Controls.Add( this._axisLineVisible );
        this.Controls.Add( this._appearanceGroupLabel );
        this.Controls.Add( this._axisLineColor );
        this.Controls.Add( this._axisLineWeight );
        this.Controls.Add( this._axisLineStyle );
      }
    }

    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartAxisLineContext;
  }
}
