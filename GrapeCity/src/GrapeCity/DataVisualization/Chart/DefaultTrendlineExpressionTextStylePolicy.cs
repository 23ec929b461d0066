using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	// Default trendline expression text style policy
	/// <summary>Defines a default trendline expression text style policy.</summary>
	/// <include file='XmlComments/_DefaultTrendlineExpressionTextStylePolicy.xml' path='doc/members[@name="_DefaultTrendlineExpressionTextStylePolicy"]/_defaultTrendlineExpressionTextStylePolicy/*'/>
	public class DefaultTrendlineExpressionTextStylePolicy : ITrendlineExpressionTextStylePolicy
	{
		/// <summary>Gets an instance of <see cref="DefaultTrendlineExpressionTextStylePolicy"/>.</summary>
		/// <returns>An instance of <see cref="DefaultTrendlineExpressionTextStylePolicy"/>.</returns>
		public static readonly DefaultTrendlineExpressionTextStylePolicy _defaultTrendlineExpressionTextStylePolicy = new DefaultTrendlineExpressionTextStylePolicy();
		/// <summary>Gets a text style for the trendline expression.</summary>
		/// <param name="textStyleOption">A text style option to customized the default text style policy. (This option come from plugin options.)</param>
		/// <param name="trendlineItem">Represents the <see cref="_CartesianFunctionalTrendlineOverlayItemView"/>.</param>
		/// <returns>A text style for the trendline expression.</returns>
		public IStyle _getTextStyle(ITextStyleOption textStyleOption, _CartesianFunctionalTrendlineOverlayItemView trendlineItem) {
			// Each call builds a fresh style, so changes made by the caller do not leak into later
			// labels.
			IStyle style = _StyleUtility._buildStyle();

			// These defaults are set before the option is applied, so any font, fill, style or
			// size given in the plugin option can override them.
			style.fontFamily = "MathJax_Main";
			style.textFill = "#000000";
			style.fontStyle = FontStyle.Italic;
			style.fontSize = "14px";

			// Runs last on purpose; moving it earlier would let the hard-coded defaults overwrite
			// the configured values.
			_OptionUtility._applyTextStyleOption(style, textStyleOption);

			return style;
		}
	}
}
