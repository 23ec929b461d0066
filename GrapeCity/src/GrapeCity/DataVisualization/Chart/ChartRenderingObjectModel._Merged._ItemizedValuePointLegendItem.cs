/*
 * Defines a merged value legend model that carries a settable symbol-definition iterator, and the
 * legend item for a single key/value point. The item builds its title by parsing its template with
 * the default syntax engine. It then evaluates that template against a text proxy and the plot's
 * plugin collection, and falls back to the plain title when evaluation yields null. Related point
 * views leave out empty models, and the item's data-point key is its key unchanged.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MergedValueLegendDataModel : _MergedItemizedLegendDataModel<_ItemizedValuePointLegendItem>
    {
        public _MergedValueLegendDataModel(ILegendDataModel a, ILegendDataModel b) : base(a, b)
        {
        }

        /// <summary>
        /// This stays null until a caller assigns it through __symbolDefinitionIterator.
        /// </summary>
        private ISymbolDefinitionIterator _symbolDefinitionIterator;
        public ISymbolDefinitionIterator __symbolDefinitionIterator
        {
            get
            {
                return _symbolDefinitionIterator;
            }

            set
            {
                _symbolDefinitionIterator = value;
            }
        }
    }

    public class _ItemizedValuePointLegendItem : _ItemizedPointLegendItemDataModel, IValueLegendItemDataModel, IItemizedPointLegendItemDataModel, IItemizedLegendItemDataModel, IStyleLegendItem, IColorLegendItem, IQueryInterface
    {
        /// <summary>
        /// key and value are assigned only in the constructor, because their setters are private.
        /// </summary>
        private DataValueType _key;
        public DataValueType key
        {
            get
            {
                return _key;
            }

            private set
            {
                _key = value;
            }
        }
        private DataValueType _value;
        public DataValueType value
        {
            get
            {
                return _value;
            }

            private set
            {
                _value = value;
            }
        }
        protected override string _generateTitle(_ItemizedLegendItemDataModel model)
        {
            var item = model as _ItemizedValuePointLegendItem;
            var template = _getTemplate(item);
            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            // The template is parsed once per call, so changing the template affects the next
            // generated title.
            var syntaxTree = syntaxEngine.parse(template);
            // The proxy gets the item's label format, so the tokens it resolves are formatted with
            // that format.
            var textProxy = new _ItemizedValuePointLegendItemTextProxy(item, item._labelFormat(), _stringFormatting);
            var context = null as List<IConfigPluginOption>;
            var plugins = model._legend._getDefinition()._plotDefinition._pluginCollection;
            // The same proxy fills both proxy slots of the agent, the identifier proxy is left at
            // its default, and the context is passed as null.
            var evaluatedText = syntaxEngine.evaluate(syntaxTree, new _TemplateProxyAgent(textProxy, default(IIdentifierProxy), textProxy), context, plugins);
            if (evaluatedText != null)
            {
                // Non-null template output is passed through _parseText before it becomes the
                // title.
                return _parseText(evaluatedText);
            }
            else
            {
                return _title();
            }
        }

        public override List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView)
        {
            // Keeps only the base class's related views whose model is not empty.
            return base._getRelatedPointViews(plotAreaView).filter(a => !a._isEmptyModel());
        }

        public _ItemizedValuePointLegendItem(ILegendDataModel legend, string title, DataValueType key, DataValueType value, IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
        {
            this.key = key;
            this.value = value;
        }

        public override DataValueType _dataPointKey()
        {
            return _generateKey(key);
        }

        public static DataValueType _generateKey(DataValueType key)
        {
            // Returns the key unchanged, so _dataPointKey always equals key.
            return key;
        }
    }
}
