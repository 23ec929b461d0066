/*
 * Builds the data-marker editors for the series selected in the owning list page. It follows that
 * selection the same way the labels page does: it builds on the first selection, rebinds on later
 * ones and clears when the selection becomes null. The layout is picked from the marker's plot
 * type only when the controls are built.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using SR = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartDataSeriesMarkersPage : ChartPageBase
	{
		public ChartDataSeriesMarkersPage(DvChartDesigner chartItemDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(chartItemDesigner, "DataSeriesMarkers_Panel")
		{
			_ownerList = ownerList;
			if (_ownerList.SelectedChartSeries != null)
				InitializeComponent();

			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// For Area, Line, Stock and Radar plots the Show markers editor is created but left out of
		/// the stack, while every other plot type includes it. Because only this method picks the
		/// layout, a rebind keeps the layout built for the earlier series.
		/// </summary>
		private void InitializeComponent()
		{
			using (SuspendLayoutTransaction.Create(this))
			{
				_labelMarker = new ChildPanelHeadingLabel(ServiceProvider);
				_labelMarker.TabIndex = 0;
				_labelMarker.Text = Design.Resources.ChartDataSmartPanel.DataMarkers;
				_showMarkers = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.ShowMarkersLabel, _ownerList.SelectedChartSeries.Marker, "Visible");
				_markerType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.SymbolShapeLabel, _ownerList.SelectedChartSeries.Marker, _shapePropName);
				_borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.Marker.Border, SR.BorderGroupLabel);
				_backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.BackGroundColorLabel, _ownerList.SelectedChartSeries.Marker, _backgroundColorPropName);
				_opacity = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.OpacityLabel, _ownerList.SelectedChartSeries.Marker, _opacityPropName);
				_borderOpacitry = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.BorderOpacityLabel, _ownerList.SelectedChartSeries.Marker, _borderOpacityPropName);
				_size = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SR.SymbolSizeLabel, _ownerList.SelectedChartSeries.Marker, _sizePropName);

				if (_ownerList.SelectedChartSeries.Marker.Plot.Type == PlotType.Area ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == PlotType.Line ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == PlotType.Stock ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == PlotType.Radar)
				{
					Controls.Add(Stack(true,
					_labelMarker,
					_markerType,
					_backgroundColor,
					_size,
					Row(_opacity, _borderOpacitry),
					_borderEditor));
				}
				else
				{
					Controls.Add(Stack(true,
					_labelMarker,
					_showMarkers,
					_markerType,
					_backgroundColor,
					_size,
					Row(_opacity, _borderOpacitry),
					_borderEditor));
				}

			}

			_isInitialized = true;
		}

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
			else if ((_ownerList.SelectedChartSeries == null) && _isInitialized)
			{
				DiscardComponent();
			}
		}

		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			// The next selection goes through InitializeComponent again, which picks the layout
			// afresh from the new series' plot type.
			_isInitialized = false;
		}

		private void RebindEditors()
		{
			// The Show markers editor is retargeted even when it is not on the panel, because
			// InitializeComponent always creates it.
			_showMarkers.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, "Visible");
			_markerType.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _shapePropName);
			_borderEditor.RebindEditors(_ownerList.SelectedChartSeries.Marker.Border);
			_backgroundColor.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _backgroundColorPropName);
			_opacity.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _opacityPropName);
			_borderOpacitry.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _borderOpacityPropName);
			_size.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _sizePropName);
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesMarkersPage;
	}
}
