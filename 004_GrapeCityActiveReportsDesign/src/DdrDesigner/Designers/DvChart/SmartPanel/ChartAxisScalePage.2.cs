/*
 * Builds a page that edits the selected axis's scale type, minimum, maximum and logarithm base
 * through editors bound to those properties. The log-base editor is enabled only while the scale
 * type is Log, which is checked once during construction and again each time the scale-type editor
 * raises ValueChanged.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartAxisScalePage : ChartPageBase
  {
    public ChartAxisScalePage( DvChartDesigner designer ) : base( designer, "AxisScale_Panel" )
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      this._headingLabel = new ChildPanelHeadingLabel( this.ServiceProvider );
      this._axisScaleType = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.AxisScaleTypeLabel, ComponentProperty.Create( axis, "Scale" ) );
      this._axisScaleType.ValueChanged += this.AxisScaleType_ValueChanged;
      this._axisScaleMin = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.AxisMinLabel, ComponentProperty.Create( axis, "Min" ) );
      this._axisScaleMax = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.AxisMaxLabel, ComponentProperty.Create( axis, "Max" ) );
      this._axisScaleLogBase = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.AxisLogBaseLabel, ComponentProperty.Create( axis, "LogBase" ) );
      this.UpdateLogBaseEditorEnabledStatus();

      using ( new SuspendLayoutTransaction( this ) )
      {
        this.Controls.Clear();

        this._headingLabel.Text = Resources.DvChartSmartPanel.ScalePageHeading;

        this.Controls.Add( this._headingLabel );
        this.Controls.Add( this._axisScaleType );
        this.Controls.Add( this._axisScaleMin );
        this.Controls.Add( this._axisScaleMax );
        this.Controls.Add( this._axisScaleLogBase );
      }
    }

    private void AxisScaleType_ValueChanged( object sender, EventArgs e )
    {
      this.UpdateLogBaseEditorEnabledStatus();
    }

    private void UpdateLogBaseEditorEnabledStatus()
    {
      // The unboxing cast needs Value to hold a ValueScaleType; any value other than Log disables
      // the log-base editor.
      if ((ValueScaleType)this._axisScaleType.Value == ValueScaleType.Log) { this._axisScaleLogBase.Enabled = true; } else { this._axisScaleLogBase.Enabled = false; }
    }

    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartAxisScaleContext;
  }
}
