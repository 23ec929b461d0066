/*
 * Shows a name editor, a type editor and a display editor for the overlay selected in the owning
 * list page. Unlike the config page, this editor set is fixed. A later selection change therefore
 * rebinds the existing editors to the new overlay instead of recreating them. Clearing the
 * selection removes the editors.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyGrid;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Represents a page of the smart panel which is responsible for handling Overlay Description.
	/// </summary>
	internal partial class ChartPlotOverlayGeneralPage : ChartPageBase
	{
		#region Constructor

		/// <summary>
		/// Editors are created here only if an overlay is already selected; otherwise the first
		/// non-null selection change creates them.
		/// </summary>
		public ChartPlotOverlayGeneralPage(DvChartDesigner designer, ChartPlotOverlaysListPage ownerList)
			: base(designer, "OverlayGeneral_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			if (_currentOverlay != null)
			{
				InitializeComponent();
				return;
			}
		}

		private void InitializeComponent()
		{
			_overlayType = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.DataFieldTypeLabel,
				_currentOverlay,
				_overlayTypePropertyName
				);
			_overlayDisplay = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.OverlayDisplayLabel,
				_currentOverlay,
				_overlayDisplayPropertyName
				);
			_overlayName = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				DvChartSmartPanel.ValueCaptionLabel,
				_currentOverlay,
				_overlayNamePropertyName
				);
			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_overlayName);
				Controls.Add(_overlayType);
				Controls.Add(_overlayDisplay);
			}
			_isInitialized = true;
		}

		/// <summary>
		/// After clearing, _isInitialized is false, so the next selection creates new editors
		/// instead of rebinding the removed ones.
		/// </summary>
		private void DiscardComponent()
		{
			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		#endregion Constructor

		#region Events

		/// <summary>
		/// There are three cases: create the editors on the first selection, rebind all three while
		/// initialized, and discard them when the selection becomes null; a null selection while
		/// uninitialized is ignored.
		/// </summary>
		private void OnSelectedOverlayChanged(object sender, System.EventArgs e)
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

		#endregion Events

		#region Properties / Public methods

		public override System.Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotOverlayGeneralContext;
			}
		}

		#endregion Properties / Public methods

	}
}
