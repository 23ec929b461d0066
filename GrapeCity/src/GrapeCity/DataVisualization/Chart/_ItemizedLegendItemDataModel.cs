/*
 * Holds the state of one itemized legend entry: its title text, symbol, color, option and filtered
 * flag. The title is set by _applyOption, either directly from the option's text or by evaluating
 * the legend's template. Generation parses the template and evaluates it through an
 * _ItemizedLegendItemTextProxy over this item, using the legend's format and the plot definition's
 * plugins. It then flattens the result through StringObject parsing. Because the proxy's "value"
 * token reads _title(), the default template {value} builds the new title from the title held
 * before the call.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _ItemizedLegendItemDataModel : IItemizedLegendItemDataModel, IStyleLegendItem, IColorLegendItem, IQueryInterface
    {
        private string _titleText;
        private ILegendSymbolView _symbol;
        private IColor _colorValue;
        private ILegendItemOption _option;
        private bool _isFiltered;
        protected readonly IStringFormatting _stringFormatting;

        public _ItemizedLegendItemDataModel(
            ILegendDataModel legend,
            string title,
            IStringFormatting stringFormatting
            )
        {
            _legend = legend;
            _titleText = title;
            _stringFormatting = stringFormatting;
            _isFiltered = false;
        }

        public bool _filtered { get => _isFiltered; set { if (_isFiltered != value) { _isFiltered = value; } } }
        public ILegendDataModel _legend { get; private set; }
        public string _shape { get; set; }
        public double? _size { get; set; }

        public virtual ILegendItemLabelViewBuilder _getLegendItemLabelViewBuilder()
        {
            return _LegendItemLabelViewBuilder._legendItemLabelViewBuilder();
        }

        public ILegendSymbolView _getSymbol()
        {
            // The symbol view is created on first read with null arguments and cached, so later
            // calls return the same view until _setSymbol replaces it.
            if (_symbol == null)
            {
                _symbol = new _LegendSymbolView(null, null);
            }
            return _symbol;
        }

        public void _setSymbol(ILegendSymbolView value)
        {
            _symbol = value;
        }

        public virtual List<IPlotDefinition> _relatedPlotDefinition(IPlotAreaView plotAreaView)
        {
            // The base item relates to no plot definitions, and a new empty list is returned on
            // every call.
            return new List<IPlotDefinition>();
        }

        public virtual string _title()
        {
            return _titleText;
        }

        public ILegendItemOption _getOption()
        {
            return _option;
        }

        public void _setOption(ILegendItemOption value)
        {
            _option = value;
        }

        public IColor _color()
        {
            return _colorValue;
        }

        public void _updateColor(IColor color)
        {
            if (_colorValue != color)
            {
                _colorValue = color;
            }
        }

        protected string _labelFormat()
        {
            return _legend._getDefinition()._format;
        }

        public virtual void _applyOption(ILegendItemOption option)
        {
            // Option text wins and stops here. A null option or null text falls through to
            // template generation, and a null option leaves any previously stored option in place.
            if (option != null)
            {
                _option = option;
                if (option.text != null)
                {
                    _titleText = option.text;
                    return;
                }
            }
            _titleText = _generateTitle(this);
        }

        protected virtual string _generateTitle(_ItemizedLegendItemDataModel model)
        {
            var template = _getTemplate(model);

            var templateEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();

            var syntax =
              templateEngine.parse(template);

            var proxy =
                new _ItemizedLegendItemTextProxy(model, model._labelFormat(), _stringFormatting);

            var text =
                templateEngine.evaluate(
                    syntax,
                    new _TemplateProxyAgent(
                        proxy,
                        null,
                        proxy
                        ),
                    null,
                    _legend._getDefinition()._plotDefinition._pluginCollection
                    );

            // If evaluation returns null, the title held so far is kept.
            return
                text == null ? _title()
                    : _parseText(text);
        }

        protected string _parseText(string text)
        {
            var objects = StringObject._parse(text);
            var newText = "";
            // Each parsed object's value is appended in order, so text that parses into no objects
            // yields an empty string.
            foreach (var obj in objects)
            {
                newText += obj.value;
            }
            return newText;
        }

        protected virtual string _getTemplate(_ItemizedLegendItemDataModel model)
        {
            // A null legend option, a null template or an option of another type all fall back to
            // the {value} template.
            switch (model._legend._option)
            {
                case null:
                    return "{value}";
                case GrapeCity.DataVisualization.Options.ILegendOption legendOption:
                    return legendOption.template ?? "{value}";
            }
            return "{value}";
        }

        public IQueryInterface queryInterface(string name)
        {
            // No interface name is answered, and every query returns null.
            return null;
        }
    }
}
