/*
 * Six plot view builders, one for each Cartesian plot kind: line, scatter, bar, area, text and
 * empty. Each checks that the data model is Cartesian and that the plot definition is its own
 * definition type, then creates the matching view over the given layout view. Any other pairing
 * returns null, meaning that builder does not handle the pair. The builders keep no state between
 * calls.
 */
using GrapeCity.DataVisualization.Chart;

#region _LineCartesianPlotView

/** @ignore */
internal class LinePlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        // Both tests must pass. A Cartesian model with another definition type, a line definition
        // with a non-Cartesian model, or a null argument all fall through to null.
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _LineCartesianPlotDefinition)
        {
            // The as casts cannot yield null here because the is checks above have already passed.
            return new _LineCartesianPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _LineCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion

#region _ScatterCartesianPlotView

/** @ignore */
internal class ScatterPlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _ScatterCartesianPlotDefinition)
        {
            return new _ScatterCartesianPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _ScatterCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion

#region _BarCartesianPlotView

/** @ignore */
internal class BarPlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _BarCartesianPlotDefinition)
        {
            return new _BarCartesianPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _BarCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion

#region _AreaCartesianPlotView

/** @ignore */
internal class AreaPlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _AreaCartesianPlotDefinition)
        {
            // Unlike the other views, the area view also takes IAreaCartesianGroupView as a second
            // type argument.
            return new _AreaCartesianPlotView<IPlotListLayoutView, IAreaCartesianGroupView>(layoutView, plotDefinition as _AreaCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion

#region _TextCartesianPlotView

/** @ignore */
internal class TextPlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _TextCartesianPlotDefinition)
        {
            return new _TextCartesianPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _TextCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion

#region _EmptyCartesianPlotView

/** @ignore */
internal class EmptyPlotViewBuilder : IPlotViewBuilder
{
    public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel dataModel)
    {
        if (dataModel is ICartesianPlotDataModel && plotDefinition is _EmptyCartesianPlotDefinition)
        {
            // The empty view is the only one of the six created without a generic type argument.
            return new _EmptyCartesianPlotView(layoutView, plotDefinition as _EmptyCartesianPlotDefinition, dataModel as ICartesianPlotDataModel);
        }

        return null;
    }
}

#endregion
