/*
 * Gives the radial Cartesian view a mirror layout policy by default, and keeps only the attached
 * axis views whose direction matches the requested one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MirrorRadialCartesianCoordinateSystemView
	: _RadialCartesianCoordinateSystemView
	, IMirrorRadialCartesianCoordinateSystemView
	{
		public _MirrorRadialCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition)
			: base(ownerView, coordinateSystemDefinition)
		{
		}

		protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
		{
			return new _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy();
		}

		protected override List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
		{
			return base._getAttachedAxisViews(axisDefinition, isForwardDirection)
			.filter(x =>
			{
				var direction = x._getIsForwardDirection();
				// An axis with no direction always passes. When the request is null, any axis that
				// has a direction is dropped, because a bool never equals null.
				if (direction != null)
					return x._getIsForwardDirection().Value == isForwardDirection;
				return true;
			});
		}
	}
}
