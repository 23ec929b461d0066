/*
 * Shared base for stock-chart plot views on cartesian axes. It makes automatic overlapping data
 * labels show, reports the plot as non-radial and clamps the bar width option to 0..1. It pads the
 * x range by half a category, or by half the smallest gap between date values. It grows the
 * outline rectangle to include visible stock points whose values fall outside the axes range but
 * still touch the axes area.
 */
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Layout;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
  public abstract class _BaseStockPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>, IStockPlotView
    where TOwnerView : IPlotListLayoutView {
    public _BaseStockPlotView(TOwnerView layoutView, _BaseStockPlotDefinition definition, ICartesianPlotDataModel plotData)
      : base(layoutView, definition, plotData) {
    }

    /// <summary>
    /// Auto overlapping labels are turned into Show before the base preparation runs; any other
    /// setting is left as configured.
    /// </summary>
    protected override void _prepareDataLabelOverlay() {
      var optionClone = _dataPointDataLabelOption();

      switch (optionClone.overlappingLabels) {
        case OverlappingLabels.Auto:
          optionClone.overlappingLabels = OverlappingLabels.Show;
          break;
      }

      base._prepareDataLabelOverlay();
    }

    public bool radial {
      get { return false; }
    }

    /// <summary>
    /// Missing or NaN widths fall back to 0.7; other values are clamped, so 1.5 becomes 1 and -0.2
    /// becomes 0.
    /// </summary>
    public double _barWidth() {
      var widthOption = _definition._dvConfigOption.bar.width;

      if (widthOption == null || Functions.isNaN(widthOption)) {
        return 0.7;
      }
      else if (widthOption > 1) {
        widthOption = 1;
      }
      else if (widthOption < 0) {
        widthOption = 0;
      }

      return (double)widthOption;
    }

    /// <summary>
    /// Returns half a category slot on category axes. Otherwise the first value definition with x/y
    /// encoding decides the result, and the base padding applies only when there is no such
    /// definition.
    /// </summary>
    protected override double _xPadding() {
      if (_dataModel is ICartesianCategoryPlotDataModel) {
        // category axis
        return 0.5;
      }

      // time and value axis
      var valueDefinitions = _definition._valueDefinitions();
      for (var i = 0; i < valueDefinitions.Length; i++) {
        var valueDefinition = valueDefinitions[i];
        if (valueDefinition is IXyStyleValueEncodingDefinition xyStyleValueEncodingDefinition) {
          var xEncodingField = xyStyleValueEncodingDefinition._getXFieldEncodingDefinition();
          if (xEncodingField == null) {
            return 0.5;
          }

          var xDataFieldDefinition = xEncodingField._getXDataFieldDefinition();
          if (xDataFieldDefinition == null) {
            return 0.5;
          }

          var xDataField = xDataFieldDefinition._dataField;

          // Date x fields pad by half the smallest distance between dimension values, so a minimum
          // gap of 10 gives 5; without such a gap the padding stays 0.5.
          if (xDataField is IDateDataField) {
            var dateTimePadding = _minDistanceInDimensionValues();

            if (dateTimePadding.HasValue) {
              return 0.5 * dateTimePadding.Value;
            }
            else {
              return 0.5;
            }
          }

          return 0.5;
        }
      }

      return base._xPadding();
    }

    /// <summary>
    /// Only points that are visible, out of the axes value range and intersecting the axes client
    /// rectangle are unioned into the outline. In-range points are left to the incoming rectangle.
    /// </summary>
    protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect) {
      var axesClientRect = _rectangle();

      foreach (var groupView in _groupViews) {
        foreach (var seriesView in groupView._getCartesianSeriesViews()) {
          foreach (var pointView in seriesView._getCartesianPointViews()) {
            if (pointView is IStockPointView stockPointView) {
              if (stockPointView._isVisible() == false) {
                continue;
              }

              var pointViewOutlineRect = stockPointView._getOutlineRectangle();

              if (!stockPointView.valueIsOutOfAxesRange) {
                continue;
              }

              if (pointViewOutlineRect.intersectsWith(axesClientRect)) {
                outlineRect = _RectangleUtility._unionOfRectangles(outlineRect, pointViewOutlineRect);
              }
            }
          }
        }
      }

      return outlineRect;
    }
  }
}
