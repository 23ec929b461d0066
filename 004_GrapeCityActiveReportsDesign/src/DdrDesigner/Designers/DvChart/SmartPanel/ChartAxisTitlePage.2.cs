/*
 * Builds a scrolling page for the selected axis title: a text editor bound to Title, then font and
 * padding editors working on the axis TitleStyle, all stacked in one column under a heading.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartAxisTitlePage : ChartPageBase
  {
    public ChartAxisTitlePage( DvChartDesigner designer ) : base( designer, false, "AxisTitle_Panel" )
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;
      this._axisTitle = new TypedValueEditor( this.ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.TitleTextLabel, ComponentProperty.Create( axis, "Title" ) );
      this._styleFontEditor = new StyleFontEditor( this.ServiceProvider, axis.TitleStyle, this.Chart, true, true, true );
      this._paddingEditorLabel = new ControlGroupHeadingLabel( this.ServiceProvider ) { Text = Resources.DvChartSmartPanel.PaddingGroupLabel };
      this._paddingEditor = new PaddingEditControl( this.ServiceProvider, axis.TitleStyle.Padding );
      this._headingLabel = new ChildPanelHeadingLabel( this.ServiceProvider ) { Text = Resources.DvChartSmartPanel.TitlePageHeading };
      using ( new SuspendLayoutTransaction( this ) )
      {
        this.Controls.Clear();
        this.Controls.Add( this.Stack( true, this._headingLabel, this._axisTitle, this._styleFontEditor, this._paddingEditorLabel, this._paddingEditor ) );
        this.AutoScroll = true;
      }
    }

    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartAxisTitleContext;
  }
}
