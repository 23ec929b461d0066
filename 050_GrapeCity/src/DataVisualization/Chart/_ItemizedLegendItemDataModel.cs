/*
 * Holds one itemized legend entry's state (title, option, color, symbol, shape, size and filtered
 * flag) and builds its title text. _applyOption takes the title from the option's text when
 * present. Otherwise it generates the title by parsing the legend's template, "{value}" by
 * default, and evaluating it against an _ItemizedLegendItemTextProxy over the item. The proxy's
 * "value" token reads the current title, and the result is flattened through StringObject._parse.
 * The legend is fixed at construction, while the symbol view is created on first request.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendItemDataModel : IItemizedLegendItemDataModel, IStyleLegendItem, IColorLegendItem, IQueryInterface
    {
        private bool _filteredV;
        protected readonly IStringFormatting _stringFormatting;

        //构造器
        public _ItemizedLegendItemDataModel(ILegendDataModel legend, string title, IStringFormatting stringFormatting)
        {
            _legend = legend;
            _title_ = title;
            _stringFormatting = stringFormatting;
            _filteredV = false;
        }

        public bool _filtered
        {
            get
            {
                return _filteredV;
            }
            set
            {
                if (_filteredV != value)
                {
                    _filteredV = value;
                }
            }
        }

        private string _title_;

        public ILegendDataModel _legend
        {
            get;
            private set;
        }

        public string _shape
        {
            get;
            set;
        }

        public double? _size
        {
            get;
            set;
        }

        public virtual ILegendItemLabelViewBuilder _getLegendItemLabelViewBuilder()
        {
            return _LegendItemLabelViewBuilder._legendItemLabelViewBuilder();
        }

        private ILegendSymbolView _symbolView;

        public ILegendSymbolView _getSymbol()
        {
            // A default symbol view with null arguments is created lazily and kept. After
            // _setSymbol(null), the next call creates a fresh default.
            if (_symbolView == null)
            {
                _symbolView = new _LegendSymbolView(null, null);
            }
            return _symbolView;
        }

        public void _setSymbol(ILegendSymbolView value)
        {
            _symbolView = value;
        }

        public virtual List<IPlotDefinition> _relatedPlotDefinition(IPlotAreaView plotAreaView)
        {
            // The base version returns a new empty list on each call.
            return new List<IPlotDefinition>();
        }

        public virtual string _title()
        {
            return _title_;
        }

        private ILegendItemOption _option;

        public ILegendItemOption _getOption()
        {
            return _option;
        }

        public void _setOption(ILegendItemOption value)
        {
            _option = value;
        }

        private IColor _color_;

        public IColor _color()
        {
            return _color_;
        }

        public void _updateColor(IColor color)
        {
            if (_color_ != color)
            {
                _color_ = color;
            }
        }

        public virtual void _applyOption(ILegendItemOption option)
        {
            // With no option, the stored option stays as it was and only the title is regenerated.
            if (option == null)
            {
                _title_ = _generateTitle(this);
            }
            else
            {
                _option = option;
                // Option text takes priority over any template; text "Sales" sets the title to
                // "Sales" with no evaluation.
                if (option.text != null)
                {
                    _title_ = option.text;
                }
                else
                {
                    _title_ = _generateTitle(this);
                }
            }
        }

        protected virtual string _generateTitle(_ItemizedLegendItemDataModel model)
        {
            string result = null;
            string template = _getTemplate(model);
            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            ITemplateSyntaxExpression expression = engine.parse(template);
            // Because the proxy's "value" token reads _title(), the default template "{value}"
            // turns the current title into itself, formatted with the legend definition's format.
            var proxy = new _ItemizedLegendItemTextProxy(model, model._labelFormat(), _stringFormatting);
            var pluginCollection = _legend._getDefinition()._plotDefinition._pluginCollection;
            // The same proxy serves as both the token source and the format source of the agent.
            result = engine.evaluate(expression, new _TemplateProxyAgent(proxy, null, proxy), null, pluginCollection);
            if (result != null)
            {
                return _parseText(result);
            }
            // A null evaluation leaves the title as it was, since _title() returns the current
            // one.
            return _title();
        }

        protected string _parseText(string text)
        {
            // Joins the value of every parsed segment in order; an empty list gives "".
            var list = StringObject._parse(text);
            string result = "";
            foreach (var item in list)
            {
                result += item.value;
            }
            return result;
        }

        protected string _labelFormat()
        {
            return _legend._getDefinition()._format;
        }

        protected virtual string _getTemplate(_ItemizedLegendItemDataModel model)
        {
            // The template comes from the legend's option on the model, not from this item's own
            // option.
            var option = model._legend._option;
            if (option != null && option.template != null)
            {
                return option.template;
            }
            return "{value}";
        }


        public IQueryInterface queryInterface(string name)
        {
            // Returns null for every name, unlike the text proxy.
            return null;
        }
    }
}
