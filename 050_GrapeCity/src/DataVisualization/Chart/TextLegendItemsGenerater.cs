/*
 * Makes the legend entry for a text annotation, where the symbol carries only a text colour. The
 * label and colour are fixed once in the constructor from the text overlay option, and generation
 * then either skips the entry or builds one item.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class TextLegendItemsGenerater : IAnnotationLegendItemsGenerater
    {
        private readonly string _label;
        private readonly string _color;

        public TextLegendItemsGenerater(ITextOverlayOption option)
        {
            _label = option.label;
            // The colour falls back to "black" when there is no text style or its colour is null
            // or empty; for example, a style with color "" still yields black.
            _color = option.textStyle != null
                ? option.textStyle.color != null && option.textStyle.color != "" ? option.textStyle.color : "black"
                : "black";
        }

        public List<_ItemizedLegendItemDataModel> _generate(_ItemizedLegendDataModel legend)
        {
            return _generate0(legend);
        }

        List<_ItemizedLegendItemDataModel> _generate0(_ItemizedLegendDataModel legend)
        {
            // A null or empty label produces an empty list, so text annotations without a label
            // stay out of the legend.
            switch (_label)
            {
                case null:
                case "":
                    return new List<_ItemizedLegendItemDataModel>();
                default:
                {
                    // The colour string is wrapped in a CSS colour, and that colour is the only
                    // input to the text symbol.
                    var annotationStyle = new _OverlayTextSymbol(new _CssColor(_color));
                    var formatting =
                        _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,
                            legend._definition._plotDefinition._pluginCollection);
                    return new List<_ItemizedLegendItemDataModel>
                        { new _OverlayGeneralLegendItem(legend, annotationStyle, _label, formatting) };
                }
            }
        }
    }
}
