/*
 * Combines legend data models into one merged model and builds overlay legends for a plot.
 * `_MergedLegendDataModel` absorbs two models, merging their definitions, label builders and kind
 * flags; its first definition supplies the visual type and colors. `_OverlayColorLegendBuilder`
 * collects legend overlay definitions from a plot definition, reduces them to one with
 * `LegendOverlayDefinitionsMerger`, and wraps that in an itemized overlay model.
 * `_BuildInOverlayLegendDataModelBuilderCollection` is a lazily created shared collection that
 * asks its builders in turn and keeps the first model produced.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
	public abstract class _MergedLegendDataModel : IMergedLegendDataModel, ILegendDataModel, IQueryInterface, IColorLegend {
		public GrapeCity.DataVisualization.Options.ILegendOption _option { get; private set; }
		public List<ILegendDefinition> _definitions { get; private set; }

		public ILegendAdopter _adopter { get; private set; }
		public _LegendLabelBuilder _labelBuilder { get; private set; }
		/// <summary>
		/// Bit flags gathered from the merged models with OR, starting at 0.
		/// </summary>
		private int _kindValue;
		/// <summary>
		/// Order matters: a's definitions are pushed before b's, so a's first definition lands at
		/// index 0 and drives `_getDefinition`, `_visualType` and `_getColorIterator`; adopter and
		/// option are taken from a only.
		/// </summary>
		public _MergedLegendDataModel(ILegendDataModel a, ILegendDataModel b) {
		   this._definitions = new List<ILegendDefinition>();
		   this._pushDefinition(a);
		   this._pushDefinition(b);
		   this._adopter = a._adopter;
		   this._option = a._option;

		   // label builder
		   this._labelBuilder = new _LegendLabelBuilder();
		   this._labelBuilder._addLabelBuilder(a._labelBuilder);
		   this._labelBuilder._addLabelBuilder(b._labelBuilder);

		   this._kindValue = 0;
		   // Kinds are ORed, so kinds 1 and 2 give 3, and a repeated flag leaves the value
		   // unchanged.
		   this._applyKind(a._kind());
		   this._applyKind(b._kind());

		}
		/// <summary>
		/// A single model contributes its one definition, a merged model contributes its definition
		/// list, and a model of any other kind adds nothing.
		/// </summary>
		private void _pushDefinition(ILegendDataModel a) {
			if (a is ISingleLegendDataModel) {
				var model = a as ISingleLegendDataModel;
				this._definitions.push(model._definition);
			} else if (a is IMergedLegendDataModel) {
				var model = a as IMergedLegendDataModel;
				this._definitions.push(model._definitions.toArray());
			}
		}

		public void _applyKind(int kind) {
			this._kindValue |= kind;
		}
		public int _kind() {
			return this._kindValue;
		}

		public ILegendDefinition _getDefinition() {
			return this._definitions.get(0);
		}

		public string _visualType() {
			return this._getDefinition()._legendVisualType;
		}
		protected ILegendSymbolView _getLegendSymbol(ILegendDefinition definition) {
			return definition._plotDefinition._legendSymbolViewBuilder._buildLegendSymbolView(
				definition._plotDefinition
			);
		}
		public bool _getAvailable() {
			return true;
		}
		/// <summary>
		/// Keeps only the plot views whose definition is one of the plot definitions behind the
		/// merged legend definitions, found by `indexOf`.
		/// </summary>
		public List<IPlotView> _findRelatedPlotViews(IPlotAreaView plotAreaView) {
			List<IPlotDefinition> plotDefinitions = this._definitions.map(a => a._plotDefinition);
			return plotAreaView._getPlotViews().filter(a => plotDefinitions.indexOf(a._getDefinition()) >= 0);
		}
		public void _refresh(IPlotAreaView plotAreaView) {
		}
		/// <summary>
		/// Uses the first definition's plot color iterator and falls back to the plot area's
		/// iterator when the plot has none.
		/// </summary>
		public IColorIterator _getColorIterator(IPlotAreaView plotAreaView) {
			var definition = this._definitions.get(0);
			IColorIterator colorIterator = definition._plotDefinition.colorIterator();
			if (colorIterator == null) {
				colorIterator = plotAreaView._colorIterator;
			}
			return colorIterator;
		}
		/// <summary>
		/// Answers only the name "IColorLegend", and only when `_LegendUtility` reports this legend
		/// as a Color legend; any other request gets null.
		/// </summary>
		public IQueryInterface queryInterface(string name) {
			if (name == "IColorLegend" && _LegendUtility._isType(this, GrapeCity.DataVisualization.Options.LegendType.Color)) {
				return this;
			}
			return null;
		}
	}
}

// Merge ILegendDefinition to one object
namespace GrapeCity.DataVisualization.Chart {
	public class LegendOverlayDefinitionsMerger : ILegendDefinitionsMerger {
		/// <summary>
		/// Null or empty input gives null; otherwise the first definition wins and the rest are
		/// ignored.
		/// </summary>
		public ILegendDefinition _merge(List<ILegendDefinition> definitions) {
			if (definitions == null || definitions.Count == 0) {
				return null;
			}
			return definitions.get(0);
		}
	}
}

namespace GrapeCity.DataVisualization.Chart {

/****************************************************************************
 * _BuildInOverlayLegendDataModelBuilderCollection
 ***************************************************************************/

