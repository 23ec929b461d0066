/*
 * Works out the text style of a reference line label from a text style option and the reference
 * line item the label belongs to.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineLabelTextStylePolicy
	{
		IStyle _getTextStyle(ITextStyleOption textStyleOption, IReferenceLineCartesianOverlayItemView referenceLineItem);
	}
}
