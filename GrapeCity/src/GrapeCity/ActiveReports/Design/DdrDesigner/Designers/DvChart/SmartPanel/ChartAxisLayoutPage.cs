/*
 * Builds a smart panel page for the layout settings of the axis selected in the chart designer.
 * The constructor runs InitializeComponent once; it reads SelectedItem as an AxisDesigner, binds
 * each TypedValueEditor to an axis property by name through ComponentProperty.Create, and replaces
 * the page's Controls inside a SuspendLayoutTransaction.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartAxisLayoutPage : ChartPageBase
  {
    #region Data Members
    ChildPanelHeadingLabel _headingLabel;
    ControlGroupHeadingLabel _relativeSizeEditorLabel;
    /// <summary>
    /// Takes the whole axis designer rather than one named property.
    /// </summary>
    RelativeSizeEditor _relativeSizeEditor;
    ControlGroupHeadingLabel _positionGroupLabel;
    TypedValueEditor _axisOrigin;
    TypedValueEditor _axisPosition;
    TypedValueEditor _axisReversed;
    TypedValueEditor _axisOverlappingLabels;
    #endregion

    #region Constructors
    public ChartAxisLayoutPage(DvChartDesigner designer) : base(designer, "AxisLayout_Panel")
    {
      // The base constructor has already run here, so ChartDesigner and ServiceProvider are ready
      // for InitializeComponent.
      InitializeComponent();
    }
    #endregion

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// Editors are added in display order: heading, overlapping labels, the size group, then the
    /// position group with reversed, origin and position. This page does not listen for axis type
    /// changes, so it keeps the editors built at creation.
    /// </summary>
    void InitializeComponent()
    {
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;

      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

      var axisOverlappingLabelsProperty = ComponentProperty.Create(axis, "OverlappingLabels");
      _axisOverlappingLabels = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlappingLabelsModeLabel, axisOverlappingLabelsProperty);

      _positionGroupLabel = new ControlGroupHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.PositionGroupLabel
      };

      _relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
      {
        Text = DvChartSmartPanel.SizeLabel
      };
      _relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, axis);

      var axisOriginProperty = ComponentProperty.Create(axis, "Origin");
      _axisOrigin = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OriginLabel, axisOriginProperty);

      var axisPositionProperty = ComponentProperty.Create(axis, "Position");
      _axisPosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, axisPositionProperty);

      var axisReversedProperty = ComponentProperty.Create(axis, "Reversed");
      _axisReversed = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ReversedLabel, axisReversedProperty);

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        _headingLabel.Text = DvChartSmartPanel.LayoutPageHeading;
        this.Controls.Add(_headingLabel);

        this.Controls.Add(_axisOverlappingLabels);

        this.Controls.Add(_relativeSizeEditorLabel);
        this.Controls.Add(_relativeSizeEditor);

        this.Controls.Add(_positionGroupLabel);
        this.Controls.Add(_axisReversed);
        this.Controls.Add(_axisOrigin);
        this.Controls.Add(_axisPosition);
      }
    }
    #endregion

    #region Properties
    public override Guid UserContext
    {
      // The two label pages both return the plot labels context, but this page returns its own
      // axis layout context.
      get { return SmartPanelContexts.DvChartAxisLayoutContext; }
    }
    #endregion
  }
}
