/*
 * Edits the name, type and display setting of the overlay selected in the owning overlays list.
 * The three editors are built once. On later selection changes they are rebound to the new overlay
 * by assigning fresh ComponentProperty objects, so the same controls stay on the page. A null
 * selection clears the controls and resets _isInitialized, and the next non-null selection builds
 * the editors again.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner;
using DesignerResources = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotOverlayGeneralPage : ChartPageBase
    {
        public ChartPlotOverlayGeneralPage(ChartDesigner designer, ChartPlotOverlaysListPage list) : base(designer, "OverlayGeneral_Panel")
        {
            _ownerList = list;
            _ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;

            _currentOverlay = list.SelectedOverlay;

            if (_currentOverlay != null)
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// Editors bind through the property-name fields; the Controls.Add order puts the name
        /// editor first even though it is created last.
        /// </summary>
        private void InitializeComponent()
        {
            _overlayType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DesignerResources.DataFieldTypeLabel, _currentOverlay, _overlayTypePropertyName);
            _overlayDisplay = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DesignerResources.OverlayDisplayLabel, _currentOverlay, _overlayDisplayPropertyName);
            _overlayName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DesignerResources.DataFieldValueNameLabel, _currentOverlay, _overlayNamePropertyName);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_overlayName);
                Controls.Add(_overlayType);
                Controls.Add(_overlayDisplay);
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
        /// Rebinding runs only when _isInitialized is true, the only state in which the three
        /// editor fields hold controls that are on the page.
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
                _overlayType.ComponentProperty = ComponentProperty.Create(_currentOverlay, _overlayTypePropertyName);
                _overlayDisplay.ComponentProperty = ComponentProperty.Create(_currentOverlay, _overlayDisplayPropertyName);
                _overlayName.ComponentProperty = ComponentProperty.Create(_currentOverlay, _overlayNamePropertyName);
            }
            else if (_currentOverlay == null && _isInitialized)
            {
                DiscardComponent();
            }
        }
        public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayGeneralContext;
    }

}
