/*
 * A polygonal Cartesian coordinate system view that uses a mirror layout policy by default. It
 * narrows the axis views attached to an axis definition to those that match a requested direction.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MirrorPolygonalCartesianCoordinateSystemView:_PolygonalCartesianCoordinateSystemView
	{
		public _MirrorPolygonalCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition):base(ownerView, coordinateSystemDefinition)
		{
		}
		protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
		{
			return new _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy();
		}
		protected override List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
		{
			return base._getAttachedAxisViews(axisDefinition, isForwardDirection).filter(new _MirrorPolygonalCartesianCoordinateSystemView.AxisDirectionFilter(isForwardDirection).Matches);
		}
		private sealed class AxisDirectionFilter
		{
			public bool? isForwardDirection;
			public AxisDirectionFilter(bool? isForwardDirection):base()
			{
				this.isForwardDirection = isForwardDirection;
			}
			internal bool Matches(IAxisView axisView)
			{
				// An axis with no direction always passes. Otherwise nullable equality applies: a
				// request of true keeps true axes and drops false ones, and a null request drops
				// every axis that has a direction.
				if (axisView._getIsForwardDirection() == null)
				{
					return true;
				}
				return axisView._getIsForwardDirection() ==  this.isForwardDirection;
			}
		}
	}
}
