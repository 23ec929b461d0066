/*
 * Builds the label appearance page for the axis selected in the chart designer: a font and style
 * editor and a padding editor, both bound to the axis label style, stacked in one scrollable
 * column. The page listens to the axis TypeChanged event and rebuilds all of its content on each
 * change. The stored axis lets a later rebuild, and Dispose, detach the handler from the axis it
 * was attached to.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
  internal class ChartAxisLabelsAppearancePage : ChartPageBase
  {
    #region Data Members
    StyleFontEditor _styleFontEditor;
    ControlGroupHeadingLabel _paddingEditorLabel;
    PaddingEditControl _paddingEditor;
    AxisDesigner _axis;
    #endregion

    #region Constructors
    public ChartAxisLabelsAppearancePage(DvChartDesigner designer) : base(designer, false, "AxisLabelsAppearance_Panel")
    {
      InitializeComponent();
    }
    #endregion

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// Expects SelectedItem to be an AxisDesigner. Removing the handler before adding it leaves one
    /// subscription, even when a rebuild runs for the same axis. Clearing Controls first makes a
    /// rebuild replace the old editors instead of adding more.
    /// </summary>
    void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      // update UI to reflect axis type change
      if (_axis != null)
        _axis.TypeChanged -= Axis_TypeChanged;
      axis.TypeChanged -= Axis_TypeChanged;
      axis.TypeChanged += Axis_TypeChanged;
      _axis = axis;

      _styleFontEditor = new StyleFontEditor(ServiceProvider, axis.LabelStyle, this.Chart, true, true, true);

      _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.PaddingGroupLabel
      };
      _paddingEditor = new PaddingEditControl(ServiceProvider, axis.LabelStyle.Padding);
      
      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();
        this.Controls.Add(Stack(true, _styleFontEditor, _paddingEditorLabel, _paddingEditor));
        this.AutoScroll = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // clean up axis type event handler
      var axis = _axis;
      if (axis != null)
      {
        axis.TypeChanged -= Axis_TypeChanged;
      }

      base.Dispose(disposing);
    }

    void Axis_TypeChanged(object sender, EventArgs e)
    {
      // re-build UI to reflect new axis type
      this.InitializeComponent();
    }
    #endregion

    #region Properties
    /// <summary>
    /// Context id that identifies this page to the smart panel; it is the same value the labels
    /// general page returns.
    /// </summary>
    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartPlotLabelsGeneralContext; }
    }
    #endregion
  }
}
