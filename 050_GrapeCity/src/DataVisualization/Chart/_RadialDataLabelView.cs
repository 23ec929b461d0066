/*
 * Base view for data labels on radial (polar-style) plots, layered on the point label view. It
 * resolves a default stroke colour from the owning point, using the point's legend colour if set,
 * otherwise its series colour. It also gives subclasses a radius lookup and a test that picks
 * whether a label goes inside or outside the circle.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using F = GrapeCity.DataVisualization.TypeScript.Functions;
using GrapeCity.DataVisualization.TypeScript.Extensions;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _RadialDataLabelView<TPointView>: _PointDataLabelView<TPointView> where TPointView:ICartesianPointView
	{
		public _RadialDataLabelView(TPointView pointView, IDataLabelContent content, IPlotConfigTextOption option):base(pointView, content, option)
		{
		}
		public ICartesianPointView _cartesianPointView()
		{
			return (ICartesianPointView)this._ownerView;
		}
		protected override IColor _defaultStrokeColor()
		{
			IColor defaultStrokeColor = this._cartesianPointView()._legendColor;
			if (defaultStrokeColor == null)
			{
				defaultStrokeColor = this._cartesianPointView()._getCartesianSeriesView().color;
			}
			return defaultStrokeColor;
		}
		/// <summary>
		/// Gives null when there is no radial axis, otherwise the axis radius. Subclasses may
		/// override this to use sweep.
		/// </summary>
		protected virtual double? _calculateRadius(IRadialAxisView axisY, double sweep) 
		{
			if (axisY == null) {
				return null;
			}
			return axisY._radius;
		}
		/// <summary>
		/// Finds the circle's edge at angle sweep and pushes (x, y) away from the centre by the
		/// label size along each axis. Label is Inside if the pushed point leaves the circle, else
		/// Outside. Example: centre (0,0), radius 10, sweep 0 gives edge (10,0). With x=8, y=0 and
		/// a 4×2 label, x becomes 12 and y is unchanged. 144 &gt; 100, so Inside.
		/// </summary>
		protected TextPosition _calculateTextAutoPositionBy(double x, double y, IPoint center, double radius, double sweep, ISize labelSize)
		{
			var edgePoint = new Point(center.x + Math.cos(sweep) * radius, center.y + Math.sin(sweep) * radius);
			if (edgePoint.x > center.x) {
				x += labelSize.width;
			} else if (edgePoint.x < center.x) {
				x -= labelSize.width;
			}
			if (edgePoint.y > center.y) {
				y += labelSize.height;
			} else if (edgePoint.y < center.y) {
				y -= labelSize.height;
			}
			if ((x - center.x) * (x - center.x) + (y - center.y) * (y - center.y) > radius * radius) {
				return TextPosition.Inside;
			}
			return TextPosition.Outside;
		}
	}
}