public class _BuildInOverlayLegendDataModelBuilderCollection : _BuildInObjectCollection<IOverlayLegendDataModelBuilder> {
	public const string _pluginType = "OverlayLegendDataModel";
	private static _BuildInOverlayLegendDataModelBuilderCollection _overlayLegendDataModelBuilders;
	/// <summary>
	/// Synchronized so that concurrent first calls create a single shared instance, which is cached
	/// in the static field and returned on every later call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public static _BuildInOverlayLegendDataModelBuilderCollection _defaultBuildInOverlayLegendDataModelBuilders() {
		if (_BuildInOverlayLegendDataModelBuilderCollection._overlayLegendDataModelBuilders != null) {
			return _BuildInOverlayLegendDataModelBuilderCollection._overlayLegendDataModelBuilders;
		}
		_BuildInOverlayLegendDataModelBuilderCollection._overlayLegendDataModelBuilders = new _BuildInOverlayLegendDataModelBuilderCollection(new List<IOverlayLegendDataModelBuilder> {
			new _OverlayColorLegendBuilder()
		}, _BuildInOverlayLegendDataModelBuilderCollection._pluginType);
		return _BuildInOverlayLegendDataModelBuilderCollection._overlayLegendDataModelBuilders;
	}
	public _BuildInOverlayLegendDataModelBuilderCollection(List<IOverlayLegendDataModelBuilder> objects, string type) : base(objects, type) {
	}
	protected override IOverlayLegendDataModelBuilder _convert(IPlugin plugin) {
		if (plugin is IOverlayLegendDataModelBuilder) {
			return plugin as IOverlayLegendDataModelBuilder;
		}
		return null;
	}
	/// <summary>
	/// Asks each builder from `_objects` in the order given, using the options and plugin
	/// collection; the first non-null model is returned, and null if every builder declines.
	/// </summary>
	public ILegendDataModel _overlayLegendDataModel(IPlotDefinition plotDefinition, ILegendOptionPickPolicy legendOptionPickPolicy, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options, PluginCollection pluginCollection = null) {
		ILegendDataModel legendDataModel = null;
		ILegendDataModel legendDataModelBuilder = null;
		foreach (var objectInfo in this._objects(options, pluginCollection)) {
			legendDataModel = objectInfo.item._buildOverlayLegendDataModel(plotDefinition, legendOptionPickPolicy);
			if (legendDataModel != null) {
				legendDataModelBuilder = legendDataModel;
				break;
			}
		}
		return legendDataModelBuilder;
	}
}

}

namespace GrapeCity.DataVisualization.Chart {
	public class _OverlayColorLegendBuilder : IOverlayLegendDataModelBuilder, IQueryInterface {
		public ILegendDataModel _buildOverlayLegendDataModel(
			IPlotDefinition plotDefinition, ILegendOptionPickPolicy legendOptionPickPolicy
		) {
			// A null result means this plot has no legend overlay, letting the collection move on
			// to the next builder.
			List<IOverlayDefinition> overlayDefinitions = plotDefinition._overlayDefinitions();
			ILegendDefinition definition = this._getLegendDefinition(overlayDefinitions);
			if (definition == null) {
				return null;
			}
			// The option is picked by the plot option's name with the Overlay legend type.
			return new _OverlayItemizedLegendDataModel(
				definition, legendOptionPickPolicy._getOption(definition._plotDefinition._plotOption.name, GrapeCity.DataVisualization.Options.LegendType.Overlay)
			);
		}
		/// <summary>
		/// A null list gives null; overlays that are not `ILegendOverlayDefinition` are skipped,
		/// and if none qualify the merger receives an empty list and also returns null.
		/// </summary>
		protected ILegendDefinition _getLegendDefinition(List<IOverlayDefinition> overlayDefinitions) {
			List<ILegendDefinition> definitions = new List<ILegendDefinition>();
			if (overlayDefinitions == null) {
				return null;
			}
			foreach (IOverlayDefinition overlayDefinition in overlayDefinitions) {
				if (!(overlayDefinition is ILegendOverlayDefinition)) {
					continue;
				}
				ILegendOverlayDefinition legendOverlayDefinition = overlayDefinition as ILegendOverlayDefinition;
				definitions.push(legendOverlayDefinition._legendOverlayDefinition);
			}
			return new LegendOverlayDefinitionsMerger()._merge(definitions);
		}
		/// <summary>
		/// Answers only "IOverlayLegendDataModelBuilder"; other names get null.
		/// </summary>
		public IQueryInterface queryInterface(string name) {
			if (name == "IOverlayLegendDataModelBuilder") {
				return this;
			}
			return null;
		}
	}
}
