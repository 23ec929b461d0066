namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents a class that provides attachment information of a data label towards star-global clustered chart.
	/// </summary>
	public class _BELROVANRectClusterAttachmentAgent : _PointAttachmentAgent
	{
		private readonly IStackClusterView _belroVanClusterView;
		private readonly GrapeCity.DataVisualization.Options.IGCESDataLabelOption _option;
		private readonly IRotatableLabelShapePrototype _shape;

		/// <summary>
		/// Defines whether the data point attachment agent shows a data label for the cluster.
		/// </summary>
		/// <param name="obj">The relative plot view or point view.</param>
		/// <returns>
		/// <c>true</c> if the cluster is a rectangular bar cluster; otherwise, <c>false</c>.
		/// </returns>
		public override bool _filter(IQueryInterface obj)
		{
			// Only straight bar clusters get a label from this agent; the argument is ignored and
			// radial clusters fail the test, so they are left to other agents.
			return this._belroVanClusterView is _StackBarCluster;
		}

		/// <summary>
		/// Gets information required for attachment of data label towards star-global clustered chart.
		/// </summary>
		/// <param name="obj">
		/// A set of star-global clustered charts where the total number of data points must correspond to one series.
		/// Typically, it is an instance of <see cref="_StackClusterView"/>.
		/// </param>
		/// <returns>Attachment information of a data label towards star-global clustered chart.</returns>
		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			// The argument is ignored: the cluster given at construction is always used, cast to
			// the bar interface, so a non-bar cluster arrives here as null.
			return _getPointInfo(this._belroVanClusterView as IStackBarCluster, this._option.xPlacement, this._option.yPlacement, this._option.angle);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="_BELROVANRectClusterAttachmentAgent"/> class.
		/// </summary>
		/// <param name="cluster">The view-options set that renders star-global clustered chart.</param>
		/// <param name="option">The setting of data label annotations.</param>
		/// <param name="shape">Stores data label annotation information.</param>
		public _BELROVANRectClusterAttachmentAgent(IStackClusterView cluster, GrapeCity.DataVisualization.Options.IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
		{
			this._option = option;
			this._belroVanClusterView = cluster;
			this._shape = shape;

			// The junction layouter is fixed to this shape when the agent is built, so every label
			// drawn by this shape uses the option given here.
			this._shape._setJunctionLayouter(new _BELROVANLabelJunctionLayouter(this._option, this._shape));
		}

		/// <summary>
		/// Gets information required for attachment of data label towards star-global clustered chart.
		/// </summary>
		/// <param name="view">Set of view-options of star-global clustered charts.</param>
		/// <param name="xplacement">Position of the data label along the x-axis.</param>
		/// <param name="yplacement">Position of the data label along the y-axis</param>
		/// <param name="angleType">Type of data label angle.</param>
		/// <returns>Attachment information of a data label towards star-global clustered chart.</returns>
		protected PointAttachInfo _getPointInfo(IStackBarCluster view, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement xplacement, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement yplacement, GrapeCity.DataVisualization.Options.DataLabelAngleType angleType)
		{
			var plotView = view._plotView();
			var rect = view._rectangle();
			// Hidden clusters get no attachment info; the null return means no label is placed.
			if (!view._visible())
			{
				return null;
			}
			// The anchor starts at the centre, and each axis value moves only its own coordinate
			// to a rectangle edge, so a zero value leaves that coordinate centred.
			var pointOnAxis = rect.center;
			var swap = plotView._swapAxes();

			var xAxisValue = BELROVANClusterLabelUtil.xAxisPositionValue(view, xplacement);
			var yAxisValue = BELROVANClusterLabelUtil.yAxisPositionValue(view, yplacement);

			// With swapped axes the x placement moves the vertical coordinate, because the
			// category axis then runs up and down.
			if (xAxisValue != 0)
			{
				if (xAxisValue > 0)
				{
					if (swap)
					{
						pointOnAxis.y = rect.top;
					}
					else
					{
						pointOnAxis.x = rect.right;
					}
				}
				else
				{
					if (swap)
					{
						pointOnAxis.y = rect.bottom;
					}
					else
					{
						pointOnAxis.x = rect.left;
					}
				}
			}

			// With swapped axes the y placement moves the horizontal coordinate, because the value
			// axis then runs sideways.
			if (yAxisValue != 0)
			{
				if (yAxisValue > 0)
				{
					if (swap)
					{
						pointOnAxis.x = rect.right;
					}
					else
					{
						pointOnAxis.y = rect.top;
					}
				}
				else
				{
					if (swap)
					{
						pointOnAxis.x = rect.left;
					}
					else
					{
						pointOnAxis.y = rect.bottom;
					}
				}
			}

			// The label turns a quarter turn when ParallelToY and swap differ, for example
			// ParallelToX on swapped axes, so it lines up with the bar as drawn. Horizontal never
			// turns.
			if (angleType != GrapeCity.DataVisualization.Options.DataLabelAngleType.Horizontal
				&& BELROVANLabelUtil.xor(angleType == GrapeCity.DataVisualization.Options.DataLabelAngleType.ParallelToY, swap))
			{
				this._shape._setAngle(-GrapeCity.DataVisualization.TypeScript.Math.PI / 2);
			}

			var xDirection = Vector.horizon();
			var yDirection = Vector.vertical();

			if (swap)
			{
				var temp = xDirection;
				xDirection = yDirection;
				yDirection = temp;
			}

			// Reversing lets the label grow away from the bar's far end; a negative stack or
			// reversed axis gives -1.
			if (BELROVANClusterLabelUtil.xAxisFarDirection(view) < 0)
			{
				xDirection = xDirection.reverse();
			}

			if (BELROVANClusterLabelUtil.yAxisFarDirection(view) < 0)
			{
				yDirection = yDirection.reverse();
			}

			// The base vectors stay unswapped; the swap and the reversals live only in the
			// direction vectors and the swapped flag.
			return new _BELROVANPointAttachmenInfo(pointOnAxis, Vector.horizon(), Vector.vertical(), xDirection, yDirection)
			{
				swapped = swap,
				xposition = xAxisValue,
				yposition = yAxisValue
			};
		}
	}
}
