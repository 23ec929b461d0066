/*
 * Lays out stock plots on a Cartesian chart, which are never radial. Before the base class
 * prepares labels, it switches Auto label overlap to Show. It clamps the configured bar width to
 * the 0–1 range, with a default of 0.7. It pads the x axis by half a category, or by half the
 * smallest gap between dimension values when x is a date field. It grows the outline rectangle to
 * take in visible stock points that are out of the axes range but still touch the plot area.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseStockPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>, IStockPlotView where TOwnerView : IPlotListLayoutView
    {
        public _BaseStockPlotView(TOwnerView layoutView, _BaseStockPlotDefinition definition, ICartesianPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
        }

        /// <summary>
        /// The option object returned by _dataPointDataLabelOption is changed in place. Auto
        /// becomes Show before base preparation runs, so overlapping stock labels are kept. Every
        /// other overlap mode passes through unchanged.
        /// </summary>
        protected override void _prepareDataLabelOverlay()
        {
            IDataLabelOption dataLabelOption = _dataPointDataLabelOption();
            switch (dataLabelOption.overlappingLabels)
            {
                case OverlappingLabels.Auto:
                    dataLabelOption.overlappingLabels = OverlappingLabels.Show;
                    break;
            }
            base._prepareDataLabelOverlay();
        }

        public bool radial
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A null or NaN width falls back to 0.7. Any other value is clamped, so 1.4 becomes 1.0
        /// and -0.2 becomes 0.0.
        /// </summary>
        public double _barWidth()
        {
            var width = _definition._dvConfigOption.bar.width;
            if (width == null)
                return 0.7;
            if (Functions.isNaN(width))
                return 0.7;
            if (width > 1.0)
                width = 1.0;
            if (width < 0.0)
                width = 0.0;
            return (double)width;
        }

        /// <summary>
        /// Category data always pads 0.5.
        /// </summary>
        protected override double _xPadding()
        {
            if (_dataModel is ICartesianCategoryPlotDataModel)
                return 0.5;
            var valueDefinitions = _definition._valueDefinitions();
            // The first xy-style value definition decides the result and ends the loop.
            // Definitions that are not xy-style are skipped, and if none is found the base padding
            // is used.
            for (int valueEncodingIndex = 0; valueEncodingIndex < valueDefinitions.Length; valueEncodingIndex++)
            {
                var valueDefinition = valueDefinitions[valueEncodingIndex];
                var xValueEncodingDefinition = valueDefinition as IXyStyleValueEncodingDefinition;
                if (xValueEncodingDefinition == null)
                    continue;
                IXFieldEncodingDefinition xFieldEncodingDefinition = xValueEncodingDefinition._getXFieldEncodingDefinition();
                if (xFieldEncodingDefinition == null)
                    return 0.5;
                IDataFieldDefinition xDataFieldDefinition = xFieldEncodingDefinition._getXDataFieldDefinition();
                if (xDataFieldDefinition == null)
                    return 0.5;
                // A missing x encoding, a missing x field or a non-date x field each give 0.5.
                if (!(xDataFieldDefinition._dataField is IDateDataField))
                    return 0.5;
                double? minDisInDimension = _minDistanceInDimensionValues();
                if (minDisInDimension == null)
                    return 0.5;
                // The padding is half the smallest distance between dimension values, so a minimum
                // distance of 2 gives 1.0. If no distance is available, it gives 0.5.
                return 0.5 * (double)minDisInDimension;
            }
            return base._xPadding();
        }

        protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect)
        {
            var plotViewRect = _rectangle();
            foreach (ICartesianGroupView groupView in _groupViews)
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                    foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                    {
                        // A point is unioned in only when it is visible, is flagged out of the
                        // axes range and has an outline that intersects the plot rectangle. Every
                        // other point leaves outlineRect unchanged.
                        if (pointView is IStockPointView)
                        {
                            var spv = pointView as IStockPointView;
                            if (!spv._isVisible())
                                continue;
                            var outlinePointRect = spv._getOutlineRectangle();
                            if (!spv.valueIsOutOfAxesRange || !outlinePointRect.intersectsWith(plotViewRect))
                                continue;
                            outlineRect = _RectangleUtility._unionOfRectangles(outlineRect, outlinePointRect);
                        }
                    }
            return outlineRect;
        }
    }
}
