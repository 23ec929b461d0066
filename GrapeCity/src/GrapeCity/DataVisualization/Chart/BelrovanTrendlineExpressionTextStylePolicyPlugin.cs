/*
 * Builds the text style for trendline expression labels. It starts from a fresh style with fixed
 * font and color defaults, recolors the text from the trendline's stroke, then applies the
 * supplied text style option last. The class acts as its own builder:
 * `_buildTrendlineExpressionTextStylePolicy` returns the same instance, and `queryInterface`
 * resolves three interface names to it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class BelrovanTrendlineExpressionTextStylePolicyPlugin : ITrendlineExpressionTextStylePolicy, ITrendlineExpressionTextStylePolicyBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance created once by the static constructor; it carries priority 0.
        /// </summary>
        public static readonly BelrovanTrendlineExpressionTextStylePolicyPlugin defaultPlugin;

        public BelrovanTrendlineExpressionTextStylePolicyPlugin()
        {
            PluginName = "BelrovanTrendlineExpressionTextStylePolicyPlugin";
            PluginType = "TrendlineExpressionTextStylePolicyBuilder";
            priority = 0.0;
        }
        /// <summary>
        /// The text color follows the trendline stroke: a solid CSS color is used as is, and a
        /// linear or radial gradient gives its first color stop. Any other stroke, or a gradient
        /// with no stops, keeps the black default. The option is applied last, so its settings win
        /// over both the defaults and the stroke color.
        /// </summary>
        public IStyle _getTextStyle(ITextStyleOption textStyleOption, _CartesianFunctionalTrendlineOverlayItemView trendlineItem)
        {
            IStyle style = _StyleUtility._buildStyle(null);
            style.fontFamily = "MathJax_Main";
            style.textFill = "#000000";
            style.fontStyle = FontStyle.Italic;
            style.fontSize = "14px";
            IColor stroke = trendlineItem._getStyle().stroke;
            if (stroke is _CssColor)
                style.textFill = (stroke as _CssColor).color;
            else if (stroke is _LinearGradientColor && (stroke as _LinearGradientColor).colorStops.Count > 0)
                style.textFill = (stroke as _LinearGradientColor).colorStops.get(0).color;
            else if (stroke is _RadialGradientColor && (stroke as _RadialGradientColor).colorStops.Count > 0)
                style.textFill = (stroke as _RadialGradientColor).colorStops.get(0).color;
            _OptionUtility._applyTextStyleOption(style, textStyleOption);
            return style;
        }

        public ITrendlineExpressionTextStylePolicy _buildTrendlineExpressionTextStylePolicy()
        {
            return this;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public IQueryInterface queryInterface(string name)
        {
            // Names are compared exactly, and "IQueryInterface" is not in the list, so asking for
            // it returns null.
            if (name == "ITrendlineExpressionTextStylePolicy" || name == "ITrendlineExpressionTextStylePolicyBuilder" || name == "IPlugin")
                return this;
            return null;
        }
    
        static BelrovanTrendlineExpressionTextStylePolicyPlugin()
        {
            defaultPlugin = new BelrovanTrendlineExpressionTextStylePolicyPlugin();
        }
    }
}
