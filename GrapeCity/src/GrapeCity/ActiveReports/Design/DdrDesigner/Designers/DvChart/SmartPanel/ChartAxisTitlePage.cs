/*
 * Builds the smart-panel page for editing the title of the axis currently selected in the chart
 * designer. At construction it reads the designer's selected item as an axis and binds editors to
 * it: the Title text, the font of TitleStyle, and a padding editor for TitleStyle.Padding under
 * its own group heading. These sit below a page heading in one vertical stack, and the page
 * scrolls when the stack overflows. The editors are bound once, to the axis selected when the page
 * was created.
 */
using ISite = System.ComponentModel.ISite;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
  internal class ChartAxisTitlePage : ChartPageBase
  {
    private ChildPanelHeadingLabel _headingLabel;
    private TypedValueEditor _axisTitle;
    private StyleFontEditor _styleFontEditor;
    private ControlGroupHeadingLabel _paddingEditorLabel;
    private PaddingEditControl _paddingEditor;
    public ChartAxisTitlePage(DvChartDesigner designer)
      : base(designer, false, "AxisTitle_Panel")
    {
      InitializeComponent();
    }
    public override Guid UserContext
    {
      get
      {
        return SmartPanelContexts.DvChartAxisTitleContext;
      }
    }

    void InitializeComponent()
    {
      var axis = ChartDesigner.SelectedItem as AxisDesigner;

      var titleProperty = ComponentProperty.Create(axis, "Title");
      _axisTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, titleProperty);
      _styleFontEditor = new StyleFontEditor(ServiceProvider, axis.TitleStyle, (GrapeCity.ActiveReports.PageReportModel.ReportItem)Chart, true, true, true);
      _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.PaddingGroupLabel
      };
      _paddingEditor = new PaddingEditControl(ServiceProvider, axis.TitleStyle.Padding);

      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.TitlePageHeading
      };

      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        Controls.Add(Stack(true, _headingLabel, _axisTitle, _styleFontEditor, _paddingEditorLabel, _paddingEditor));
        AutoScroll = true;
      }
    }
  }
}
