/*
 * Describes one plot before it becomes views: its option, its config and plot area options, its
 * color, image and data providers, its data and view builders, its encodings, overlays, data
 * labels, axis options and layout. Other capabilities are found by name through IQueryInterface.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;		

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotDefinition : IQueryInterface
	{
		IConfigOption _dvConfigOption { get; }
		IPlotAreaOption _plotAreaOption { get; }
		IPlotConfigOption _plotConfigOption { get; }
		PluginCollection _pluginCollection { get; }
		IPaletteColorProvider _paletteColorProvider { get; }
		IValueColorProvider _valueColorProvider { get; }
		IImageProvider _imageProvider { get; }
		IDataSchema _dataSchema { get; }
		IPlotDataBuilder _plotDataBuilder { get; }
		/// <summary>
		/// This builder takes this same definition in IPlotViewBuilder._buildPlotView, along with a
		/// layout view and a data model.
		/// </summary>
		IPlotViewBuilder _plotViewBuilder { get; }
		IHoverBehaviorPolicy _hoverBehaviorPolicy { get; }

		string _getDataModelType();
		string _getType();
		string _getCoordinateSystemType();
		IEncodingsDefinition _getEncodingsDefinition();
		List<IOverlayDefinition> _overlayDefinitions();
		List<IDataLabelDefinition> _dataLabelDefinitions();
		List<ISymbolDefinitionProvider> _getSymbolDefinitionProviderList();
		
		IPlotOption _plotOption { get;}
		ILayoutDefinition _layoutDefinition { get; }
		/// <summary>
		/// This is the only member here with a setter, so a plot's coordinate system can be
		/// assigned after the definition is created.
		/// </summary>
		ICoordinateSystemDefinition coordinateSystemDefinition { get; set; }
		List<IAxisOption> _axisOptions { get; }
		IInnerPlotAreaDefinition plotAreaDefinitionOfPoint { get; }
		ILegendSymbolViewBuilder _legendSymbolViewBuilder { get; }
		ILegendAdopter _legendAdopter { get; }
		IColorIterator colorIterator();

	}

}
