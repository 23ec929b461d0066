/*
 * Builds the text style for a reference line label by applying three text style options, in order,
 * to a new style: the overlay definition's dv config text style, then its plot config text style,
 * then the label's own option.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class DefaultReferenceLineLabelTextStylePolicy : IReferenceLineLabelTextStylePolicy
	{
		/// <summary>
		/// Shared instance that _BuildInReferenceLineLabelTextStylePolicyBuilderCollection returns
		/// when no plugin builder produces a policy.
		/// </summary>
		public static readonly DefaultReferenceLineLabelTextStylePolicy _defaultReferenceLineLabelTextStylePolicy = new DefaultReferenceLineLabelTextStylePolicy();
		public IStyle _getTextStyle(GrapeCity.DataVisualization.Options.ITextStyleOption textStyleOption, IReferenceLineCartesianOverlayItemView referenceLineItem)
		{
			var style = _StyleUtility._buildStyle();
			_OptionUtility._applyTextStyleOption(style, referenceLineItem._getOverlayView()._getDefinition()._dvConfigOption.textStyle);
			_OptionUtility._applyTextStyleOption(style, referenceLineItem._getOverlayView()._getDefinition()._plotConfigOption.textStyle);
			_OptionUtility._applyTextStyleOption(style, textStyleOption);
			return style;
		}
	}
}
