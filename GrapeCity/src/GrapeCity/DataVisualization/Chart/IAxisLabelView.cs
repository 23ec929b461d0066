/*
 * Axis label view that is also its own IAxisLabelModel: it links back to its axis view and holds
 * text angle, text location, rotated rectangle and auto-overflow through get/set pairs.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelView : ILabelView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IAxisLabelModel, IViewModel, IModel
	{
		IAxisView _getAxisView();
		DataValueType _value { get; }
		string label { get; }
		double? _getTextAngle();
		void _setTextAngle(double? value);
		IPoint _getTextLocation();
		void _setTextLocation(IPoint value);
		_RectangleShape _getRotatedRectangle();
		void _setRotatedRectangle(_RectangleShape value);
		ITextView _textView();
		/// <summary>
		/// Measures against a suggested size and returns metrics; _layout places the label in a
		/// given rectangle with a render context.
		/// </summary>
		IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize);
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
		/// <summary>
		/// Decides wrapping from a layout policy, a render and a suggested size.
		/// </summary>
		bool _canLabelWrap(IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize);
		TextOverflow? _getAutoOverflow();
		void _setAutoOverflow(TextOverflow? value);
		TextOverflow _textOverflow();
	}
}
