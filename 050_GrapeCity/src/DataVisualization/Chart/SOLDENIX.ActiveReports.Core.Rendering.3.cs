/*
 * Legend data for a chart: a merged value legend model, a legend item keyed by a data value, a
 * policy that picks legend options, and a text proxy for range items. The value item builds its
 * title by parsing a text template and evaluating it against a proxy that exposes the item's
 * fields. The option policy sorts options into merge and normal lists once, at construction. Later
 * lookups try merge options before normal ones, and each normal option is consumed as it is handed
 * out. The range proxy answers the "from" and "to" template tokens with the range item's start and
 * end values.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
	/// <summary>
	/// Both merged models go straight to the base; the only addition is a settable symbol
	/// definition iterator, which nothing here reads.
	/// </summary>
	public class _MergedValueLegendDataModel : _MergedItemizedLegendDataModel<_ItemizedValuePointLegendItem> {
		private ISymbolDefinitionIterator symbolDefinitionIterator;
		public _MergedValueLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base (a, b) {
		}
		public ISymbolDefinitionIterator __symbolDefinitionIterator {
			get {
				return this.symbolDefinitionIterator;
			}
			set {
				this.symbolDefinitionIterator = value;
			}
		}
		}
	/// <summary>
	/// Key and value are set only by the constructor and are read-only from outside.
	/// </summary>
	public class _ItemizedValuePointLegendItem : _ItemizedPointLegendItemDataModel, IValueLegendItemDataModel, IItemizedPointLegendItemDataModel, IItemizedLegendItemDataModel, IStyleLegendItem, IColorLegendItem, IQueryInterface {
		private GrapeCity.DataVisualization.Options.DataValueType _key;
		private GrapeCity.DataVisualization.Options.DataValueType _value;
		public GrapeCity.DataVisualization.Options.DataValueType key {
			get {
				return _key;
			}
			private set {
				_key = value;
			}
		}
		public GrapeCity.DataVisualization.Options.DataValueType value {
			get {
				return _value;
			}
			private set {
				_value = value;
			}
		}
		/// <summary>
		/// The model is cast to this item type and its template is parsed by the default engine.
		/// The result is evaluated through a text proxy built from the item's label format, with no
		/// config plugin options and with the plot definition's plugin collection. A non-null
		/// result is passed through _parseText, and a null result falls back to _title().
		/// </summary>
		protected override string _generateTitle(_ItemizedLegendItemDataModel model) {
			var item = model as _ItemizedValuePointLegendItem;
			var template = _getTemplate(item);
			var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
			var templateSyntaxExpression = syntaxEngine.parse(template);
			var templateProxyAgent = new _ItemizedValuePointLegendItemTextProxy(item, item._labelFormat(), _stringFormatting);
			List<GrapeCity.DataVisualization.Options.IConfigPluginOption> configPluginOption = null;
			var pluginCollection = model._legend._getDefinition()._plotDefinition._pluginCollection;
			var evaluate = syntaxEngine.evaluate(templateSyntaxExpression, new _TemplateProxyAgent(templateProxyAgent, null, templateProxyAgent), configPluginOption, pluginCollection);
			if (evaluate != null) {
			return this._parseText(evaluate);
			}
			return this._title();
		}
		/// <summary>
		/// Point views whose model is empty are dropped, so they are never linked to this legend
		/// item.
		/// </summary>
		public override List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView) {
			return TypeScript.ArrayExtension.filter<IPointView>(base._getRelatedPointViews(plotAreaView), pointView => !pointView._isEmptyModel());
		}
		public _ItemizedValuePointLegendItem(ILegendDataModel legend, string title, GrapeCity.DataVisualization.Options.DataValueType key, GrapeCity.DataVisualization.Options.DataValueType value, IStringFormatting stringFormatting) : base (legend, title, stringFormatting) {
			this.key = key;
			this.value = value;
		}
		public override GrapeCity.DataVisualization.Options.DataValueType _dataPointKey() {
			return _ItemizedValuePointLegendItem._generateKey(key);
		}
		/// <summary>
		/// The key is returned unchanged, so _dataPointKey equals the key given to the constructor.
		/// </summary>
		public static GrapeCity.DataVisualization.Options.DataValueType _generateKey(GrapeCity.DataVisualization.Options.DataValueType key) {
			return key;
		}
	}
	/// <summary>
	/// Options with a null merge go to the normal list and all others go to the merge list, keeping
	/// their input order.
	/// </summary>
	public class _LegendOptionPickPolicy : ILegendOptionPickPolicy {
		
		private List<GrapeCity.DataVisualization.Options.ILegendOption> _mergeOptions;
		public List<GrapeCity.DataVisualization.Options.ILegendOption> mergeOptions {
			get {
				return _mergeOptions;
			}
			private set {
				_mergeOptions = value;
			}
		}
		private List<GrapeCity.DataVisualization.Options.ILegendOption> normalLegendOptions;
		public List<GrapeCity.DataVisualization.Options.ILegendOption> _normalLegendOptions {
			get {
				return normalLegendOptions;
			}
			private set {
				normalLegendOptions = value;
			}
		}
		public _LegendOptionPickPolicy(List<GrapeCity.DataVisualization.Options.ILegendOption> legendOptions) {
			this.mergeOptions = new List<GrapeCity.DataVisualization.Options.ILegendOption>();
			this._normalLegendOptions = new List<GrapeCity.DataVisualization.Options.ILegendOption>();
			
			foreach (var option in legendOptions) {
				if (option.merge == null) {
				TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Options.ILegendOption>(this._normalLegendOptions, new GrapeCity.DataVisualization.Options.ILegendOption[] { option });
				}
				else {
				TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Options.ILegendOption>(this.mergeOptions, new GrapeCity.DataVisualization.Options.ILegendOption[] { option });
				}
			}
		}
		/// <summary>
		/// A merge option that names both the plot and the type wins; otherwise the first remaining
		/// normal option of that type is used, or null if there is none.
		/// </summary>
		public GrapeCity.DataVisualization.Options.ILegendOption _getOption(string plotName, GrapeCity.DataVisualization.Options.LegendType type) {
			GrapeCity.DataVisualization.Options.ILegendOption resultOption = default;
			resultOption = this._getMergeOption(plotName, type);
			if (resultOption == null) {
			resultOption = this._getNormalOption(type);
			}
			return resultOption;
		}
		/// <summary>
		/// Options are scanned in list order and the first match is returned; merge options are
		/// never removed, so the same one can be returned again.
		/// </summary>
		private GrapeCity.DataVisualization.Options.ILegendOption _getMergeOption(string plotName, GrapeCity.DataVisualization.Options.LegendType type) {
			foreach (var option in this.mergeOptions) {
				foreach (var legendTypeOption in option.merge) {
				if (plotName == legendTypeOption.plotName && type == legendTypeOption.type) {
				return option;
				}
				}
			}
			return null;
		}
		/// <summary>
		/// A matched normal option is spliced out of the list, so each one is returned at most
		/// once. For example, with normal options [A, B], both of type X, the first call for X
		/// returns A and leaves [B]; the second returns B; the third returns null.
		/// </summary>
		private GrapeCity.DataVisualization.Options.ILegendOption _getNormalOption(GrapeCity.DataVisualization.Options.LegendType type) {
			var normalLegendOptionIndex = 0;
			while (normalLegendOptionIndex < this._normalLegendOptions.Count) {
				if (TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Options.ILegendOption>(this._normalLegendOptions, normalLegendOptionIndex).type == type) {
				// Splice removes the single element at the match index and returns the removed
				// elements, so element 0 is the matched option.
				return TypeScript.ArrayExtension.get<GrapeCity.DataVisualization.Options.ILegendOption>(TypeScript.ArrayExtension.splice<GrapeCity.DataVisualization.Options.ILegendOption>(this._normalLegendOptions, normalLegendOptionIndex, 1, new GrapeCity.DataVisualization.Options.ILegendOption[0]), 0);
				}
			else {
			normalLegendOptionIndex++;
			}
			}
			return null;
		}
		}
	public class _ItemizedRangePointLegendItemTextProxy : _ItemizedLegendItemTextProxy {
		public _ItemizedRangePointLegendItemTextProxy(_ItemizedLegendItemDataModel item, string format, IStringFormatting stringFormatting) : base (item, format, stringFormatting) {
		}
		public _ItemizedRangePointLegendItem _itemizedRangePointLegendItem() {
			return this._item as _ItemizedRangePointLegendItem;
		}
		/// <summary>
		/// Only "from" and "to" are handled, giving the range item's start and end as formatted
		/// data values; path and index are ignored, and any other token yields null.
		/// </summary>
		public override IValue getTokenValue(string token, string path, double? index = null) {
			switch (token) {
				case "from":
				 {
					return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)this._itemizedRangePointLegendItem().start, this._stringFormatting);
				}
				case "to":
				 {
					return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)this._itemizedRangePointLegendItem().end, this._stringFormatting);
				}
			}
			return null;
		}
	}
}
