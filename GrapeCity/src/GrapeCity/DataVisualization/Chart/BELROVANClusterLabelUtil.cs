using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Provides helper methods that is necessary for star-global clustered charts.
	/// </summary>
	public class BELROVANClusterLabelUtil
	{
		/// <summary>
		/// Gets the position of the data label points along the x-axis.
		/// </summary>
		/// <param name="view">Set of view-options of star-global clustered charts.</param>
		/// <param name="placement">Placement of the data label along the axis.</param>
		/// <returns>The position of the data label points along the x-axis.</returns>
		public static double xAxisPositionValue(IStackClusterView view, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement placement)
		{
			// The x placement comes from the cluster's top point alone, since all points in a
			// cluster share one x-value index.
			return BELROVANLabelUtil.xAxisPositionValue(view.FindTopPoint(), placement);
		}

		/// <summary>
		/// Gets the position of the data label points along the y-axis.
		/// </summary>
		/// <param name="view">Set of view-options of star-global clustered charts.</param>
		/// <param name="placement">Placement of the data label along the axis.</param>
		/// <returns>The position of the data label points along the y-axis.</returns>
		public static double yAxisPositionValue(IStackClusterView view, GrapeCity.DataVisualization.Options.DataLabelAxisPlacement placement)
		{
			// Center gives 0, so the caller keeps the anchor at the middle of the cluster.
			if (placement == GrapeCity.DataVisualization.Options.DataLabelAxisPlacement.Center)
			{
				return 0;
			}

			// The sign of the whole stack's sum picks the side, so a sum of exactly zero counts as
			// positive.
			bool positive = view.SumValues() >= 0;
			bool far = placement == GrapeCity.DataVisualization.Options.DataLabelAxisPlacement.Far;

			// A reversed value axis flips the result. Example: a positive sum with Far gives 1
			// normally and -1 when reversed.
			if (view._plotView()._yAxisView()._scaleModel._getReversed())
			{
				if (BELROVANLabelUtil.xor(!positive, far))
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}

			if (BELROVANLabelUtil.xor(positive, far))
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Gets the far end direction of the y-axis from the data label points.
		/// </summary>
		/// <param name="view">Set of view-options of star-global clustered charts.</param>
		/// <returns>The far end direction of the y-axis from the data label points.</returns>
		public static double yAxisFarDirection(IStackClusterView view)
		{
			// The result is 1 when the stack sign and the axis direction agree, and -1 otherwise.
			// Example: a negative sum on a reversed axis gives 1.
			bool positive = view.SumValues() >= 0;
			switch (positive)
			{
				case true:
					if (view._plotView()._yAxisView()._scaleModel._getReversed())
					{
						return -1;
					}
					else
					{
						return 1;
					}
				default:
					if (view._plotView()._yAxisView()._scaleModel._getReversed() == false)
					{
						return -1;
					}
					else
					{
						return 1;
					}

			}
		}

		/// <summary>
		/// Gets the far end direction of the x-axis from the data label points.
		/// </summary>
		/// <param name="view">Set of view-options of star-global clustered charts.</param>
		/// <returns>The far end direction of the x-axis from the data label points.</returns>
		public static double xAxisFarDirection(IStackClusterView view)
		{
			return BELROVANLabelUtil.xAxisFarDirection(view.FindTopPoint());
		}

		/// <summary>
		/// Extracts data point views from one series and returns an array of IStackClusterView.
		/// </summary>
		/// <param name="plotView">Plot of cartesian plot-view.</param>
		/// <returns>The array of data point views.</returns>
		public static System.Collections.Generic.List<IStackClusterView> extractStackClusterView(ICartesianPlotView plotView)
		{
			// Null means there are no clusters: the plot is not stacked, is not a bar plot, or has
			// no points.
			if (plotView._isStack() == false)
			{
				return null;
			}

			if ((plotView is IBarCartesianPlotView) == false)
			{
				return null;
			}

			var barPlotView = plotView as IBarCartesianPlotView;

			var array = _similarXValueClassification(barPlotView);
			if (array == null)
			{
				return null;
			}
			var axisMode = barPlotView._getCartesianPlotDefinition()._getAxisMode();
			switch (axisMode)
			{
				// Radial and polygonal axes get radial clusters, which the rectangle agent's
				// filter does not accept.
				case GrapeCity.DataVisualization.Options.AxisMode.Radial:
				case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
					return GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(array, p => new _StackRadialBarCluster(barPlotView, p) as IStackClusterView);
				default:
					return GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(array, p => new _StackBarCluster(barPlotView, p) as IStackClusterView);
			}
		}

		/// <summary>
		/// Points are grouped by x-value index in the order each index first appears, so the
		/// clusters follow point order; duplicate indexes join the same group.
		/// </summary>
		private static List<List<ICartesianPointView>> _similarXValueClassification(ICartesianPlotView plotView)
		{
			var map = new _Map<double?, List<ICartesianPointView>>();

			var xValueIndexList = new List<double?>();

			foreach (var point in plotView._getCartesianPointViews())
			{
				var pos = point._getXValueIndex();
				var value = map._get(pos);
				if (value == null)
				{
					value = new List<ICartesianPointView>();
					map._set(pos, value);
					GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(xValueIndexList, pos);
				}
				GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(value, point);
			}
			// An empty plot returns null rather than an empty list, and callers treat this as no
			// clusters.
			if (xValueIndexList.Count > 0)
			{
				return GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(xValueIndexList, p => map._get(p));
			}

			return null;
		}
	}
}
