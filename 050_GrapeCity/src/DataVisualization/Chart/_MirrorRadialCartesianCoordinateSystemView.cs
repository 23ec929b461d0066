/*
 * Radial Cartesian coordinate system view for mirrored charts. It uses
 * _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy as its layout policy. It also
 * narrows the base class's attached axis views so that each direction of the mirror keeps only the
 * axes that belong to it. All other behaviour comes from _RadialCartesianCoordinateSystemView.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using global::System;
    using global::System.Collections.Generic;
    using global::GrapeCity.DataVisualization.TypeScript;

    public class _MirrorRadialCartesianCoordinateSystemView : _RadialCartesianCoordinateSystemView, IMirrorRadialCartesianCoordinateSystemView, IRadialCartesianCoordinateSystemView, ICartesianCoordinateSystemView, ICoordinateSystemView, IView, IQueryInterface, IIdentityView, IDisposable, IModel
    {
        public _MirrorRadialCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _DefaultMirrorRadialCartesianCoordinateSystemViewLayoutPolicy();
        }

        protected override List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
        {
            // An axis with no direction of its own is always kept. An axis with a direction is
            // kept only when isForwardDirection has a value equal to it. For example, a request
            // for true keeps the true and unset axes and drops the false ones. A request with null
            // keeps only the unset axes, because HasValue is false.
            return ArrayExtension.filter(base._getAttachedAxisViews(axisDefinition, isForwardDirection), (IAxisView axisView) =>
            {
                bool? axisDirection = axisView._getIsForwardDirection();
                if (axisDirection.HasValue)
                {
                    return axisView._getIsForwardDirection().Value == isForwardDirection.GetValueOrDefault() & isForwardDirection.HasValue;
                }
                return true;
            });
        }
    }
}
