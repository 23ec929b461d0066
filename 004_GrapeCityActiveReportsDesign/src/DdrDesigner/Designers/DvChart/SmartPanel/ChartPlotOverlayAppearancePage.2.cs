/*
 * Builds a smart-panel page with border and background fill editors for the overlay currently
 * selected in an owning list page. The page listens to the list's SelectedOverlayChanged event and
 * to its own VisibleChanged event, and rebuilds its editors from whichever overlay is selected.
 * When the selection becomes null, the editors are removed. _isInitialized records whether the
 * editors are currently shown.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Overlay Appearance page inTabbed SmartPanel in DataVisualization Chart Designer.
	/// </summary>
	internal class ChartPlotOverlayAppearancePage : ChartPageBase
	{
		#region Fields

		private ChartPlotOverlaysListPage _ownerList;
		private LineStyleEditor _styleBorderEditor;
		private StyleBackgroundFillEditor _styleFillEditor;
		private ItemDesignerBase _currentOverlay;
		private bool _isInitialized = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Overlay Appearance page inTabbed SmartPanel in DataVisualization Chart Designer.
		/// </summary>
		/// <param name="dvChartDesigner">The Chart designer.</param>
		public ChartPlotOverlayAppearancePage(DvChartDesigner dvChartDesigner, ChartPlotOverlaysListPage ownerList) : 
			base(dvChartDesigner, "OverlayAppearance_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			VisibleChanged += OnVisibleChanged;
			if (_currentOverlay != null)
				InitializeComponent();
		}
		#endregion

		/// <summary>
		/// This runs on both show and hide. Whenever an overlay is selected, it replaces the
		/// existing editors with new instances.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (_currentOverlay != null)
				InitializeComponent();
		}

		/// <summary>
		/// The caller must ensure _currentOverlay is not null. The fill editor is built only when
		/// the overlay has a BackgroundColor value.
		/// </summary>
		private void InitializeComponent()
		{
			_styleBorderEditor = new LineStyleEditor(ServiceProvider, _currentOverlay.LineStyle, DvChartSmartPanel.BorderGroupLabel);
			if (_currentOverlay.BackgroundColor != null)
			{
				_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, _currentOverlay.BackgroundColor, Chart, true, false);
			}

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				this.Controls.Add(_styleBorderEditor);
				if (_currentOverlay != null && _currentOverlay.GetProperties().Find("BackgroundColor", true) != null)
					this.Controls.Add(_styleFillEditor);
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
		/// Any non-null selection rebuilds the editors. A null selection clears them only if they
		/// were shown; otherwise nothing happens.
		/// </summary>
		private void OnSelectedOverlayChanged(object sender, EventArgs e)
		{
			_currentOverlay = _ownerList.SelectedOverlay;
			if (_currentOverlay != null && _isInitialized != true)
			{
				InitializeComponent();
				return;
			}
			if (_currentOverlay != null && _isInitialized == true)
			{
				InitializeComponent();
				return;
			}
			if (_currentOverlay == null && _isInitialized == true)
			{
				DiscardComponent();
				return;
			}
		}

		/// <summary>
		/// The context for the help topic of the panel.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayAppearanceContext;

	}

}
