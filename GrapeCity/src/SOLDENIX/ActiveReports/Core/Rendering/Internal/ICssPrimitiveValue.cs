/*
 * A CSS primitive value that reports its type and can be read as a float in a requested unit, a
 * string, a counter, a rect or an RGB color.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssPrimitiveValue
	{
		CssPrimitiveType PrimitiveType { get; }
		double GetFloatValue(CssPrimitiveType unitType);
		string GetStringValue();
		ICounterValue GetCounterValue();
		IRectValue GetRectValue();
		IRgbColorValue GetRgbColorValue();
	}
}
