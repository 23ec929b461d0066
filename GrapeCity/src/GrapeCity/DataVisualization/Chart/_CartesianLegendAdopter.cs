/*
 * Pushes legend encodings onto the point views of cartesian plots. Itemized legends copy each
 * item's color, shape, size or background color onto the points stored under that item's key.
 * Linear color, size and lightness legends walk every cartesian group view of the related plot
 * views and set a value per point. The public entry picks one branch from the legend's runtime
 * interface, then applies a series color iterator separately if the legend exposes one. Each
 * linear branch stores its legend model in a small scope object, and that object's method is the
 * traversal callback.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLegendAdopter : ILegendAdopter
    {
        /// <summary>
        /// The branches are else-if, so a legend that implements several of these interfaces takes
        /// only the first matching branch. Size and lightness are tested before the generic linear
        /// interface. The color-iterator step after the branches runs for every legend, even one
        /// that matched no branch.
        /// </summary>
        public void _apply(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            if (legend is IDataPointItemizedLegendDataModel)
            {
                var legend1 = legend as IDataPointItemizedLegendDataModel;
                this._apply(legend1);
            }
            else if (legend is ILinearSizeLegendDataModel)
            {
                var size = legend as ILinearSizeLegendDataModel;
                // Related plot views that are not ICartesianPlotView are skipped without notice.
                foreach (var pv in size._findRelatedPlotViews(plotAreaView))
                {
                    if (pv is ICartesianPlotView)
                    {
                        this._apply(plotAreaView._getDefinition(),
                            pv as ICartesianPlotView, size);
                    }
                }
            }
            else if (legend is ILinearLightnessLegendDataModel)
            {
                var lightness = legend as ILinearLightnessLegendDataModel;
                foreach (var pv in legend._findRelatedPlotViews(plotAreaView))
                {
                    if (pv is ICartesianPlotView)
                    {
                        this._apply(plotAreaView._getDefinition(),
                            pv as ICartesianPlotView, lightness);
                    }
                }
            }
            else if (legend is ILinearLegendDataModel)
            {
                var linear = legend as ILinearLegendDataModel;
                foreach (var pv in linear._findRelatedPlotViews(plotAreaView))
                {
                    if (pv is ICartesianPlotView)
                    {
                        this._apply(plotAreaView._getDefinition(),
                            pv as ICartesianPlotView, linear);
                    }
                }
            }

            // The color legend is found by a string-named interface query. If it is absent, or it
            // yields no iterator, the method returns and series coloring is skipped; whatever the
            // branch above applied still stands.
            var color = legend.queryInterface("IColorLegend") as IColorLegend;
            if (color == null)
            {
                return;
            }

            IColorIterator colorIterator = color._getColorIterator(plotAreaView);
            if (colorIterator == null)
            {
                return;
            }

            // The applier gets all related plot views, not only the cartesian ones filtered in the
            // branches above.
            new _CartesianSeriesColorApplier(colorIterator).
                _apply(legend._findRelatedPlotViews(plotAreaView));
        }

        /// <summary>
        /// The four type flags depend only on the legend, so they are computed once before the item
        /// loop. Color and BackgroundColor both read the item's _color(), so a legend of both types
        /// sets both from the same color.
        /// </summary>
        private void _apply(IDataPointItemizedLegendDataModel legend)
        {
            bool hasColorInfo = _LegendUtility._isType(legend, LegendType.Color);
            bool hasShapeInfo = _LegendUtility._isType(legend, LegendType.Shape);
            bool hasSizeInfo = _LegendUtility._isType(legend, LegendType.Size);
            bool hasBackgroundColorInfo = _LegendUtility._isType(legend,
                LegendType.BackgroundColor);
            foreach (var item in legend._items())
            {
                // Only point legend items are applied. Other item kinds are ignored here.
                if (!(item is _ItemizedPointLegendItemDataModel))
                {
                    continue;
                }

                var pointItem = item as _ItemizedPointLegendItemDataModel;
                // A null lookup means no point views are registered for this item's key, so the
                // item changes nothing.
                List<IPointView> points = legend._dataPointKeysMap._get(pointItem._dataPointKey());
                if (points == null)
                {
                    continue;
                }

                foreach (var pt in points)
                {
                    if (hasColorInfo)
                    {
                        pt._updateLegendColor(pointItem._color());
                    }

                    if (hasShapeInfo)
                    {
                        pt._updateLegendShape(pointItem._shape);
                    }

                    if (hasSizeInfo)
                    {
                        pt._updateLegendSize(pointItem._size);
                    }

                    if (hasBackgroundColorInfo)
                    {
                        pt._updateLegendBackgroundColor(pointItem._color());
                    }
                }
            }
        }

        private void _apply(IPlotAreaDefinition definition, ICartesianPlotView
            cartesianPlotView, ILinearLegendDataModel legendDataModel)
        {
            // The scope carries the legend model into the traversal callback, which is given only
            // the group view and a null context.
            var scope = new LinearLegendScope();
            scope.LegendModel = legendDataModel;
            // Linear legends that are not of Color type return before any traversal, so their
            // points are left untouched.
            if (!_LegendUtility._isType(scope.LegendModel, LegendType.Color))
            {
                return;
            }

            cartesianPlotView._traverseCartesianGroupView<ITraverseContext>(
                new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(scope.ApplyColorScale), null);
        }

        private void _apply(IPlotAreaDefinition definition, ICartesianPlotView
            cartesianPlotView, ILinearSizeLegendDataModel sizeLegendDataModel)
        {
            // Only a Size-type legend triggers the traversal. Any other type leaves point sizes as
            // they are.
            var scope = new LinearSizeLegendScope();
            scope.LegendModel = sizeLegendDataModel;
            if (!_LegendUtility._isType(scope.LegendModel, LegendType.Size))
            {
                return;
            }

            cartesianPlotView._traverseCartesianGroupView<ITraverseContext>(
                new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(scope.ApplySizeToPoints), null);
        }

        private void _apply(IPlotAreaDefinition definition, ICartesianPlotView
            cartesianPlotView, ILinearLightnessLegendDataModel
            lightnessLegendDataModel)
        {
            // Only a Lightness-type legend triggers the traversal.
            var scope = new LinearLightnessLegendScope();
            scope.LegendModel = lightnessLegendDataModel;
            if (!_LegendUtility._isType(scope.LegendModel, LegendType.Lightness))
            {
                return;
            }

            cartesianPlotView._traverseCartesianGroupView<ITraverseContext>(
                new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(scope.ApplyLightnessToPoints), null);
        }

        private sealed class LinearLegendScope
        {
            public ILinearLegendDataModel LegendModel;

            /// <summary>
            /// Each series first gets the legend's linear scale as its gradient color scale. Then
            /// each point is colored from its aggregated field value. If the legend definition is
            /// not a numeric encoding definition, every point is skipped, but the series has still
            /// received the gradient scale.
            /// </summary>
            internal void ApplyColorScale(ICartesianGroupView groupView, ITraverseContext context)
            {
                foreach (var series in groupView._getCartesianSeriesViews())
                {
                    series._getCartesianSeriesDataModel().
                        _setGradientColorScale(this.LegendModel._linearScale());
                    foreach (var point in series._getPointViews())
                    {
                        var encodingDef = this.LegendModel._getDefinition() as _NumbericLegendEncodingDefinition;
                        if (encodingDef == null)
                        {
                            continue;
                        }

                        // The point's value is aggregated with the field and aggregate taken from
                        // the encoding definition.
                        var value = (double?)point._getAggregateValue(encodingDef._fieldDefinition()._dataField, encodingDef._aggregate(), null);
                        IColor color = this.LegendModel._getColorProvider()._colorWithValue((DataValueType)value);
                        // When the color provider returns no color for the value, the legend's
                        // per-point color is used instead.
                        if (color == null)
                        {
                            color = this.LegendModel._getColorByPoint(point);
                        }

                        point._updateLegendColor(color);
                    }
                }
            }
        }

        private sealed class LinearSizeLegendScope
        {
            public ILinearSizeLegendDataModel LegendModel;

            internal void ApplySizeToPoints(ICartesianGroupView groupView, ITraverseContext context)
            {
                foreach (var series in groupView._getCartesianSeriesViews())
                {
                    foreach (var point in series._getPointViews())
                    {
                        // A point with no size keeps whatever size it already had. It is not
                        // reset.
                        double? size = this.LegendModel._getSizeByPoint(point);
                        if (size.HasValue)
                        {
                            point._updateLegendSize(size);
                        }
                    }
                }
            }
        }

        private sealed class LinearLightnessLegendScope
        {
            public ILinearLightnessLegendDataModel LegendModel;

            internal void ApplyLightnessToPoints(ICartesianGroupView groupView, ITraverseContext context)
            {
                foreach (var series in groupView._getCartesianSeriesViews())
                {
                    foreach (var point in series._getPointViews())
                    {
                        // As with size, a null lightness leaves the point's current lightness
                        // unchanged.
                        double? lightness = this.LegendModel._getLightnessByPoint(point);
                        if (lightness.HasValue)
                        {
                            point._updateLegendLightness(lightness);
                        }
                    }
                }
            }
        }
    }
}
