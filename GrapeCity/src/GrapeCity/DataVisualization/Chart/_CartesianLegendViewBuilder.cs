/*
 * Builds legend views from legend data models. A layer definition pairs a float front layer
 * builder with a fixed back layer builder, and it hands out a legend view builder. The default
 * builder picks a gradient view for linear models and an itemized view for itemized models. The
 * Cartesian builder keeps that dispatch and changes only the itemized view type, through the
 * overridable factory method.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendLayerDefinition : ILegendLayerDefinition
    {
        public _BuildInLegendLayerDefinition()
        {
            _frontLegendLayerViewBuilder = new FloatLegendLayerViewBuilder();
            _backLegendLayerViewBuilder = new FixedLegendLayerViewBuilder();
        }

        public ILegendLayerViewBuilder _frontLegendLayerViewBuilder { get; private set; }
        public ILegendLayerViewBuilder _backLegendLayerViewBuilder { get; private set; }

        /// <summary>
        /// Returns a new default builder on each call. Subclasses can override it to supply a
        /// different builder, for example _CartesianLegendViewBuilder.
        /// </summary>
        public virtual ILegendViewBuilder _getLegendViewBuilder()
        {
            return new _DefaultLegendViewBuilder();
        }
    }

    public class _CartesianLegendViewBuilder : _DefaultLegendViewBuilder
    {
        protected override _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
        {
            return new _CartesianItemizedLegendView(plotAreaView, legendModel);
        }
    }

    public class _DefaultLegendViewBuilder : ILegendViewBuilder, IQueryInterface
    {
        public ILegendView _buildLegendView(IPlotAreaView plotAreaView, ILegendDataModel legend)
        {
            // An unavailable legend yields no view, so callers must handle a null result.
            if (!legend._getAvailable())
            {
                return null;
            }
            // Linear models are tested first, so a model implementing both interfaces gets a
            // gradient view.
            if (legend is ILinearLegendDataModel legendDataModel)
            {
                return _createGradientLegendView(plotAreaView, legendDataModel);
            }
            else if (legend is IItemizedLegendDataModel legendModel)
            {
                // An itemized legend with zero items produces no view rather than an empty one.
                if (legendModel._items().Count == 0)
                {
                    return null;
                }
                return _createItemizedLegendView(plotAreaView, legendModel);
            }
            // A legend model of any other type also yields null.
            return null;
        }

        /// <summary>
        /// This is the only virtual factory here, so subclasses can swap the itemized view type but
        /// not the gradient one.
        /// </summary>
        protected virtual _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
        {
            return new _ItemizedLegendView(plotAreaView, legendModel);
        }

        protected ILinearLegendView _createGradientLegendView(IPlotAreaView plotAreaView, ILinearLegendDataModel legendModel)
        {
            return new _GradientLegendView(plotAreaView, legendModel);
        }

        /// <summary>
        /// Only the exact name "ILegendViewBuilder" returns this builder. Any other name returns
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ILegendViewBuilder")
                return this;
            return null;
        }
    }
}
