/*
 * Builds the smart-panel page for the marker settings of the selected series, following the same
 * build, rebind and discard lifecycle as the labels page. Every editor binds to a property of the
 * series Marker or to its Border. For radar and polar plots the show-markers editor is created but
 * left out of the layout.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using SmartPanels = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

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
		/// <summary>
		/// This field binds to the Size property of the marker.
		/// </summary>
		private TypedValueEditor _size;
        private LineStyleEditor _borderEditor;

		private const string _backgroundColorPropName = "BackgroundColor";
		private const string _opacityPropName = "Opacity";
		private const string _borderOpacityPropName = "BorderOpacity";
		private const string _sizePropName = "Size";
		private const string _shapePropName = "Shape";

		private ChartPlotDataSeriesListPage _ownerList;

		private bool _isInitialized;

		public ChartDataSeriesMarkersPage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(chartDesigner, "DataSeriesMarkers_Panel")
		{
			_ownerList = ownerList;
			if (_ownerList.SelectedChartSeries != null)
				InitializeComponent();
			_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// The plot type is checked only here, when the page is built. RebindEditors does not
		/// revisit the layout, so the editor set chosen at build time stays in place across series
		/// switches until a discard and rebuild.
		/// </summary>
		private void InitializeComponent()
		{
			using (Design.Controls.SuspendLayoutTransaction.Create(this))
			{
				_labelMarker = new ChildPanelHeadingLabel(ServiceProvider) { TabIndex = 0, Text = ChartData.DataMarkers };

				_showMarkers = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.ShowMarkersLabel,
					_ownerList.SelectedChartSeries.Marker, "Visible");
				_markerType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.SymbolShapeLabel,
					_ownerList.SelectedChartSeries.Marker, _shapePropName);
                _borderEditor = new LineStyleEditor(ServiceProvider, _ownerList.SelectedChartSeries.Marker.Border, SmartPanels.DvChart.BorderGroupLabel);
                _backgroundColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.BackGroundColorLabel,
					_ownerList.SelectedChartSeries.Marker, _backgroundColorPropName);
				_opacity = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.OpacityLabel,
					_ownerList.SelectedChartSeries.Marker, _opacityPropName);
				_borderOpacitry = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.BorderOpacityLabel,
					_ownerList.SelectedChartSeries.Marker, _borderOpacityPropName);
				_size = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					SmartPanels.DvChart.SymbolSizeLabel,
					_ownerList.SelectedChartSeries.Marker, _sizePropName);

				if (_ownerList.SelectedChartSeries.Marker.Plot.Type == Core.ReportItems.Chart.Definition.PlotType.Radar ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == Core.ReportItems.Chart.Definition.PlotType.PolarArea ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == Core.ReportItems.Chart.Definition.PlotType.PolarColumn ||
					_ownerList.SelectedChartSeries.Marker.Plot.Type == Core.ReportItems.Chart.Definition.PlotType.PolarBar)
				{
					Controls.Add(Stack(true,
						_labelMarker,
						_markerType,
						_backgroundColor,
						_size,
						Row(_opacity, _borderOpacitry),
                        _borderEditor
                        ));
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
                        _borderEditor
                        ));
				}

			}

			_isInitialized = true;
		}

		/// <summary>
		/// The branches match the labels page: build on first selection, rebind on later ones,
		/// discard on a null selection after building.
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

		private void DiscardComponent()
		{
			using (new Controls.SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		private void RebindEditors()
		{
			// The "Visible" literal must match the one used when the editor was created. The
			// show-markers editor is rebound even when the layout omits it.
			_showMarkers.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, "Visible");
			_markerType.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _shapePropName);
            _borderEditor.RebindEditors(_ownerList.SelectedChartSeries.Marker.Border);
            _backgroundColor.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _backgroundColorPropName);
			_opacity.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _opacityPropName);
			_borderOpacitry.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _borderOpacityPropName);
			_size.ComponentProperty = ComponentProperty.Create(_ownerList.SelectedChartSeries.Marker, _sizePropName);
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.DvChartDataSeriesMarkersPage; }
		}

	}
}
