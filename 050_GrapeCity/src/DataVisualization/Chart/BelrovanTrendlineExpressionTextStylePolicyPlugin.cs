/*
 * Builds the text style for a trendline's expression label. It starts from an empty style set to a
 * fixed font family, black italic 14px text, then takes the text colour from the trendline's
 * stroke. A plain CSS colour is used as it is, and a linear or radial gradient gives its first
 * colour stop. The text style option is applied last. The class acts as both the policy and its
 * builder, and one shared instance is built by the static constructor.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class BelrovanTrendlineExpressionTextStylePolicyPlugin : ITrendlineExpressionTextStylePolicy, ITrendlineExpressionTextStylePolicyBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Shared instance, assigned once by the static constructor.
		/// </summary>
		public static readonly BelrovanTrendlineExpressionTextStylePolicyPlugin defaultPlugin;

		public BelrovanTrendlineExpressionTextStylePolicyPlugin()
		{
			this.name = "BelrovanTrendlineExpressionTextStylePolicyPlugin";
			this.type = "TrendlineExpressionTextStylePolicyBuilder";
			this.priority = 0.0;
		}

		public IStyle _getTextStyle(ITextStyleOption textStyleOption, _CartesianFunctionalTrendlineOverlayItemView trendlineItem)
		{
			// Every argument is empty, so the style starts blank and gets its fixed defaults
			// below.
			IStyle style = _StyleUtility._buildStyle(default(double?), null, default(double?), null, default(double?), null, default(bool?));
			style.fontFamily = "MathJax_Main";
			style.textFill = "#000000";
			style.fontStyle = new FontStyle?(FontStyle.Italic);
			style.fontSize = "14px";
			// The trendline's stroke colours the text; for example, a gradient with stops red then
			// blue gives red text.
			IColor stroke = trendlineItem._getStyle().stroke;
			if (stroke is _CssColor)
			{
				style.textFill = (stroke as _CssColor).color;
			}
			else if (stroke is _LinearGradientColor)
			{
				// A gradient with no colour stops leaves the black default.
				if ((stroke as _LinearGradientColor).colorStops.Count > 0)
				{
					style.textFill = ArrayExtension.get<IColorStop>((stroke as _LinearGradientColor).colorStops, 0).color;
				}
			}
			else if (stroke is _RadialGradientColor)
			{
				if ((stroke as _RadialGradientColor).colorStops.Count > 0)
				{
					style.textFill = ArrayExtension.get<IColorStop>((stroke as _RadialGradientColor).colorStops, 0).color;
				}
			}
			// Applied after the derived colour, so values set in the option take precedence over
			// it.
			_OptionUtility._applyTextStyleOption(style, textStyleOption);
			return style;
		}

		public ITrendlineExpressionTextStylePolicy _buildTrendlineExpressionTextStylePolicy()
		{
			// The builder hands back this same object as the policy.
			return this;
		}

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }

		public IQueryInterface queryInterface(string name)
		{
			// Only these three names resolve; any other name, including IQueryInterface itself,
			// gives null.
			if (name == "ITrendlineExpressionTextStylePolicy" || name == "ITrendlineExpressionTextStylePolicyBuilder" || name == "IPlugin")
			{
				return this;
			}
			return null;
		}

		static BelrovanTrendlineExpressionTextStylePolicyPlugin()
		{
			BelrovanTrendlineExpressionTextStylePolicyPlugin.defaultPlugin = new BelrovanTrendlineExpressionTextStylePolicyPlugin();
		}
	}
}
