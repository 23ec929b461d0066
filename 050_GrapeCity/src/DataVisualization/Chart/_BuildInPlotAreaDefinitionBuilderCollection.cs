/*
 * Keeps one process-wide, lazily created collection of plot-area definition builders registered
 * under the plugin type "PlotArea". _convert accepts only plugins that implement
 * IPlotAreaDefinitionBuilder. _plotAreaDefinition asks each builder in the order that the base
 * _objects returns. The first non-null definition wins. If no builder produces one, the result is
 * a plain _PlotAreaDefinition with the default view callback.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart;

public class _BuildInPlotAreaDefinitionBuilderCollection : _BuildInObjectCollection<IPlotAreaDefinitionBuilder>
{
    private static _BuildInPlotAreaDefinitionBuilderCollection _plotAreaDefinitionBuilders;

    public const string _pluginType = "PlotArea";

    /// <summary>
    /// Synchronized locks the lazy creation below, so concurrent first callers all receive the same
    /// instance.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public static _BuildInPlotAreaDefinitionBuilderCollection _buildInPlotAreaDefinitionBuilders()
    {
        if (_plotAreaDefinitionBuilders == null)
        {
            // The collection starts with an empty list and is filled with builders by the base
            // collection, not here.
            _plotAreaDefinitionBuilders = new _BuildInPlotAreaDefinitionBuilderCollection(new(), _pluginType);
        }

        return _plotAreaDefinitionBuilders;
    }

    public _BuildInPlotAreaDefinitionBuilderCollection(List<IPlotAreaDefinitionBuilder> objects, string type) : base(objects, type)
    {
    }

    protected override IPlotAreaDefinitionBuilder _convert(IPlugin plugin)
    {
        if (plugin is IPlotAreaDefinitionBuilder)
        {
            return plugin as IPlotAreaDefinitionBuilder;
        }

        return null;
    }

    public IPlotAreaDefinition _plotAreaDefinition(
        IDvDefinition dvDefinition,
        GrapeCity.DataVisualization.Options.IPlotAreaOption plotAreaOption,
        List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions,
        List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions,
        PluginCollection pluginCollection)
    {
        GrapeCity.DataVisualization.Chart._BuildInPlotAreaDefinitionBuilderCollection _builders = this;

        IPlotAreaDefinition plotAreaDefinition = null;

        // The loop stops at the first builder that returns a definition, so later builders are
        // never asked.
        foreach (var builderInfo in _builders._objects(pluginOptions, pluginCollection))
        {
            plotAreaDefinition = builderInfo.item._buildPlotAreaDefinition(dvDefinition, plotAreaOption, plotOptions);
            if (plotAreaDefinition != null)
            {
                return plotAreaDefinition;
            }
        }

        // Reached when there are no builders or every builder returned null; passing a null
        // callback selects the default _PlotAreaView builder.
        if (plotAreaDefinition == null)
        {
            return new _PlotAreaDefinition(dvDefinition, plotAreaOption, plotOptions, null);
        }

        return plotAreaDefinition;
    }
}
