/*
 * Shows border and background-fill editors for the overlay selected in an owning overlay list
 * page, and rebuilds them when that selection or the page's visibility changes. The page
 * subscribes to the owner's SelectedOverlayChanged event and keeps its own copy of the selected
 * overlay. A flag records whether editors are shown, so that a cleared selection empties the page.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Diagnostics.CodeAnalysis;
using DvChartResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;
using PM = GrapeCity.ActiveReports.PageReportModel;
using WF = System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlayAppearancePage : ChartPageBase
	{
		ChartPlotOverlaysListPage _ownerList;
		LineStyleEditor? _styleBorderEditor;
		StyleBackgroundFillEditor? _styleFillEditor;
		OverlayDesigner? _currentOverlay;
		/// <summary>
		/// Set by InitializeComponent and cleared by DiscardComponent; it decides whether a null
		/// selection must empty the page.
		/// </summary>
		bool _isInitialized;

		public ChartPlotOverlayAppearancePage(DvChartDesigner chartDesigner, ChartPlotOverlaysListPage ownerList)
			: base(chartDesigner, "OverlayAppearance_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			VisibleChanged += OnVisibleChanged;
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		private void OnVisibleChanged(object? sender, EventArgs e)
		{
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		/// <summary>
		/// Replaces all child controls with a new border editor, plus a fill editor when the
		/// overlay's designer exposes a BackgroundColor property.
		/// </summary>
		private void InitializeComponent()
		{
			_styleBorderEditor = new LineStyleEditor(ServiceProvider, _currentOverlay!.LineStyle, DvChartResources.BorderGroupLabel);
			if (_currentOverlay!.BackgroundColor != null)
			{
				_styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, _currentOverlay!.BackgroundColor, Chart, true, false);
			}
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				WF.Control.ControlCollection controls = Controls;
				var borderControl = _styleBorderEditor!;
				controls.Add(borderControl);
				var designerBase = ((ItemDesignerBase?)_currentOverlay);
				if (designerBase != null && designerBase.GetProperties().Find("BackgroundColor", true) != null)
				{
					controls = Controls;
					var fillControl = _styleFillEditor!;
					controls.Add(fillControl);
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
		/// A new selection rebuilds the editors whether or not some are shown; a null selection
		/// clears them only if they were built.
		/// </summary>
		private void OnSelectedOverlayChanged(object sender, EventArgs e)
		{
			_currentOverlay = _ownerList!.SelectedOverlay;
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

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotOverlayAppearanceContext;
			}
		}
	}
}
