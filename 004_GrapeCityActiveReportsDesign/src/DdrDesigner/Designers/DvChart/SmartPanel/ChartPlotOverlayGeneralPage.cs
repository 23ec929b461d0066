/*
 * Shows editors for the Type, Display and Name properties of whichever overlay the owning overlay
 * list page has selected. The page subscribes to the list's SelectedOverlayChanged event and keeps
 * its editors in one of two states, tracked by _isInitialized: built and bound to the current
 * overlay, or removed when nothing is selected. When the selection moves to another overlay, the
 * existing editors are rebound through ComponentProperty.Create rather than being rebuilt.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using static GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;
using static GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotOverlayGeneralPage : ChartPageBase
	{
		private const string _overlayTypePropertyName = "Type";
		private const string _overlayDisplayPropertyName = "Display";
		private const string _overlayNamePropertyName = "Name";

		private ChartPlotOverlaysListPage _ownerList;
		private TypedValueEditor _overlayType;
		private TypedValueEditor _overlayDisplay;
		private TypedValueEditor _overlayName;
		private OverlayDesigner _currentOverlay;
		/// <summary>
		/// True only while the three editors are in Controls; the selection handler uses it to
		/// choose between building, rebinding or removing them.
		/// </summary>
		private bool _isInitialized;

		public ChartPlotOverlayGeneralPage(
			DvChartDesigner chartDesigner, ChartPlotOverlaysListPage ownerList)
			: base(chartDesigner, "OverlayGeneral_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;

			// With no overlay at construction, no editors are built here; the first non-null
			// selection builds them through OnSelectedOverlayChanged.
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		private void InitializeComponent()
		{
			_overlayType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataFieldTypeLabel, _currentOverlay, _overlayTypePropertyName);
			_overlayDisplay = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, OverlayDisplayLabel, _currentOverlay, _overlayDisplayPropertyName);
			_overlayName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ValueCaptionLabel, _currentOverlay, _overlayNamePropertyName);

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_overlayName);
				Controls.Add(_overlayType);
				Controls.Add(_overlayDisplay);
			}

			_isInitialized = true;
		}

		/// <summary>
		/// Only removes the editors from Controls; the fields keep the old instances until
		/// InitializeComponent replaces them with new ones.
		/// </summary>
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
			// A null selection while uninitialized matches none of the branches, so nothing
			// happens.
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
			else if(_currentOverlay == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

		public override Guid UserContext => DvChartPlotOverlayGeneralContext;
	}
}
