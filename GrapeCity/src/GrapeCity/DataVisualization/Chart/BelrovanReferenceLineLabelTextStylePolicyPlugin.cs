/*
 * Builds the text style for reference line labels by layering sources onto an empty style. The
 * overlay definition's dv and plot text styles go first, then a fill colour taken from the line's
 * stroke, then the label's own option. The class is both builder and policy, so the builder hands
 * back the same instance. The static constructor creates the shared defaultPlugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BelrovanReferenceLineLabelTextStylePolicyPlugin : IReferenceLineLabelTextStylePolicy, IReferenceLineLabelTextStylePolicyBuilder, IQueryInterface, IPlugin
	{
		public static readonly BelrovanReferenceLineLabelTextStylePolicyPlugin defaultPlugin;

		private string __GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_name;
		private string __GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_type;
		private double __GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_priority;
		public BelrovanReferenceLineLabelTextStylePolicyPlugin()
		{
			__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_name = "BelrovanReferenceLineLabelTextStylePolicyPlugin";
			__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_type = "ReferenceLineLabelTextStylePolicyBuilder";
			__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_priority = 0;
		}

		public IStyle _getTextStyle(GrapeCity.DataVisualization.Options.ITextStyleOption textStyleOption, IReferenceLineCartesianOverlayItemView referenceLineItem)
		{
			// Starts from a style built with every argument null; the steps below layer values
			// onto it in order.
			var v = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
			// The dv level is applied before the plot level, so the plot text style is written
			// second.
			_OptionUtility._applyTextStyleOption(v, referenceLineItem._getOverlayView()._getDefinition()._dvConfigOption.textStyle);
			_OptionUtility._applyTextStyleOption(v, referenceLineItem._getOverlayView()._getDefinition()._plotConfigOption.textStyle);
			// The label colour follows the line: a solid _CssColor stroke gives its colour
			// directly, so a red line yields red label text.
			var stroke = referenceLineItem._getStyle().stroke;
			if ((((stroke is _CssColor) && stroke is _CssColor) || ((stroke is _CssColor) && stroke is _CssColor)))
			{
				v.textFill = (((stroke as _CssColor) != null) ? (stroke as _CssColor).color : null);
			} else
			{
				// For a linear gradient only the first colour stop is used, so stops running red
				// to blue give red text. A gradient with zero stops is skipped, so index 0 is
				// never read on an empty list.
				if (((((stroke is _LinearGradientColor) && stroke is _LinearGradientColor) && (((stroke as _LinearGradientColor)?.colorStops.Count ?? 0) > 0)) || (((stroke is _LinearGradientColor) && stroke is _LinearGradientColor) && (((stroke as _LinearGradientColor)?.colorStops.Count ?? 0) > 0))))
				{
					v.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get((((stroke as _LinearGradientColor) != null) ? (stroke as _LinearGradientColor).colorStops : null), 0).color;
				} else
				{
					// Radial gradients use the same first-stop rule. Any other stroke, or null,
					// leaves textFill as the definition styles set it.
					if (((stroke is _RadialGradientColor) && stroke is _RadialGradientColor) && (((stroke as _RadialGradientColor)?.colorStops.Count ?? 0) > 0))
					{
						v.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get((((stroke as _RadialGradientColor) != null) ? (stroke as _RadialGradientColor).colorStops : null), 0).color;
					} else
					{
					}

				}

			}

			// Applied last, after the stroke-derived fill, so whatever it writes lands on top of
			// all earlier values.
			_OptionUtility._applyTextStyleOption(v, textStyleOption);
			return v;
		}

		/// <summary>
		/// No new object is made; the policy keeps no per-call state, so one instance serves every
		/// reference line.
		/// </summary>
		public IReferenceLineLabelTextStylePolicy _buildReferenceLineLabelTextStylePolicy()
		{
			return this;
		}

		public string PluginName
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_name;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_name = value;
			}

		}

		public string PluginType
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_type;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_type = value;
			}

		}

		public double priority
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_priority;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanReferenceLineLabelTextStylePolicyPlugin_priority = value;
			}

		}

		public IQueryInterface queryInterface(string name)
		{
			if (name == "IPlugin" || (name == "IReferenceLineLabelTextStylePolicyBuilder") || name == "IReferenceLineLabelTextStylePolicy")
			{
				return this;
			} else
			{
			}

			return null;
		}

		static BelrovanReferenceLineLabelTextStylePolicyPlugin()
		{
			defaultPlugin = new BelrovanReferenceLineLabelTextStylePolicyPlugin();
		}
	}
}
