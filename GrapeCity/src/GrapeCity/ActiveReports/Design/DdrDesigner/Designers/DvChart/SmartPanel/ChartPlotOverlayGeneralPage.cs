/*
 * Shows name, type and display editors for the overlay selected in the owning list page. The
 * editors are created the first time an overlay is selected. Afterwards they are rebound to each
 * new selection's properties instead of being recreated. Clearing the selection removes them and
 * resets the flag, so the next selection creates them again.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlayGeneralPage : ChartPageBase
	{
		/// <summary>
		/// Overlay property names the three editors bind to, used both when creating the editors
		/// and when rebinding them.
		/// </summary>
		private const string _overlayTypePropertyName = "Type";
		private const string _overlayDisplayPropertyName = "Display";
		private const string _overlayNamePropertyName = "Name";

		private ChartPlotOverlaysListPage _ownerList;

		private TypedValueEditor _overlayType;
		private TypedValueEditor _overlayDisplay;
		private TypedValueEditor _overlayName;

		private OverlayDesigner _currentOverlay;

		private bool _isInitialized;

		public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayGeneralContext;

		/// <summary>
		/// Builds the editors immediately only if the list already has a selection; otherwise it
		/// waits for the first SelectedOverlayChanged.
		/// </summary>
		public ChartPlotOverlayGeneralPage(DvChartDesigner designer, ChartPlotOverlaysListPage ownerList) : base(designer, "OverlayGeneral_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		/// <summary>
		/// Controls are added in name, type, display order, and the fields keep the editors so
		/// later selections can rebind them without rebuilding the page.
		/// </summary>
		private void InitializeComponent()
		{
			_overlayType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldTypeLabel, _currentOverlay, _overlayTypePropertyName);
			_overlayDisplay = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlayDisplayLabel, _currentOverlay, _overlayDisplayPropertyName);
			_overlayName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, _currentOverlay, _overlayNamePropertyName);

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
		/// While editors exist, a new overlay only swaps each editor's ComponentProperty, so the
		/// same controls stay on screen.
		/// </summary>
		private void OnSelectedOverlayChanged(object sendoer, EventArgs e)
		{
			_currentOverlay = _ownerList.SelectedOverlay;
			if (_currentOverlay != null && !_isInitialized)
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
	}
}
