/*
 * A polygonal Cartesian view that differs from its base in two ways. It uses the mirror radial
 * default layout policy, and it narrows the axis views attached to an axis definition by their
 * direction.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MirrorPolygonalCartesianCoordinateSystemView : _PolygonalCartesianCoordinateSystemView
    {
        public _MirrorPolygonalCartesianCoordinateSystemView(
            ILayoutView ownerView,
            ICoordinateSystemDefinition coordinateSystemDefinition
        )
        : base(ownerView, coordinateSystemDefinition)
        {
        }

        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy();
        }

        /// <summary>
        /// Keeps an axis view if its direction is unset, or if it equals the requested one. With a
        /// request of true, views with true or no direction stay and views with false are dropped.
        /// With a null request, only views with no direction remain.
        /// </summary>
        protected override List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
        {
            return base._getAttachedAxisViews(axisDefinition, isForwardDirection).filter(a =>
            {
                var a_isForwardDirection = a._getIsForwardDirection();

                return !a_isForwardDirection.HasValue || (isForwardDirection.HasValue && a_isForwardDirection.Value == isForwardDirection);
            });
        }
    }
}
