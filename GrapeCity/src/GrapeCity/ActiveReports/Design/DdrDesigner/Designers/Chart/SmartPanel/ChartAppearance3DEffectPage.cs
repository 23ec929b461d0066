/*
 * Edits a chart's 3D settings from a smart-panel page. The four track bars and the shading and
 * clustered editors each receive a ComponentProperty for their ThreeDProperties member. The three
 * checkboxes are written back by OnCheckedChanged, which maps each bool to the model's enum or
 * bool value and then notifies the component change service. The _isInitialized flag makes the
 * event handlers, OnLayout and OnVisibleChanged do nothing until InitializeComponent has finished.
 * UpdateUI ties the enabled state of every dependent control to the Use3D checkbox.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  /// <summary>
  /// Smart-panel page editing the chart's ThreeDProperties; every control except the heading is
  /// enabled only while 3D display is on.
  /// </summary>
  internal class ChartAppearance3DEffectPage : ChartPageBase
  {
    private ChildPanelHeadingLabel _headingLabel;
    private CheckBoxEx _checkBoxUse3D;
    private TrackBarEditor _trackBarHRotation;
    private TrackBarEditor _trackBarVRotation;
    private TrackBarEditor _trackBarWallThickness;
    private TrackBarEditor _trackBarPerspective;
    private CheckBoxEx _checkBoxOrthographic;
    private TypedValueEditor _typedValueShading;
    private TypedValueEditor _typedValueClustered;
    private CheckBoxEx _checkBoxBarsAsCylinders;
    private ButtonEx _buttonDefaults;
    private ComponentProperty _componentPropertyOrthographic;
    private ComponentProperty _componentPropertyBarsAsCylinders;
    private ComponentProperty _componentPropertyUse3D;
    /// <summary>
    /// False until the end of InitializeComponent; while it is false, OnCheckedChanged,
    /// OnDefaultsButtonClick, OnLayout and OnVisibleChanged return at once.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// The component properties must exist before InitializeComponent, because setting the
    /// checkboxes there raises CheckedChanged; UpdateUI then syncs enabled states with the initial
    /// Use3D value.
    /// </summary>
    public ChartAppearance3DEffectPage(ChartDesigner chartDesigner) : base(chartDesigner, "3DEffect_Panel")
    {
      _componentPropertyOrthographic = ComponentProperty.Create(Chart.ThreeDProperties, "ProjectionMode");
      _componentPropertyBarsAsCylinders = ComponentProperty.Create(Chart.ThreeDProperties, "DrawingStyle");
      _componentPropertyUse3D = ComponentProperty.Create(Chart.ThreeDProperties, "Enabled");
      InitializeComponent();
      UpdateUI();
    }
    /// <summary>
    /// The rotation bars span -90 to 90. Wall thickness and perspective span 0 to 100, and their
    /// format appends the current UI culture's percent symbol, so under en-US the value 30 reads
    /// "30%". Use3D is set before its handler is attached, but the Orthographic and BarsAsCylinders
    /// handlers are attached before their Checked values are set. That handler call returns early
    /// because _isInitialized is still false. Controls are added in display order inside a layout
    /// suspension.
    /// </summary>
    private void InitializeComponent()
    {
      _isInitialized = false;
      _headingLabel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(ServiceProvider);
      _checkBoxUse3D = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(ServiceProvider);
      _trackBarHRotation = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarEditor(ServiceProvider, Chart,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectHorizontalRotationLabel,
        ComponentProperty.Create(Chart.ThreeDProperties, "Inclination"),
        new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarInfo(-90, 90, 20, 5, "{0}"));
      _trackBarVRotation = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarEditor(ServiceProvider, Chart,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectVerticalRotationLabel,
        ComponentProperty.Create(Chart.ThreeDProperties, "Rotation"),
        new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarInfo(-90, 90, 20, 5, "{0}"));
      _trackBarWallThickness = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarEditor(ServiceProvider, Chart,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectWallThicknessLabel,
        ComponentProperty.Create(Chart.ThreeDProperties, "WallThickness"),
        new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarInfo(0, 100, 0, 10, "{0}" + CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol));
      _trackBarPerspective = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarEditor(ServiceProvider, Chart,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectPerspectiveLabel,
        ComponentProperty.Create(Chart.ThreeDProperties, "Perspective"),
        new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TrackBarInfo(0, 100, 0, 10, "{0}" + CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol));
      _checkBoxOrthographic = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(ServiceProvider);
      ComponentProperty comp = ComponentProperty.Create(Chart.ThreeDProperties, "Shading");
      comp.AddComponentUpdateNotification(Chart, Properties.GetPropertyDescriptor("ThreeDProperties"));
      _typedValueShading = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectShadingLabel, comp);
      comp = ComponentProperty.Create(Chart.ThreeDProperties, "Clustered");
      comp.AddComponentUpdateNotification(Chart, Properties.GetPropertyDescriptor("ThreeDProperties"));
      _typedValueClustered = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
        ChartAppearanceSmartPanel.ChartAppearance3DEffectClusteredLabel, comp);
      _checkBoxBarsAsCylinders = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx(ServiceProvider);
      _buttonDefaults = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonEx(ServiceProvider, null);
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this)) {
        Controls.Clear();
        _headingLabel.Text = ChartAppearanceSmartPanel.Appearance3DEffectTitle;
        _checkBoxUse3D.Text = ChartAppearanceSmartPanel.ChartAppearance3DEffectDisplayIn3DLabel;
        this._checkBoxUse3D.Checked = this.Chart.ThreeDProperties.Enabled;
        this._checkBoxUse3D.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);

        this._checkBoxOrthographic.Text = ChartAppearanceSmartPanel.ChartAppearance3DEffectOrthogrpahicLabel;
        this._checkBoxOrthographic.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
        _checkBoxOrthographic.Checked = (this.Chart.ThreeDProperties.ProjectionMode == GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesProjectionMode.Orthographic);
        
        this._checkBoxBarsAsCylinders.Text = ChartAppearanceSmartPanel.ChartAppearance3DEffectBarsAsCylindersLabel;
        this._checkBoxBarsAsCylinders.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
        _checkBoxBarsAsCylinders.Checked = (this.Chart.ThreeDProperties.DrawingStyle == GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesDrawingStyle.Cylinder);

        this._buttonDefaults.Text = ChartAppearanceSmartPanel.ChartAppearance3DEfffectDefaultsLabel;
        this._buttonDefaults.Click += new System.EventHandler(this.OnDefaultsButtonClick);
        this._buttonDefaults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

        Controls.Add(_headingLabel);
        Controls.Add(_checkBoxUse3D);
        Controls.Add(_trackBarHRotation);
        Controls.Add(_trackBarVRotation);
        Controls.Add(_trackBarWallThickness);
        Controls.Add(_trackBarPerspective);
        Controls.Add(_typedValueShading);
        Controls.Add(_checkBoxOrthographic);
        Controls.Add(_typedValueClustered);
        Controls.Add(_checkBoxBarsAsCylinders);
        Controls.Add(_buttonDefaults);
      }
      _isInitialized = true;
    }

    /// <summary>
    /// Re-reads Enabled from the designer's ThreeDProperties so the checkbox reflects changes made
    /// elsewhere; non-bool values leave it unchanged.
    /// </summary>
    private void SetInitialUsed3D()
    {
      // The lookup goes through the designer's property collection by name; a missing entry or one
      // of another type gives null, and the checkbox is left as it is.
      DesignThreeDProperties tdp = Properties["ThreeDProperties"] as DesignThreeDProperties;
      if (tdp != null)
      {
        object val = tdp.GetValue("Enabled");
        if (val is bool)
        {
          // A changed value raises CheckedChanged, and because the page is already initialized,
          // OnCheckedChanged writes the value back, runs UpdateUI and raises a component change.
          _checkBoxUse3D.Checked = (bool)val;
        }
      }
    }

    /// <summary>
    /// Resets every 3D setting to fixed defaults; Use3D is set last, so UpdateUI runs after the
    /// other values are written.
    /// </summary>
    private void OnDefaultsButtonClick(object sender, System.EventArgs e)
    {
      // Events raised before construction finishes are ignored so the model is not rewritten with
      // initial control values.
      if (!_isInitialized)
        return;

      // Each track bar resets through its own default; the remaining controls get fixed values
      // below.
      _trackBarHRotation.SetToDefaultValue();
      _trackBarVRotation.SetToDefaultValue();
      _trackBarWallThickness.SetToDefaultValue();
      _trackBarPerspective.SetToDefaultValue();
      // Each assignment that changes Checked goes through OnCheckedChanged, so each one writes the
      // model and raises its own change notification.
      _checkBoxOrthographic.Checked = true;
      _typedValueShading.Value = GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesShading.Real;
      _typedValueClustered.Value = false;
      _checkBoxBarsAsCylinders.Checked = false;
      _checkBoxUse3D.Checked = true;
    }
    /// <summary>
    /// The heading and the Use3D checkbox are not touched, so 3D can always be switched back on.
    /// Called from the constructor and after every Use3D write.
    /// </summary>
    private void UpdateUI()
    {
      bool enabled = _checkBoxUse3D.Checked;
      _trackBarHRotation.Enabled = enabled;
      _trackBarVRotation.Enabled = enabled;
      _trackBarWallThickness.Enabled = enabled;
      _trackBarPerspective.Enabled = enabled;
      _checkBoxOrthographic.Enabled = enabled;
      _typedValueShading.Enabled = enabled;
      _typedValueClustered.Enabled = enabled;
      _checkBoxBarsAsCylinders.Enabled = enabled;
      _buttonDefaults.Enabled = enabled;
    }
    /// <summary>
    /// Sizes the Defaults button to its measured text plus the button padding, then pins it to the
    /// bottom-right corner of the page.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      if (!_isInitialized)
        return;

      using (Graphics graphics = this.CreateGraphics())
      {
        // The width limit of ClientSize.Width lets long text wrap. For example, a measurement of
        // 60.4 by 15.2 with a padding of 8 gives a button 68 by 23, since Convert.ToInt32 rounds
        // to the nearest integer.
        SizeF glyphSize = graphics.MeasureString(_buttonDefaults.Text, _buttonDefaults.Font, this.ClientSize.Width);
        // The double cast compiles against any ControlInfo type, but it throws
        // InvalidCastException at run time if the object is not a ButtonInfo.
        int buttonPadding = ((GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.ButtonInfo)(object)_buttonDefaults.ControlInfo).ButtonTextPadding;
        _buttonDefaults.Size = new System.Drawing.Size(System.Convert.ToInt32(glyphSize.Width) + buttonPadding, System.Convert.ToInt32(glyphSize.Height) + buttonPadding);
      }
      // With a 300 by 200 client area and a 68 by 23 button, the button's top-left corner lands at
      // (232, 177).
      var buttonLeft = this.ClientSize.Width - _buttonDefaults.Width;
      var buttonTop = this.ClientSize.Height - _buttonDefaults.Height;
      // Only the location is applied; the size was set just above.
      _buttonDefaults.SetBounds(buttonLeft, buttonTop, 0, 0, System.Windows.Forms.BoundsSpecified.Location);
    }
    protected override void OnVisibleChanged(System.EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (!_isInitialized)
        return;

      // Refreshes the Use3D checkbox each time the page is shown.
      if (Visible)
      {
        SetInitialUsed3D();
      }
    }
    /// <summary>
    /// Writes the changed checkbox back to ThreeDProperties; the finally blocks notify the change
    /// service even if SetValue throws.
    /// </summary>
    private void OnCheckedChanged(object sender, System.EventArgs e)
    {
      if (!_isInitialized)
        return;

      // The three checks are independent, and a sender can match at most one of them.
      if (sender == _checkBoxUse3D)
      {
        try
        {
          _componentPropertyUse3D.SetValue(_checkBoxUse3D.Checked);
        }
        finally
        {
          // Toggling Use3D enables or disables the dependent controls before the change
          // notification.
          UpdateUI();
          // Passing null for the member and both values reports a change to the chart as a whole
          // rather than to one named property.
          RaiseComponentChanged();
        }
      }
      if (sender == _checkBoxOrthographic)
      {
        try
        {
          // Unchecked maps to Perspective projection, not to a default value.
          if (_checkBoxOrthographic.Checked)
            _componentPropertyOrthographic.SetValue(GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesProjectionMode.Orthographic);
          else
            _componentPropertyOrthographic.SetValue(GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesProjectionMode.Perspective);
        }
        finally
        {
          RaiseComponentChanged();
        }
      }
      if (sender == _checkBoxBarsAsCylinders)
      {
        try
        {
          // Unchecked maps to the Cube drawing style.
          if (_checkBoxBarsAsCylinders.Checked)
            _componentPropertyBarsAsCylinders.SetValue(GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesDrawingStyle.Cylinder);
          else
            _componentPropertyBarsAsCylinders.SetValue(GrapeCity.ActiveReports.PageReportModel.ThreeDPropertiesDrawingStyle.Cube);
        }
        finally
        {
          RaiseComponentChanged();
        }
      }
    }
    /// <summary>
    /// Notifies the designer's component change service so the chart is marked modified; it returns
    /// silently when the chart, its site or the service is absent.
    /// </summary>
    private void RaiseComponentChanged()
    {
      if (Chart == null)
        return;

      if (Chart.Site == null)
        return;

      IComponentChangeService svc = Chart.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
      if (svc == null)
        return;

      svc.OnComponentChanged(Chart, null, null, null);
    }

    /// <summary>
    /// Selects the smart-panel context GUID for the 3D effect page.
    /// </summary>
    public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartAppearanceSP3DEffectContext;
  }
}
