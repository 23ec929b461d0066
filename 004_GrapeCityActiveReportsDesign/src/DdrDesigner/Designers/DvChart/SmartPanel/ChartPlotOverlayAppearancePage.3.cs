/*
 * Shows the border line editor and, when the overlay has a background color, a fill editor for the
 * overlay selected in the owning overlays list. The constructor subscribes to the list's
 * SelectedOverlayChanged event and reads the list's current selection, and editors are built only
 * once an overlay exists. Selection changes and visibility changes rebuild the editors.
 * _isInitialized records whether the controls reflect an overlay, so a cleared selection empties
 * the page and resets the flag.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner;
using StyleBackgroundFillEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleBackgroundFillEditor;
using DesignerResources = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotOverlayAppearancePage : ChartPageBase
    {
        public ChartPlotOverlayAppearancePage(ChartDesigner designer, ChartPlotOverlaysListPage list): base(designer, "OverlayAppearance_Panel")
        {
            _ownerList = list;
            _ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;

            // Reads the selection at construction time so the page is populated at once when the
            // list already has an overlay; later changes arrive through the event.
            _currentOverlay = list.SelectedOverlay;
            this.VisibleChanged += OnVisibleChanged;

            if (_currentOverlay != null)
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Rebuilds on every visibility change, including when the page is hidden, provided an
        /// overlay is selected at that moment.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_currentOverlay != null)
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Creates new editor instances on each call instead of rebinding old ones, then swaps them
        /// in under a suspended layout so the page lays out once. The fill editor is created only
        /// when the BackgroundColor value is non-null, and it is added only when the overlay
        /// exposes a BackgroundColor property.
        /// </summary>
        private void InitializeComponent()
        {
            //Line
            _styleBorderEditor = new LineStyleEditor(ServiceProvider, _currentOverlay.LineStyle, DesignerResources.BorderGroupLabel);

            //Fill
            if (_currentOverlay.BackgroundColor != null)
            {
                _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, _currentOverlay.BackgroundColor, Chart, true, false);
            }
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_styleBorderEditor);

                if (_currentOverlay?.GetProperties().Find("BackgroundColor", true) != null)
                {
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

        /// <summary>
        /// Both non-null branches rebuild, which binds new editors to the newly selected overlay's
        /// LineStyle and BackgroundColor; a null selection clears the page only if it had been
        /// populated.
        /// </summary>
        private void OnSelectedOverlayChanged(object sender, EventArgs e)
        {
            _currentOverlay = _ownerList.SelectedOverlay;

            if (_currentOverlay != null && _isInitialized == false)
            {
                InitializeComponent();
            }
            else if (_currentOverlay != null && _isInitialized)
            {
                InitializeComponent();
            }
            else if(_currentOverlay == null && _isInitialized)
            {
                DiscardComponent();
            }
        }
        public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayAppearanceContext;
    }
}
