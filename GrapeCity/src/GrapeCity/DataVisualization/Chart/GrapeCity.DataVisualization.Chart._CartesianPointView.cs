/*
 * One part of a partial cartesian point view class, covering template token lookup, identifier
 * lookup and interface queries for a single point. getTokenValue splits the dotted path once and
 * sends it to a resolver chosen by the token name. Identifier lookups are handed to a shared
 * utility with this view as the subject. queryInterface answers four extra interface names itself
 * before deferring to the base view. Small nested predicate classes hold a limit or expected
 * string that their Matches method compares against.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView :
        _BasePointView<ICartesianSeriesView>,
        ICartesianPointView,
        IPointView,
        IView,
        IQueryInterface,
        IHoverView,
        IAdornerSelectingView,
        ISelectingView,
        IIdentityView,
        ISupportConditionalFormattingRuleView,
        IBoundRectangle,
        IAnimationView,
        IViewModel,
        IModel,
        ICartesianPointModel,
        IPointModel,
        IWaterfallPointModel,
        IQueryShowTooltipModel,
        IShowTrackerViewModel,
        IShowViewModel,
        IQueryShowTrackerViewModel,
        IQueryShowViewModel<IShowTrackerViewModel>,
        IPointPathExpressionAdapter,
        ITemplateProxy,
        ITokenProxy,
        IIdentifierProxy,
        ITextFormatProxy
    {
        /// <summary>
        /// Token names are matched exactly and case-sensitively, so "xfield" falls through to the
        /// null result.
        /// </summary>
        public virtual IValue getTokenValue(string token, string path, double? index)
        {
            if (token == null)
            {
                return null;
            }

            // The path is split on "." before dispatch, so "a.b" becomes the list ["a", "b"] for
            // the resolvers that take properties.
            List<string> properties = StringExtension.split(path, ".");
            switch (token)
            {
                case "xField":
                    return ResolveXValue(properties);
                case "categoryField":
                    return ResolveDataFieldValue(properties, index);
                case "valueField":
                    return ResolveRangeValue(properties);
                case "sizeField":
                    // The size, color and shape tokens take the unsplit path plus the plot view's
                    // string formatting instead of the split properties.
                    return _PointViewTokenProxyUtility._getSizeFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "colorField":
                    return _PointViewTokenProxyUtility._getColorFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "detailFields":
                    return ResolveDetailValue(properties);
                case "shapeField":
                    return _PointViewTokenProxyUtility._getShapeFieldProperty(this, _getCartesianPlotView()._stringFormatting(), path);
                case "PercentageCategory":
                    return BuildCategoryValueInfo(properties);
                case "PercentagePlot":
                    return ResolvePathValue(properties);
                case "PercentageDetail":
                    return BuildDetailValueInfo(properties);
            }

            // An unrecognised token gives null, the same result as a null token.
            return null;
        }

        public object getIdentifierValue(string identifier)
        {
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }


        /// <summary>
        /// The four names below resolve to this instance; any other name, including a null one, is
        /// left to the base implementation.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICartesianPointModel":
                case "ISeriesPointViewModel":
                case "IWaterfallPointModel":
                case "IQueryShowTooltipModel":
                    return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Filtered points never match, a point with no value counts as 0, and only a value
        /// strictly above Limit matches; with Limit 5, a null value (0) fails and 5.1 passes.
        /// </summary>
        private sealed class MaxPointSearch
        {
            public double Limit;

            internal bool Matches(ICartesianPointView pointView)
            {
                if (pointView._isFiltered())
                {
                    return false;
                }

                double? value = pointView._value();
                double current = value.HasValue ? pointView._value().Value : 0d;
                return current > Limit;
            }
        }

        /// <summary>
        /// Mirrors MaxPointSearch but needs a value strictly below Limit; with Limit 0, a point
        /// with no value (0) does not match.
        /// </summary>
        private sealed class MinPointSearch
        {
            public double Limit;

            internal bool Matches(ICartesianPointView pointView)
            {
                if (pointView._isFiltered())
                {
                    return false;
                }

                double? value = pointView._value();
                double current = value.HasValue ? pointView._value().Value : 0d;
                return current < Limit;
            }
        }

        private sealed class DataFieldContext
        {
            public string Expected;

            /// <summary>
            /// String == compares ordinally and case-sensitively, so a null Expected matches only a
            /// null value.
            /// </summary>
            internal bool Matches(string value)
            {
                return (value == this.Expected);
            }
        }

        private sealed class StringMatchFilter
        {
            public string Expected;

            /// <summary>
            /// Same ordinal equality as DataFieldContext, so "A" does not match "a".
            /// </summary>
            internal bool Matches(string value)
            {
                return (value == this.Expected);
            }
        }
    }
}
