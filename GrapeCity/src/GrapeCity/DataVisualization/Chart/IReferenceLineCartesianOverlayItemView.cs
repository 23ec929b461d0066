/*
 * One item of a cartesian reference line overlay, with its data slice, optional value, label and
 * legend text, line style, stroke width and symbol, and its x and y values. A label layouter is
 * injected with _injectLabelLayouter, and _updateData sets a new value.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineCartesianOverlayItemView : ICartesianOverlayItemView
	{
		void _injectLabelLayouter(IReferenceLineLabelLayout layouter);
		_CartesianOverlayDataSlice _slice();
		string _label(string value = null);
		string _getLegendLabel();
		void _setLegendText(string value);
		double? _value();
		void _updateData(double? value);
		_ReferenceLineLabelView _labelView();
		IReferenceLineCartesianOverlayView _cartesianReferenceLineOverlayView();
		double? getStrokeWidth();
		_OverlayLineSymbol getSymbol();
		IStyle _getStyle();
		System.Collections.Generic.List<double> XValues();
		System.Collections.Generic.List<double> YValues();
	}
}
