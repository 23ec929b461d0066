/*
 * Decides whether a tree-map point is drawn: non-tree-map points and root points are always shown,
 * points whose visual value is not positive are hidden, and other points are shown only if their
 * share of the parent's content area is at least 3.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultTreeMapPointVisibilityPolicy: IPointVisibilityPolicy {
		private readonly double _minimumVisibleArea = 3;

		public bool _shouldVisible(IPointView pointView)
		{
		    if (!(pointView is ITreeMapPointView))
		    {
		        return true;
		    }
			var treeMapPointView = pointView as ITreeMapPointView;
			double visualValue = treeMapPointView._getVisualValue();
			if (!(visualValue > 0))
			{
			    return false;
			}
			ITreeMapPointView parent = treeMapPointView._getParentPointView();
			if (parent == null)
			{
				return true;
			}
			IRectangle contentRectangle = parent._calculateContentRectangle();
			double total = this.SumVisibleChildValues(parent);
			// The parent's area is split in proportion to value over the visible siblings' total:
			// a 10x10 parent with total 50 gives a point of value 1 an area of 2, so it is hidden.
			return contentRectangle.height * contentRectangle.width / total * visualValue >= _minimumVisibleArea;
		}


		private double SumVisibleChildValues(ITreeMapPointView parent)
		{
			double total = 0;
			foreach(var child in parent._children)
			{
				var childView = (child as ITreeMapPointView);
				if(!childView._visible)
				{
					continue;
				}
				total += childView._getVisualValue();
			}
			return total;
		}

	}
}
