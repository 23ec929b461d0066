/*
 * Builds the definition of one plot area by combining that area's options with settings shared
 * across the whole data-visualization definition. The constructor copies the config option, plugin
 * collection and image, symbol, palette and value-color providers from the given IDvDefinition. It
 * also stores the options and a view-builder callback, falling back to a static default that
 * creates a _PlotAreaView. Data schema lookups are passed on to the same IDvDefinition.
 * _PlotAreaViewModelUtility casts an IViewModel to the plot-area model or view only after
 * queryInterface accepts the interface name.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart;

public class _PlotAreaDefinition : IPlotAreaDefinition
{
    /// <summary>
    /// Default view builder used when the constructor receives a null callback; it constructs a
    /// _PlotAreaView from the two arguments it is given.
    /// </summary>
    private static readonly IPlotAreaViewBuilderCallback _callback = (dv, def) => new _PlotAreaView(dv, def);

    /// <summary>
    /// Read only by _findDataSchema; every other shared value is copied out in the constructor.
    /// </summary>
    private IDvDefinition _dvDefinition;

    private List<GrapeCity.DataVisualization.Options.IPlotOption> _theOptions;

    private IPlotAreaViewBuilderCallback _theCallback;

    private GrapeCity.DataVisualization.Options.IConfigOption _theDvConfigOption;

    private GrapeCity.DataVisualization.Options.IPlotAreaOption _thePlotAreaOption;

    private PluginCollection _thePluginCollection;

    private IImageProvider _theImageProvider;

    private ISymbolDefinitionProvider _theSymbolDefinitionProvider;

    private IPaletteColorProvider _thePaletteColorProvider;

    private IValueColorProvider _theValueColorProvider;

    public _PlotAreaDefinition(
        IDvDefinition dvDefinition,
        GrapeCity.DataVisualization.Options.IPlotAreaOption plotAreaOption,
        List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions,
        IPlotAreaViewBuilderCallback plotAreaViewBuilderCallback)
    {
        _dvDefinition = dvDefinition;
        // Shared values are read from dvDefinition once, so later changes to its properties do not
        // reach this definition; a null dvDefinition throws here.
        _dvConfigOption = dvDefinition._dvConfigOption;
        _plotAreaOption = plotAreaOption;
        _plotOptions = plotOptions;

        _pluginCollection = dvDefinition._pluginCollection;
        _imageProvider = dvDefinition._imageProvider;
        _symbolDefinitionProvider = dvDefinition._symbolDefinitionProvider;
        _paletteColorProvider = dvDefinition._paletteColorProvider;
        _valueColorProvider = dvDefinition._valueColorProvider;

        // A null callback selects the static default, so _plotAreaViewBuilderCallback is never
        // null after construction.
        _plotAreaViewBuilderCallback = plotAreaViewBuilderCallback ?? _callback;
    }

    /// <summary>
    /// The setters are private and only the constructor assigns these properties, so callers see
    /// them as read-only.
    /// </summary>
    public List<GrapeCity.DataVisualization.Options.IPlotOption> _plotOptions
    {
        get => _theOptions;
        private set => _theOptions = value;
    }

    public IPlotAreaViewBuilderCallback _plotAreaViewBuilderCallback
    {
        get => _theCallback;
        private set => _theCallback = value;
    }

    public GrapeCity.DataVisualization.Options.IConfigOption _dvConfigOption
    {
        get => _theDvConfigOption;
        private set => _theDvConfigOption = value;
    }

    public GrapeCity.DataVisualization.Options.IPlotAreaOption _plotAreaOption
    {
        get => _thePlotAreaOption;
        private set => _thePlotAreaOption = value;
    }

    public PluginCollection _pluginCollection
    {
        get => _thePluginCollection;
        private set => _thePluginCollection = value;
    }

    public IImageProvider _imageProvider
    {
        get => _theImageProvider;
        private set => _theImageProvider = value;
    }

    public ISymbolDefinitionProvider _symbolDefinitionProvider
    {
        get => _theSymbolDefinitionProvider;
        private set => _theSymbolDefinitionProvider = value;
    }

    public IPaletteColorProvider _paletteColorProvider
    {
        get => _thePaletteColorProvider;
        private set => _thePaletteColorProvider = value;
    }

    public IValueColorProvider _valueColorProvider
    {
        get => _theValueColorProvider;
        private set => _theValueColorProvider = value;
    }

    /// <summary>
    /// The lookup result, including any null for an unknown name, comes unchanged from the owning
    /// dv definition.
    /// </summary>
    public IDataSchema _findDataSchema(string name)
    {
        return _dvDefinition._findDataSchema(name);
    }
}

public class _PlotAreaViewModelUtility
{
    public static IPlotAreaModel _toPlotAreaModel(IViewModel model)
    {
        // A null from queryInterface rejects the model; if it passes but the cast fails, `as`
        // still returns null.
        if (model.queryInterface("IPlotAreaModel") == null)
        {
            return null;
        }

        return model as IPlotAreaModel;
    }

    public static IPlotAreaView _toPlotAreaView(IViewModel model)
    {
        if (model.queryInterface("IPlotAreaView") == null)
        {
            return null;
        }

        return model as IPlotAreaView;
    }
}
