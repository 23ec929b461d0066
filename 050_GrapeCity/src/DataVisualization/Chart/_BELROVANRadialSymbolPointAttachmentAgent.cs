/*
 * Places data labels for symbol points on radial or polygonal cartesian plots. _filter accepts
 * only such views. pointAttachmentInfo passes the stored view and the option's placements and
 * angle type to getAttachInfo. That method picks an anchor on the point's bound rectangle, rotates
 * it by the point's radial angle and builds the offset directions. It also configures the shared
 * label shape's junction layouter and, for non-horizontal labels, its angle.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BELROVANRadialSymbolPointAttachmentAgent : _PointAttachmentAgent
	{
		private readonly IPointView _view;
		private readonly IGCESDataLabelOption _option;
		private readonly IRotatableLabelShapePrototype _shape;

		protected IPointView _pointView()
		{
			return this._view;
		}

		/// <summary>
		/// The argument is unused; the decision rests on the view given to the constructor.
		/// </summary>
		public override bool _filter(IQueryInterface obj)
		{
			IPointView pointView = this._pointView();
			AxisMode axisMode = pointView._getPlotView()._getDefinition()._plotConfigOption.axisMode;
			if (!(pointView is ICartesianPointView))
			{
				return false;
			}
			if (!(pointView is ISymbolCartesianPointView))
			{
				return false;
			}
			if (axisMode == AxisMode.Polygonal)
			{
				return true;
			}
			return axisMode == AxisMode.Radial;
		}

		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			return this.getAttachInfo(this._view as ISymbolCartesianPointView, this._option.xPlacement, this._option.yPlacement, this._option.angle);
		}

		public _BELROVANRadialSymbolPointAttachmentAgent(IPointView pointView, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
		{
			this._view = pointView;
			this._option = option;
			this._shape = shape;
		}
		/// <summary>
		/// Returns the angle Vector.angle reports between the horizontal and the vector from the
		/// plot centre to the point centre. A point exactly on the centre has no direction, so the
		/// middle of the radial sweep is used instead: start 0 and sweep π give (cos π/2, sin π/2).
		/// </summary>
		private double getRadialAngle(ISymbolCartesianPointView pointView)
		{
			double angle;
			ICartesianPlotView cartesianPlotView = pointView._getPlotView() as ICartesianPlotView;
			IPoint center = cartesianPlotView._getCenter();
			IPoint center2 = pointView._rectangle().center;
			if (center2.equalsWith(center))
			{
				IRadialAxisView radialAxisView = cartesianPlotView._verticalAxisView() as IRadialAxisView;
				double num = radialAxisView._startAngle() + radialAxisView._sweep / 2;
				angle = Vector.angle(new Vector(Math.cos(num), Math.sin(num)), Vector.horizon());
			}
			else
			{
				angle = Vector.angle(new Vector(center2.x - center.x, center2.y - center.y), Vector.horizon());
			}

			return angle;
		}
		/// <summary>
		/// Non-cartesian plots never count as swapped.
		/// </summary>
		private bool isSwapped(IPlotView plotView)
		{
			if (plotView is ICartesianPlotView)
			{
				return ((ICartesianPlotView)plotView)._swapAxes();
			}
			return false;
		}
		private PointAttachInfo getAttachInfo(ISymbolCartesianPointView pointView, DataLabelAxisPlacement xPlacement, DataLabelAxisPlacement yPlacement, DataLabelAngleType angleType)
		{
			ICartesianPlotView cartesianPlotView = pointView._getPlotView() as ICartesianPlotView;
			IRectangle boundRectangle = pointView._boundRectangle();
			// With no bound rectangle, no label is attached.
			if (boundRectangle == null)
			{
				return null;
			}
			double num = this.getRadialAngle(pointView);
			IRectangle rectangle = boundRectangle;
			bool swapped = this.isSwapped(cartesianPlotView);
			double num2 = BELROVANLabelUtil.xAxisPositionValue(pointView, xPlacement);
			double num3 = BELROVANLabelUtil.yAxisPositionValue(pointView, yPlacement);
			IPoint point = rectangle.center;
			// A positive x placement moves the anchor to the right edge and a negative one to the
			// left; zero keeps the centre. When swapped, it moves to the bottom or top instead, so
			// placement 1 unswapped gives (right, centre y).
			if (num2 != 0)
			{
				if (num2 > 0)
				{
					if (swapped)
					{
						point.y = rectangle.bottom;
					}
					else
					{
						point.x = rectangle.right;
					}
				}
				else
				{
					if (swapped)
					{
						point.y = rectangle.top;
					}
					else
					{
						point.x = rectangle.left;
					}
				}
			}
			// The y placement mirrors this: positive picks bottom and negative picks top, or right
			// and left when swapped.
			if (num3 != 0)
			{
				if (num3 > 0)
				{
					if (swapped)
					{
						point.x = rectangle.right;
					}
					else
					{
						point.y = rectangle.bottom;
					}
				}
				else
				{
					if (swapped)
					{
						point.x = rectangle.left;
					}
					else
					{
						point.y = rectangle.top;
					}
				}
			}
			Matrix matrix = new Matrix(null);
			IMatrix transform = matrix;
			transform.translate(boundRectangle.center.x - rectangle.center.x, boundRectangle.center.y - rectangle.center.y);
			// Turning the anchor about the centre by the radial angle makes an edge offset point
			// along the radius rather than along the screen axes.
			transform.rotate(num, rectangle.center);
			point = _MatrixUtility._transformPoint(matrix, point, null);
			// The offsets run radially and perpendicular at +π/2, are exchanged when the axes are
			// swapped, and are flipped where an axis runs the other way.
			Vector vector = new Vector(Math.cos(num), Math.sin(num));
			Vector vector2 = new Vector(Math.cos(num + Math.PI / 2), Math.sin(num + Math.PI / 2));
			if (swapped)
			{
				Vector vector3 = vector2;
				vector2 = vector;
				vector = vector3;
			}
			if (BELROVANLabelUtil.xAxisFarDirection(pointView) < 0)
			{
				vector = vector.reverse();
			}
			if (BELROVANLabelUtil.yAxisFarDirection(pointView) < 0)
			{
				vector2 = vector2.reverse();
			}
			_BELROVANPointAttachmenInfo result;
			if (angleType == DataLabelAngleType.Horizontal)
			{
				this._shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(this._option, this._shape));
				result = new _BELROVANPointAttachmenInfo(point, Vector.horizon(), Vector.vertical(), vector, vector2);
				result.radialAngle = num;
			}
			else
			{
				Vector xDirection = new Vector(Math.cos(num), Math.sin(num));
				Vector yDirection = new Vector(Math.cos(num - Math.PI / 2), Math.sin(num - Math.PI / 2));
				double num4 = Vector.angle(xDirection, Vector.horizon());
				double num5 = 0;
				// Exactly one of ParallelToY and swapped turns the label back a quarter turn.
				if (BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swapped))
				{
					num5 += -Math.PI / 2;
				}
				// Adds a half turn when the direction would point left: num4 of 2 with num5 of 0
				// gives cos 2 ≈ −0.42, so num5 becomes π.
				if (Math.cos(num4 + num5) < 0)
				{
					num5 += Math.PI;
				}
				// Changes the constructor's shape, replacing its layouter on every call.
				this._shape._setAngle(num5);
				this._shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(this._option, this._shape));
				result = new _BELROVANPointAttachmenInfo(point, xDirection, yDirection, vector, vector2);
			}
			result.swapped = swapped;
			result.xposition = num2;
			result.yposition = num3;
			return result;
		}
	}
}
