/*
 * Builds the label view that shows a trendline's expressions, registered as an
 * "OverlayTrendlineExpression" plugin with priority 10. A typed equation option is used directly.
 * Otherwise, a JSON-backed text option is rebuilt as an equation option, and a view is made only
 * if that option sets equation text, a style whose option() has a value, a left, or a top. If none
 * of these is set it returns null, so no custom expression label is produced.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using System.Text.Json;
    using GrapeCity.DataVisualization.Options;

    /// <inherit/>
    public class TrendlineExpressionPlugin : IOverlayTrendlineExpressionPlugin, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Default instance of TrendlineExpressionPlugin.
        /// </summary>
        public static readonly TrendlineExpressionPlugin defaultPlugin = new TrendlineExpressionPlugin();

        /// <inherit/>
        public TrendlineExpressionPlugin()
        {
            this.PluginName = "CustomTrendlineExpression";
            this.PluginType = "OverlayTrendlineExpression";
            this.priority = 10;
        }

        /// <inherit/>
        public IExpressionsLabelView buildTrendlineExpression(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineTextOption option)
        {
            // Typed equation options skip the JSON rebuilding below.
            if (option is ITrendlineEquationOption)
            {
                return new _EquationLabelView(ownerView, expressions, option as ITrendlineEquationOption);
            }
            // An option that is neither an equation option nor JSON-backed produces no view.
            if (!(option is Options.IJsonOption))
            {
                return null;
            }
            // Rebuilds an equation option from the text option's JSON so that the
            // equation-specific fields checked below can be read.
            var equationOption = new Options._TrendlineEquationOption((option as Options._TrendlineTextOption).json, false);
            if (equationOption.equationText != null)
            {
                return new _EquationLabelView(ownerView, expressions, equationOption);
            }
            // A style object is not enough on its own: its option() must also return a value.
            if (equationOption.style != null)
            {
                JsonElement? styleJson = equationOption.style.option();
                if (styleJson.HasValue)
                {
                    return new _EquationLabelView(ownerView, expressions, equationOption);
                }
            }
            // Either coordinate on its own is enough here. For example, left = 20 with no top
            // still yields a view, although _EquationLabelView uses the fixed position only when
            // both are set.
            double? position = equationOption.left;
            if (position.HasValue)
            {
                return new _EquationLabelView(ownerView, expressions, equationOption);
            }
            position = equationOption.top;
            if (position.HasValue)
            {
                return new _EquationLabelView(ownerView, expressions, equationOption);
            }
            // Reached when the JSON asks for no equation text, style, or position.
            return null;
        }

        /// <inherit/>
        public string PluginName { get; private set; }

        /// <inherit/>
        public string PluginType { get; private set; }

        /// <inherit/>
        public double priority { get; private set; }

        /// <inherit/>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayTrendlineExpressionPlugin")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
