/*
 * Shows a border editor and, when the overlay has a background fill, a fill editor for the overlay
 * selected in the owning list page. The editors are rebuilt when that selection changes or when
 * this page's visibility changes. They are removed when the selection becomes null. _isInitialized
 * records whether editors are currently present.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartPlotOverlayAppearancePage : ChartPageBase
  {
    private LineStyleEditor _styleBorderEditor;
    private StyleBackgroundFillEditor _styleFillEditor;
    private ChartPlotOverlaysListPage _ownerList;
    private OverlayDesigner _currentOverlay;
    private bool _isInitialized;
    public ChartPlotOverlayAppearancePage(DvChartDesigner chartDesigner, ChartPlotOverlaysListPage ownerList)
      : base(chartDesigner, "OverlayAppearance_Panel")
    {
      _ownerList = ownerList;
      _ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
      _currentOverlay = ownerList.SelectedOverlay;

      VisibleChanged += OnVisibleChanged;
      // Editors are built only when an overlay is selected, since InitializeComponent reads the
      // overlay's properties without null checks.
      if (_currentOverlay != null) InitializeComponent();
    }

    private void OnVisibleChanged(object sender, EventArgs e)
    {
      // The editors are rebuilt on every visibility change, including when the page is hidden, as
      // long as an overlay is selected.
      if (_currentOverlay != null) InitializeComponent();
    }

    private void InitializeComponent()
    {
      _styleBorderEditor = new LineStyleEditor(ServiceProvider, _currentOverlay.LineStyle, GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel.BorderGroupLabel);

      if (_currentOverlay.BackgroundColor != null)
        _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, _currentOverlay.BackgroundColor, Chart, true, false);
      using (new SuspendLayoutTransaction(this, true)) {
        Controls.Clear();
        Controls.Add(_styleBorderEditor);
        // There is no way to disable _styleFillEditor for overlays that do not have BackgroundColor property
        // (StripLine, ConstantLine, ScaleBreak), so disable it through visibility.
        if(_currentOverlay.BackgroundColor != null && (_currentOverlay as ItemDesignerBase)?.GetProperties().Find("BackgroundColor", true) != null) {
          Controls.Add(_styleFillEditor);
        }
      }
      _isInitialized = true;
    }

    private void DiscardComponent()
    {
      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Clear();
      }
      _isInitialized = false;
    }
    private void OnSelectedOverlayChanged(object sender, EventArgs e)
    {
      _currentOverlay = _ownerList.SelectedOverlay;
      // Any non-null selection rebuilds the editors whether or not they already exist. A null
      // selection clears existing editors, and does nothing if there are none.
      if (_currentOverlay != null && !_isInitialized)
      {
        InitializeComponent();
      }
      else if (_currentOverlay != null && _isInitialized)
      {
        InitializeComponent();
      }
      else if (_currentOverlay == null && _isInitialized)
      {
        DiscardComponent();
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayAppearanceContext;
  }
}
