/*
 * Decides whether a treemap point is drawn. A point with a positive visual value is visible when
 * it has no parent, or when its share of the parent's content rectangle is at least three square
 * units. That share is computed against the summed values of the parent's currently visible
 * children.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultTreeMapPointVisibilityPolicy : IPointVisibilityPolicy
	{
		private readonly double _sizeThreshold = 3;

		private double _getSubTreeValue(ITreeMapPointView treeMapPointView)
		{
			double sum = 0;
			foreach (var pointView in treeMapPointView._children)
			{
				if ((pointView as ITreeMapPointView)._visible)
				{
					sum += (pointView as ITreeMapPointView)._getVisualValue();
				}
			}
			return sum;
		}

		/// <summary>
		/// _shouldVisible method of the _DefaultTreeMapPointVisibilityPolicy.
		/// @param pointView
		/// @return {boolean}
		/// </summary>
		public bool _shouldVisible(IPointView pointView) {
			if (pointView is ITreeMapPointView)
			{
				var treeMapPointView = pointView as ITreeMapPointView;
				var visualValue = treeMapPointView._getVisualValue();
				if (visualValue > 0)
				{
					var parent = treeMapPointView._getParentPointView();
					if (parent == null)
					{
						return true;
					}
					var areaRect = parent._calculateContentRectangle();
					var subTreeValue = this._getSubTreeValue(parent);
					// The parent's area is split in proportion to value. Example: a 100×50 area is
					// 5000, visible children sum to 1000, and the point's value is 0.5, giving
					// 5000 / 1000 × 0.5 = 2.5, which is below 3, so the point is hidden.
					var proportion = areaRect.height * areaRect.width / subTreeValue * visualValue;
					return proportion >= this._sizeThreshold;
				}

				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
