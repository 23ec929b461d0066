/*
 * Builds a smart panel page for the line of the axis selected in the chart designer.
 * InitializeComponent runs once from the constructor, binds each TypedValueEditor to a property by
 * name through ComponentProperty.Create, and replaces the page's Controls inside a
 * SuspendLayoutTransaction.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartAxisLinePage : ChartPageBase
  {
    #region Data Members
    /// <summary>
    /// Its text is assigned only when it is added to Controls, not when it is created.
    /// </summary>
    ChildPanelHeadingLabel _headingLabel;
    ControlGroupHeadingLabel _appearanceGroupLabel;
    TypedValueEditor _axisLineColor;
    /// <summary>
    /// This editor is bound to the line style's Width property.
    /// </summary>
    TypedValueEditor _axisLineWeight;
    TypedValueEditor _axisLineStyle;
    TypedValueEditor _axisLineVisible;
    #endregion

    #region Constructors
    public ChartAxisLinePage(DvChartDesigner designer) : base(designer, "AxisLine_Panel")
    {
      InitializeComponent();
    }
    #endregion

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// Color, width and style are bound to axis.LineStyle, while the show-line check box is bound
    /// to the axis AxisLine property. The check box sits above the appearance group.
    /// </summary>
    void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

      _appearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.AppearanceGroupLabel
      };

      var axisLineColorProperty = ComponentProperty.Create(axis.LineStyle, "Color");
      _axisLineColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ColorLabel, axisLineColorProperty);

      var axisLineWidthProperty = ComponentProperty.Create(axis.LineStyle, "Width");
      _axisLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, axisLineWidthProperty);

      var axisLineStyleProperty = ComponentProperty.Create(axis.LineStyle, "Style");
      _axisLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.StyleLabel, axisLineStyleProperty);

      var axisLineVisibleProperty = ComponentProperty.Create(axis, "AxisLine");
      _axisLineVisible = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ShowLineCheckLabel, axisLineVisibleProperty);  

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        _headingLabel.Text = DvChartSmartPanel.LinePageHeading;
        this.Controls.Add(_headingLabel);

        this.Controls.Add(_axisLineVisible);
        
        this.Controls.Add(_appearanceGroupLabel);
        this.Controls.Add(_axisLineColor);
        this.Controls.Add(_axisLineWeight);
        this.Controls.Add(_axisLineStyle);
      }
    }
    #endregion

    #region Properties
    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartAxisLineContext; }
    }        
    #endregion
  }
}
