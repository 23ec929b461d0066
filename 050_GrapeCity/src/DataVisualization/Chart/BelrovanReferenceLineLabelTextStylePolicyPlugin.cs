/*
 * Works out the text style for reference-line labels, and acts as both the policy and the builder
 * that returns that policy. The style is built in layers: first the overlay definition's general
 * text style, then its plot text style, then a fill colour taken from the line's own stroke, and
 * last the caller's text style option. Because the builder returns the plugin itself and the
 * plugin keeps no per-call state, the shared default instance can serve every label.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BelrovanReferenceLineLabelTextStylePolicyPlugin : IReferenceLineLabelTextStylePolicy, IReferenceLineLabelTextStylePolicyBuilder, IQueryInterface, IPlugin
	{
		public static readonly BelrovanReferenceLineLabelTextStylePolicyPlugin defaultPlugin;

		private string pluginName;

		private string pluginType;

		private double pluginPriority;

		public BelrovanReferenceLineLabelTextStylePolicyPlugin()
		{
			name = "BelrovanReferenceLineLabelTextStylePolicyPlugin";
			type = "ReferenceLineLabelTextStylePolicyBuilder";
			priority = 0.0;

		}

		/// <summary>
		/// Each call builds a new style object, so callers can change the result without touching
		/// other labels.
		/// </summary>
		public IStyle _getTextStyle(GrapeCity.DataVisualization.Options.ITextStyleOption textStyleOption, IReferenceLineCartesianOverlayItemView referenceLineItem)
		{
			// Starts from a style built with all seven arguments null, so its contents come only
			// from the layers applied below.
			IStyle style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);

			// The general config is applied before the plot config, which puts the plot-level text
			// settings later in the order.
			_OptionUtility._applyTextStyleOption(style, referenceLineItem._getOverlayView()._getDefinition()._dvConfigOption.textStyle);
			_OptionUtility._applyTextStyleOption(style, referenceLineItem._getOverlayView()._getDefinition()._plotConfigOption.textStyle);

			// The label colour follows the line. A linear or radial gradient gives its first
			// stop's colour, and a CSS colour gives that colour. A gradient with no stops, or any
			// other kind of stroke, leaves textFill as the config layers set it.
			IColor stroke = referenceLineItem._getStyle().stroke;
			if (stroke is _LinearGradientColor && (stroke as _LinearGradientColor).colorStops.Count > 0)
			{
				style.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IColorStop>((stroke as _LinearGradientColor).colorStops, 0).color;
			}
			else if (stroke is _RadialGradientColor && (stroke as _RadialGradientColor).colorStops.Count > 0)
			{
				style.textFill = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<IColorStop>((stroke as _RadialGradientColor).colorStops, 0).color;
			}
			else if (stroke is _CssColor)
			{
				style.textFill = (stroke as _CssColor).color;
			}

			// The caller's option is applied last, after the stroke colour, so it is the final
			// layer on the style.
			_OptionUtility._applyTextStyleOption(style, textStyleOption);

			return style;
		}

		/// <summary>
		/// The plugin is its own policy, so building one just returns this instance.
		/// </summary>
		public IReferenceLineLabelTextStylePolicy _buildReferenceLineLabelTextStylePolicy()
		{
			return this;
		}

		public string name
		{
			get
			{
				return pluginName;
			}
			private set
			{
				pluginName = value;
			}
		}

		public string type
		{
			get
			{
				return pluginType;
			}
			private set
			{
				pluginType = value;
			}
		}

		public double priority
		{
			get
			{
				return pluginPriority;
			}
			private set
			{
				pluginPriority = value;
			}
		}

		/// <summary>
		/// Returns this for the plugin name and for both the builder and policy roles; any other
		/// name gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
			case "IPlugin":
			case "IReferenceLineLabelTextStylePolicyBuilder":
			case "IReferenceLineLabelTextStylePolicy":
				return this;
			default:
				return null;
			}
		}

		static BelrovanReferenceLineLabelTextStylePolicyPlugin()
		{
			defaultPlugin = new BelrovanReferenceLineLabelTextStylePolicyPlugin();

		}
	}
}
