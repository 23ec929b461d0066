/*
 * Gives palette colors to Cartesian series that lack one by walking every Cartesian plot's group
 * views. Series with the same identity content share the color cached in the map, so a repeated
 * identity reuses its first color instead of advancing the iterator. The map lives as long as the
 * applier, so a later _apply call reuses earlier assignments.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianSeriesColorApplier
	{
		private readonly _Map<string, IColor> _colorMap;
		private readonly IColorIterator _colorIterator;

		public _CartesianSeriesColorApplier(IColorIterator colorIterator)
		{
			this._colorMap = new _Map<string, IColor>();
			this._colorIterator = colorIterator;
		}

		public void _apply(List<IPlotView> relatedPlotViews)
		{
			foreach (IPlotView plotView in relatedPlotViews)
			{
				if (plotView is ICartesianPlotView)
				{
					(plotView as ICartesianPlotView)._traverseCartesianGroupView<ITraverseContext>(new ITraverseViewCallBack<ICartesianGroupView, ITraverseContext>(this.__traverseCartesianGroup), null);
				}
			}
		}

		private IColor __getNextColor()
		{
			IColor colorInfo = this._colorIterator.NextColor(true);
			return colorInfo;
		}

		private void __traverseCartesianGroup(ICartesianGroupView groupView, ITraverseContext traverseContext)
		{
			foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
			{
				// Series with no points, an explicit color or a gradient color scale are left
				// unchanged and draw no color from the iterator.
				if (seriesView._getCartesianSeriesDataModel()._points().Count == 0) continue;
				if (seriesView.color != null) continue;
				if (seriesView._getCartesianSeriesDataModel()._getGradientColorScale() != null) continue;

				string identityContent = seriesView._getIdentityContent();
				// For example, with series identities A, A and B, the first A draws color 1, the
				// second A reuses it, and B draws color 2.
				IColor color = this._colorMap._get(identityContent);
				if (color == null)
				{
					color = this.__getNextColor();
					this._colorMap._set(identityContent, color);
				}

				seriesView.color = color;
			}
		}
	}
}
