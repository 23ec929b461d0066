/*
 * Gathers what a plot area view needs into one object. The constructor reads the config, plugins
 * and the image, symbol, palette and value color providers from the given IDvDefinition. It keeps
 * the plot area option and plot options as passed. When no view-building callback is given, it
 * supplies one that creates a _PlotAreaView. Data schema lookups go to that same IDvDefinition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.Options;

	/// <summary>
	/// Represents plot area definition.
	/// </summary>
	public class _PlotAreaDefinition : IPlotAreaDefinition
	{
		/// <summary>
		/// Kept only so _findDataSchema can forward lookups.
		/// </summary>
		private IDvDefinition _dvDef = null;
		private List<IPlotOption> m__plotOptions = null;
		private IPlotAreaViewBuilderCallback _callback = null;
		private IConfigOption _config = null;
		private IPlotAreaOption m__plotAreaOption = null;
		private PluginCollection _plugins = null;
		private IImageProvider _imageProvider__ = null;
		private ISymbolDefinitionProvider _symbolDefinitionProvider__ = null;
		private IPaletteColorProvider _paletteColorProvider__ = null;
		private IValueColorProvider _valueColorProvider__ = null;

		/// <summary>
		/// Every property below has a private setter and is set only in the constructor, so it does
		/// not change after construction.
		/// </summary>
		public List<IPlotOption> _plotOptions
		{
			get
			{
				return m__plotOptions;
			}
			private set
			{
				m__plotOptions = value;
			}
		}

		public IPlotAreaViewBuilderCallback _plotAreaViewBuilderCallback
		{
			get
			{
				return _callback;
			}
			private set
			{
				_callback = value;
			}
		}

		public IConfigOption _dvConfigOption
		{
			get
			{
				return _config;
			}
			private set
			{
				_config = value;
			}
		}

		public IPlotAreaOption _plotAreaOption
		{
			get
			{
				return m__plotAreaOption;
			}
			private set
			{
				m__plotAreaOption = value;
			}
		}

		public PluginCollection _pluginCollection
		{
			get
			{
				return _plugins;
			}
			private set
			{
				_plugins = value;
			}
		}

		public IImageProvider _imageProvider
		{
			get
			{
				return _imageProvider__;
			}
			private set
			{
				_imageProvider__ = value;
			}
		}

		public ISymbolDefinitionProvider _symbolDefinitionProvider
		{
			get
			{
				return _symbolDefinitionProvider__;
			}
			private set
			{
				_symbolDefinitionProvider__ = value;
			}
		}

		public IPaletteColorProvider _paletteColorProvider
		{
			get
			{
				return _paletteColorProvider__;
			}
			private set
			{
				_paletteColorProvider__ = value;
			}
		}

		public IValueColorProvider _valueColorProvider
		{
			get
			{
				return _valueColorProvider__;
			}
			private set
			{
				_valueColorProvider__ = value;
			}
		}

		public _PlotAreaDefinition(IDvDefinition dvDefinition, IPlotAreaOption plotAreaOption,
			List<IPlotOption> plotOptions, IPlotAreaViewBuilderCallback plotAreaViewBuilderCallback)
		{
			this._dvDef = dvDefinition;
			// dvDefinition must not be null, because it is dereferenced here. Its properties are
			// read once, so later replacing them on dvDefinition is not seen by this object.
			this._dvConfigOption = dvDefinition._dvConfigOption;
			_plotAreaOption = plotAreaOption;
			_plotOptions = plotOptions;
			_pluginCollection = dvDefinition._pluginCollection;
			_imageProvider = dvDefinition._imageProvider;
			_symbolDefinitionProvider = dvDefinition._symbolDefinitionProvider;
			_paletteColorProvider = dvDefinition._paletteColorProvider;
			_valueColorProvider = dvDefinition._valueColorProvider;

			// A null callback, as passed by the built-in builder collection's fallback, is
			// replaced by a lambda that builds a _PlotAreaView from the callback's two arguments.
			_plotAreaViewBuilderCallback = plotAreaViewBuilderCallback != null ? plotAreaViewBuilderCallback :
				(a, b) =>
			{
				return new _PlotAreaView(a, b);
			};
		}

		public IDataSchema _findDataSchema(string name)
		{
			// Passes the name through unchanged, so how a null or unknown name is handled depends
			// on dvDefinition.
			return _dvDef._findDataSchema(name);
		}
	}
}
