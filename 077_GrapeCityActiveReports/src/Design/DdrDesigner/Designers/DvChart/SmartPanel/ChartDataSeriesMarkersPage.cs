/*
 * Builds the marker editing panel for the series selected in the owning list page, binding editors
 * to the series' Marker properties and its Border. It follows the same lifecycle as the labels
 * page, driven by the list page's selection-change event and tracked by _isInitialized: build on
 * the first selection, rebind on later ones, clear on a null selection.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesMarkersPage : ChartPageBase
	{
		private ChildPanelHeadingLabel _labelMarker;

		private TypedValueEditor _showMarkers;

		private TypedValueEditor _markerType;

		private TypedValueEditor _backgroundColor;

		private TypedValueEditor _opacity;

		private TypedValueEditor _borderOpacitry;

		private TypedValueEditor _size;

		private LineStyleEditor _borderEditor;

		private ChartPlotDataSeriesListPage _ownerList;

		/// <summary>
		/// Set by InitializeComponent and cleared by DiscardComponent; it decides whether a
		/// selection change builds the editors or rebinds them.
		/// </summary>
		private bool _isInitialized = false;

		private const string _backgroundColorPropName = "BackgroundColor";

		private const string _opacityPropName = "Opacity";

		private const string _borderOpacityPropName = "BorderOpacity";

		private const string _sizePropName = "Size";

		private const string _shapePropName = "Shape";

		public ChartDataSeriesMarkersPage(DvChartDesigner item, ChartPlotDataSeriesListPage owner) : base(item, "DataSeriesMarkers_Panel")
		{
			_ownerList = owner;
			if (_ownerList.SelectedChartSeries != null)
			{
				InitializeComponent();
			}
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// For Scatter, Bubble, RadarBubble and RadarScatter plots, the show-markers editor is
		/// created but left out of the stack. The plot type is checked only here, so rebinding to
		/// another series keeps the layout chosen at build time.
		/// </summary>
		private void InitializeComponent()
		{
			using (SuspendLayoutTransaction.Create((Control)(object)this))
			{
				_labelMarker = new ChildPanelHeadingLabel(ServiceProvider);
				_labelMarker.TabIndex = 0;
				_labelMarker.Text = ChartDataSmartPanel.DataMarkers;
				_showMarkers = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.ShowMarkersLabel, (object)_ownerList.SelectedChartSeries.Marker, "Visible");
				_markerType = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.SymbolShapeLabel, (object)_ownerList.SelectedChartSeries.Marker, "Shape");
				_borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.Marker.Border, DvChartSmartPanel.BorderGroupLabel);
				_backgroundColor = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.BackGroundColorLabel, (object)_ownerList.SelectedChartSeries.Marker, "BackgroundColor");
				_opacity = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.OpacityLabel, (object)_ownerList.SelectedChartSeries.Marker, "Opacity");
				_borderOpacitry = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.BorderOpacityLabel, (object)_ownerList.SelectedChartSeries.Marker, "BorderOpacity");
				_size = new TypedValueEditor(ServiceProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove, DvChartSmartPanel.SymbolSizeLabel, (object)_ownerList.SelectedChartSeries.Marker, "Size");
				if (_ownerList.SelectedChartSeries.Marker.Plot.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Scatter || _ownerList.SelectedChartSeries.Marker.Plot.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.Bubble || _ownerList.SelectedChartSeries.Marker.Plot.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.RadarBubble || _ownerList.SelectedChartSeries.Marker.Plot.Type == GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType.RadarScatter)
				{
					((Control)(object)this).Controls.Add(Stack(performLayout: true, (Control)_labelMarker, (Control)_markerType, (Control)_backgroundColor, (Control)_size, Row((Control)_opacity, (Control)(object)_borderOpacitry), (Control)(object)_borderEditor));
				}
				else
				{
					((Control)(object)this).Controls.Add(Stack(performLayout: true, (Control)_labelMarker, (Control)_showMarkers, (Control)_markerType, (Control)_backgroundColor, (Control)_size, Row((Control)_opacity, (Control)(object)_borderOpacitry), (Control)(object)_borderEditor));
				}
			}
			_isInitialized = true;
		}

		/// <summary>
		/// A null selection arriving before any build matches no branch and is ignored.
		/// </summary>
		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			if (_ownerList.SelectedChartSeries != null && !_isInitialized)
			{
				InitializeComponent();
			}
			else if (_ownerList.SelectedChartSeries != null && _isInitialized)
			{
				RebindEditors();
			}
			else if (_ownerList.SelectedChartSeries == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

		/// <summary>
		/// Resetting the flag means the next selection rebuilds the whole panel, so the layout
		/// choice is made again for the plot type at that moment.
		/// </summary>
		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction((Control)this, performLayout: true))
			{
				((Control)this).Controls.Clear();
			}
			_isInitialized = false;
		}

		/// <summary>
		/// All seven editors are rebound, including the show-markers editor when it is not on
		/// screen, so it never stays bound to the previous series.
		/// </summary>
		private void RebindEditors()
		{
			_showMarkers.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "Visible");
			_markerType.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "Shape");
			_borderEditor.RebindEditors(_ownerList.SelectedChartSeries.Marker.Border);
			_backgroundColor.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "BackgroundColor");
			_opacity.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "Opacity");
			_borderOpacitry.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "BorderOpacity");
			_size.ComponentProperty = ComponentProperty.Create((object)_ownerList.SelectedChartSeries.Marker, "Size");
		}

		public override Guid UserContext => ChartUserContexts.DvChartDataSeriesMarkersPage;
	}
}
