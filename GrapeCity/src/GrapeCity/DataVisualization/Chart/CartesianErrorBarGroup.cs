/*
 * Builds and refreshes the error-bar item views for one cartesian data slice, and reports the
 * value range those bars cover. _createOrUpdateItems extracts points from the slice and takes
 * their y or x values, depending on the overlay. It asks the overlay's calculator for
 * variabilities, then walks the slice's point views, creating or updating an item view for each
 * one and marking whether it is filtered. Variabilities are optionally rescaled by stack totals
 * and get their join reset to the point's axis value. _range later reads the item views'
 * variabilities to find the overall minimum and maximum, and _bindPointView forwards binding to
 * every item view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class CartesianErrorBarGroup
    {
        /// <summary>
        /// Source of both the extracted x/y values and the point views that item views are paired
        /// with.
        /// </summary>
        private readonly _CartesianOverlayDataSlice slice;
        /// <summary>
        /// Item views looked up by point index; they persist across calls so later refreshes update
        /// them instead of rebuilding.
        /// </summary>
        private readonly System.Collections.Generic.List<IErrorBarCartesianOverlayItemView> itemViews;
        private readonly IErrorBarCartesianOverlayView overlayView;
        private readonly ICartesianOverlayGroupView overlayGroupView;
        /// <summary>
        /// Variabilities from the most recent calculator run; null before _createOrUpdateItems has
        /// computed any.
        /// </summary>
        private System.Collections.Generic.List<IVariability> variabilities;

        public CartesianErrorBarGroup(_CartesianOverlayDataSlice slice, IErrorBarCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView)
        {
            this.slice = slice;
            this.itemViews = new System.Collections.Generic.List<IErrorBarCartesianOverlayItemView>();
            this.overlayView = overlayView;
            this.overlayGroupView = overlayGroupView;
        }

        /// <summary>
        /// Returns [lower, upper] over the usable variabilities, or null when none remain. An item
        /// is skipped when its join is null, it is filtered, or it is not attached. Both bounds
        /// start at the first join and are widened by join + plus and join - minus. Example with
        /// both directions: joins 10 and 20, plus 2 and minus 3 give candidates 12, 7, 22 and 17,
        /// so the result is [7, 22].
        /// </summary>
        public System.Collections.Generic.List<System.Nullable<double>> _range(System.Collections.Generic.List<IErrorBarCartesianOverlayItemView> items)
        {
            var itemVariabilities = new System.Collections.Generic.List<IVariability>();
            foreach (var item in items)
            {
                var itemVariability = item._varibility();
                if (!itemVariability.join.HasValue || item._filtered || !item._attached())
                {
                    continue;
                }

                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IVariability>(itemVariabilities, itemVariability);
            }

            if (itemVariabilities.Count <= 0)
            {
                return null;
            }

            // Minus direction ignores the plus side and Plus direction ignores the minus side; any
            // other direction uses both.
            var direction = this.overlayView._erroBarDefinition()._option.direction;
            var lower = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IVariability>(itemVariabilities, 0).join;
            var upper = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IVariability>(itemVariabilities, 0).join;
            foreach (var variability in itemVariabilities)
            {
                var join = variability.join;
                // A NaN plus contributes nothing, but the join itself still takes part through the
                // minus branch if that one applies.
                if ((direction != GrapeCity.DataVisualization.Options.ErrorBarDirection.Minus) && !(GrapeCity.DataVisualization.TypeScript.Functions.isNaN(variability.plus)))
                {
                    if (join.HasValue)
                    {
                        lower = GrapeCity.DataVisualization.TypeScript.Math.min(new System.Nullable<double>[] { join + variability.plus, variability.join, lower });
                        upper = GrapeCity.DataVisualization.TypeScript.Math.max(new System.Nullable<double>[] { join + variability.plus, variability.join, upper });
                    }
                }

                if ((direction != GrapeCity.DataVisualization.Options.ErrorBarDirection.Plus) && !(GrapeCity.DataVisualization.TypeScript.Functions.isNaN(variability.minus)))
                {
                    if (join.HasValue)
                    {
                        lower = GrapeCity.DataVisualization.TypeScript.Math.min(new System.Nullable<double>[] { join - variability.minus, variability.join, lower });
                        upper = GrapeCity.DataVisualization.TypeScript.Math.max(new System.Nullable<double>[] { join - variability.minus, variability.join, upper });
                    }
                }
            }

            return new System.Collections.Generic.List<System.Nullable<double>>() { lower, upper };
        }

        /// <summary>
        /// The percentage flag is passed through so percentage calculators work on values extracted
        /// in percentage form.
        /// </summary>
        private IXyPoints ExtractPoints(bool isPercentage)
        {
            return _CartesianPointDataExtractor.extract(this.slice, isPercentage, false);
        }

        private bool IsPercentageCalculator(IVariabilityCalculator calculator)
        {
            return calculator is PercentageVariability;
        }

        /// <summary>
        /// Fixed and custom calculators are the ones whose results AdjustVariability rescales on
        /// percentage plots.
        /// </summary>
        private bool IsFixedOrCustomCalculator(IVariabilityCalculator calculator)
        {
            if (calculator is _CustomErrorBarVariabilityCalculator)
            {
                return true;
            }

            if (calculator is FixedVariability)
            {
                return true;
            }

            return false;
        }

        public System.Collections.Generic.List<IErrorBarCartesianOverlayItemView> _itemViews()
        {
            return this.itemViews;
        }

        /// <summary>
        /// With no field list in the option, every series matches. With a list, a series whose
        /// valueDefinition is null never matches; otherwise its valueDefinition must appear in the
        /// list.
        /// </summary>
        private bool MatchesField(ICartesianPointView pointView)
        {
            GrapeCity.DataVisualization.Options.IErrorBarOption option = default(GrapeCity.DataVisualization.Options.IErrorBarOption);
            option = this.overlayView._erroBarDefinition()._option;
            if (option.@field == null)
            {
                return true;
            }

            System.String valueDefinition = default(System.String);
            valueDefinition = pointView._getCartesianSeriesView().valueDefinition;
            if (valueDefinition == null)
            {
                return false;
            }

            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf<System.String>(option.@field, valueDefinition) >= 0;
        }

        /// <summary>
        /// Asks the built-in detail-key policy, chosen from the plot's plugins, whether the
        /// option's detailKey covers the series' detail value.
        /// </summary>
        private bool MatchesDetailKey(ICartesianPointView pointView)
        {
            GrapeCity.DataVisualization.Options.IErrorBarOption option = default(GrapeCity.DataVisualization.Options.IErrorBarOption);
            option = this.overlayView._erroBarDefinition()._option;
            IPlotDefinition plotDefinition = default(IPlotDefinition);
            plotDefinition = pointView._getPlotView()._getDefinition();
            return _BuildInOverlayDetailKeyPolicyBuilderCollection._buildInOverlayDetailKeys()._overlayDetailKey(plotDefinition._plotConfigOption.plugins, plotDefinition._pluginCollection)._containsDetailKey(option.detailKey, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue());
        }

        /// <summary>
        /// A null point view counts as excluded; otherwise both the detail-key test and the field
        /// test must pass.
        /// </summary>
        private bool IsPointIncluded(ICartesianPointView pointView)
        {
            if (pointView == null)
            {
                return false;
            }

            if ((!this.MatchesDetailKey(pointView)) || (!this.MatchesField(pointView)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// If extraction or the calculator yields null, the method returns early and existing item
        /// views keep their previous data and filtered flags.
        /// </summary>
        public void _createOrUpdateItems()
        {
            IVariabilityCalculator calculator = default(IVariabilityCalculator);
            calculator = this.overlayView._calculator();
            // The calculator type decides how points are extracted, so a percentage calculator
            // sees percentage values.
            IXyPoints points = this.ExtractPoints(this.IsPercentageCalculator(calculator));
            if (points == null)
            {
                return;
            }

            System.Collections.Generic.List<System.Nullable<double>> ds = default(System.Collections.Generic.List<System.Nullable<double>>);
            if (this.overlayView._isYRelated())
            {
                ds = points.ys;
            }
            else
            {
                ds = points.xs;
            }

            System.Collections.Generic.List<System.Nullable<double>> values = default(System.Collections.Generic.List<System.Nullable<double>>);
            values = ds;
            // A custom calculator also receives the extracted points and the plot view; every
            // other calculator sees only the value list.
            if (calculator is _CustomErrorBarVariabilityCalculator)
            {
                this.variabilities = (calculator as _CustomErrorBarVariabilityCalculator)._calculateBy(values, points.points, this.overlayView._getCartesianPlotView());
            }
            else
            {
                this.variabilities = calculator._calculate(values);
            }

            if (this.variabilities == null)
            {
                return;
            }

            System.Collections.Generic.List<ICartesianPointView> pointViews = this.slice._pointViews();
            // points.index lists the slice positions that produced an extracted value, in order,
            // and this counter advances only on a match. Variability k therefore pairs with the
            // point view at points.index[k]. Example: index [0, 2] over three point views gives
            // point 0 variability 0, point 1 an illegal one, and point 2 variability 1.
            double variabilityIndex = 0;
            for (int pointIndex = 0; pointIndex < pointViews.Count; ++pointIndex)
            {
                ICartesianPointView pointView = default(ICartesianPointView);
                pointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<ICartesianPointView>(pointViews, pointIndex);
                IVariability variability = null;
                if (pointIndex == GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(points.index, variabilityIndex))
                {
                    variability = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IVariability>(this.variabilities, variabilityIndex++);
                    // Only variabilities that came from the calculator are adjusted; illegal
                    // placeholders are left as they are.
                    this.AdjustVariability(variability, pointView);
                }
                else
                {
                    variability = Variability._illegal();
                }

                // A new view is appended when none exists at this index or the slot holds null; an
                // existing view just receives the new variability.
                if (pointIndex >= this.itemViews.Count || GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IErrorBarCartesianOverlayItemView>(this.itemViews, pointIndex) == null)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IErrorBarCartesianOverlayItemView>(this.itemViews, this.CreateItemView(variability, pointView));
                }
                else
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IErrorBarCartesianOverlayItemView>(this.itemViews, pointIndex)._updateData(variability);
                }

                // The filtered flag is recomputed on every refresh, and _range skips filtered
                // items.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IErrorBarCartesianOverlayItemView>(this.itemViews, pointIndex)._filtered = !this.IsPointIncluded(pointView);
            }
        }

        /// <summary>
        /// Rescaling happens before the join is touched. The join is then overwritten with the
        /// point's axis value unless the calculator reports that it replaces the join itself.
        /// </summary>
        private void AdjustVariability(IVariability variability, ICartesianPointView pointView)
        {
            IVariabilityCalculator calculator = default(IVariabilityCalculator);
            calculator = this.overlayView._calculator();
            if (this.IsFixedOrCustomCalculator(calculator))
            {
                this.ApplyPercentage(variability, pointView);
            }

            if (calculator._replaceJoin())
            {
                return;
            }

            if (this.overlayView._isYRelated())
            {
                variability.join = _CartesianPointDataExtractor.getAxisYValue(pointView, false, false, false);
            }
            else
            {
                variability.join = _CartesianPointDataExtractor.getAxisXValue(pointView);
            }
        }

        /// <summary>
        /// Divides plus and minus by the stack total, but only for y-related overlays on percentage
        /// plots. Example: plus 5 with a stack total of 50 becomes 0.1.
        /// </summary>
        private void ApplyPercentage(IVariability variability, ICartesianPointView pointView)
        {
            ICartesianPlotView plotView = this.overlayView._getCartesianPlotView();
            if (!plotView._isPercentage())
            {
                return;
            }

            if (!(this.overlayView._isYRelated()))
            {
                return;
            }

            double total = this.GetStackTotal(pointView, plotView);
            variability.setPlus(variability.plus / total);
            variability.setMinus(variability.minus / total);
        }

        /// <summary>
        /// Sums the absolute values of every point, across all groups and series of the plot, that
        /// shares this point's x value; null and NaN values are skipped. Example: values 30 and -20
        /// at the same x give 50. A zero total returns 1, so ApplyPercentage leaves the bar sizes
        /// unchanged instead of dividing by zero.
        /// </summary>
        private double GetStackTotal(ICartesianPointView pointView, ICartesianPlotView plotView)
        {
            System.Nullable<double> axisX = _CartesianPointDataExtractor.getAxisXValue(pointView);
            System.Double total = default(System.Double);
            total = 0;
            foreach (ICartesianGroupView groupView in plotView._getCartesianGroupViews())
            {
                foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (ICartesianPointView otherPoint in this.GetPointViews(seriesView))
                    {
                        System.Nullable<double> otherAxisX = default(System.Nullable<double>);
                        otherAxisX = _CartesianPointDataExtractor.getAxisXValue(otherPoint);
                        // Nullable comparison: a point with a null x matches only when this
                        // point's x is also null.
                        if (otherAxisX != axisX)
                        {
                            continue;
                        }

                        System.Nullable<double> value = otherPoint._value();
                        if (!value.HasValue)
                        {
                            continue;
                        }

                        if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(otherPoint._value()))
                        {
                            continue;
                        }

                        total += GrapeCity.DataVisualization.TypeScript.Math.abs(otherPoint._value());
                    }
                }
            }

            if (total == 0)
            {
                return 1;
            }

            return total;
        }

        private System.Collections.Generic.List<ICartesianPointView> GetPointViews(ICartesianSeriesView seriesView)
        {
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<ICartesianPointView>(seriesView._getPointViews());
        }

        /// <summary>
        /// Polygonal and radial axis modes get the radial item view; every other axis mode gets the
        /// xy item view.
        /// </summary>
        private IErrorBarCartesianOverlayItemView CreateItemView(IVariability variability, ICartesianPointView pointView)
        {
            GrapeCity.DataVisualization.Options.AxisMode axisMode = default(GrapeCity.DataVisualization.Options.AxisMode);
            axisMode = this.overlayView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial)
            {
                return new _ErrorBarRadialCartesianOverlayItemView(this.overlayView, this.overlayGroupView, variability, pointView);
            }

            return new _ErrorBarXyCartesianOverlayItemView(this.overlayView, this.overlayGroupView, variability, pointView);
        }

        /// <summary>
        /// Binds each item view to its point view; it only affects views already created by
        /// _createOrUpdateItems.
        /// </summary>
        public void _bindPointView()
        {
            foreach (IErrorBarCartesianOverlayItemView itemView in this.itemViews)
            {
                itemView._bindPointView();
            }
        }
    }
}
