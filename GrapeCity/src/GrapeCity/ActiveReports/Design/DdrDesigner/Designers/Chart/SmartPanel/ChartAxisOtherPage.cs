/*
 * Builds the "other" axis settings page, with editors for the axis's cross-at point, side margins,
 * interlaced strips and reversal, plus a reference-line group on the Y axis. The reference line's
 * Value and LegendLabel are edited through a private IComponent wrapper that writes to the model
 * and reports the chart as changed, while its border style goes through a StyleDesigner.
 * OnSelectedAxisChanged rebinds every editor to the newly selected axis. The three reference-line
 * helpers return at once when IsXAxis is true, so that group is never created, added or rebound on
 * the X axis.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal class ChartAxisOtherPage : ChartAxisPageBase
  {
    private TypedValueEditor _typedValueCrossAt;
    private TypedValueEditor _typedValueSideMargins;
    private TypedValueEditor _typedValueInterlaced;
    private TypedValueEditor _typedValueReversed;
    private ChildPanelHeadingLabel _headingLabel;
    private ControlGroupHeadingLabel _referenceLineLabel;
    private StyleBorderEditor _referenceLineStyleEditor;
    private TypedValueEditor _referenceLineValue;
    private TypedValueEditor _referenceLineLegendLabel;
    private int _supressUIUpdates;

    public ChartAxisOtherPage(ChartDesigner chartDesigner) : this(chartDesigner, false) { }

    public ChartAxisOtherPage(ChartDesigner chartDesigner, bool isXAxis)
      : base(chartDesigner, isXAxis, "Other_Panel")
    {
      InitializeComponent();
    }

    /// <summary>
    /// Reference-line controls are created before the Controls.Add sequence so that
    /// AddReferenceLineControls can append them after the reversed-axis editor, which keeps the
    /// group last.
    /// </summary>
    private void InitializeComponent()
    {
      _typedValueCrossAt = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherCrossAtLabel, SelectedAxis, "CrossAt");
      _typedValueSideMargins = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherSideMarginsLabel, SelectedAxis, "Margin");
      _typedValueInterlaced = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherInterlacedStripsLabel, SelectedAxis, "Interlaced");
      _typedValueReversed = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ChartAxesSmartPanel.ChartAxisOtherReversedLabel, SelectedAxis, "Reverse");
      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        _headingLabel.Text = ChartAxesSmartPanel.AxisOtherTitle;
        CreateReferenceLineControls();
        Controls.Add(_headingLabel);
        Controls.Add(_typedValueCrossAt);
        Controls.Add(_typedValueSideMargins);
        Controls.Add(_typedValueInterlaced);
        Controls.Add(_typedValueReversed);
        AddReferenceLineControls();
      }
    }

    #region ISmartPanel contract
    public override Guid UserContext => IsXAxis
      ? GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartXAxisSPOtherContext
      : GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartYAxisSPOtherContext;
    #endregion

    #region SelectedAxisChange
    protected override void OnSelectedAxisChanged()
    {
      _typedValueCrossAt.ComponentProperty = ComponentProperty.Create(SelectedAxis, "CrossAt");
      _typedValueSideMargins.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Margin");
      _typedValueInterlaced.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Interlaced");
      _typedValueReversed.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Reverse");
      UpdateReferenceLineControls();
    }
    #endregion SelectedAxisChange
    #region Reference Line
    /// <summary>
    /// On the X axis this returns early and the four reference-line fields stay null, which is why
    /// the add and update helpers make the same IsXAxis check.
    /// </summary>
    private void CreateReferenceLineControls()
    {
      if (IsXAxis)
        return;
      var wrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);
      _referenceLineLabel = new ControlGroupHeadingLabel(ServiceProvider);
      _referenceLineLabel.Text = ChartAxesSmartPanel.ChartAxisOtherReferenceLineLabel;
      _referenceLineValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherReferenceLineValueLabel, wrapper, "Value");
      _referenceLineValue.Indentions = 1;
      var styleDesigner = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart) { Site = Chart.Site };
      _referenceLineStyleEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart, true, ChartAxesSmartPanel.ChartAxisOtherLineBorderLabel);
      _referenceLineStyleEditor.Indentions = 1;
      _referenceLineLegendLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisOtherReferenceLineLegendLabel, wrapper, "LegendLabel");
      _referenceLineLegendLabel.Indentions = 1;
    }

    private void AddReferenceLineControls()
    {
      if (IsXAxis)
        return;
      Controls.Add(_referenceLineLabel);
      Controls.Add(_referenceLineValue);
      Controls.Add(_referenceLineStyleEditor);
      Controls.Add(_referenceLineLegendLabel);
    }

    /// <summary>
    /// Builds a new wrapper and StyleDesigner for the newly selected axis's reference line and
    /// points the value, legend and border editors at them.
    /// </summary>
    private void UpdateReferenceLineControls()
    {
      if (IsXAxis)
        return;
      var wrapper = new ReferenceLineWrapper(Chart, SelectedAxis.ReferenceLine);
      _referenceLineValue.ComponentProperty = ComponentProperty.Create(wrapper, "Value");
      _referenceLineLegendLabel.ComponentProperty = ComponentProperty.Create(wrapper, "LegendLabel");
      var styleDesigner = new StyleDesigner(SelectedAxis.ReferenceLine.Style, Chart) { Site = Chart.Site };
      _referenceLineStyleEditor.RebindStyle(styleDesigner);
    }

    /// <summary>
    /// Presents a ReferenceLine as a component whose Value and LegendLabel properties the
    /// TypedValueEditors can bind to by name, and routes each change through the owner chart's
    /// site.
    /// </summary>
    private sealed class ReferenceLineWrapper : IComponent
    {
      private readonly ReferenceLine _realReferenceLine;
      private readonly ReportItem _owner;

      public ReferenceLineWrapper(ReportItem owner, ReferenceLine referenceLine)
      {
        _owner = owner;
        _realReferenceLine = referenceLine;
      }

      [TypeConverter(typeof(Tools.StringExpressionInfoConverter))]
      [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
      {
        get
        {
          return _realReferenceLine.Value;
        }
        set
        {
          // Assigning a value that is not != the current one does nothing, so no change
          // notification is raised.
          if (_realReferenceLine.Value != value)
          {
            _realReferenceLine.Value = value;
            RaiseComponentChanged();
          }
        }
      }

      public string LegendLabel
      {
        get
        {
          return _realReferenceLine.LegendLabel;
        }
        set
        {
          if (_realReferenceLine.LegendLabel != value)
          {
            _realReferenceLine.LegendLabel = value;
            RaiseComponentChanged();
          }
        }
      }

      /// <summary>
      /// Calls OnComponentChanged with the owner as the component and no member or values, so the
      /// chart as a whole is reported as changed; with no owner, no site or no such service,
      /// nothing happens.
      /// </summary>
      private void RaiseComponentChanged()
      {
        if (_owner != null && _owner.Site != null)
        {
          (_owner.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService))
            as System.ComponentModel.Design.IComponentChangeService)?.OnComponentChanged(_owner, null, null, null);
        }
      }

      /// <summary>
      /// Site is read from the owner, so the wrapper shares the chart's site, and assigning it
      /// throws NotSupportedException.
      /// </summary>
      public ISite Site
      {
        get => _owner.Site;
        set => throw new NotSupportedException();
      }

      public event EventHandler Disposed;
      /// <summary>
      /// Dispose only raises Disposed, since the wrapper holds nothing else to release.
      /// </summary>
      public void Dispose()
      {
        OnDisposed();
      }

      private void OnDisposed()
      {
        if (Disposed != null)
        {
          Disposed(this, EventArgs.Empty);
        }
      }
    }
    #endregion
  }
}
