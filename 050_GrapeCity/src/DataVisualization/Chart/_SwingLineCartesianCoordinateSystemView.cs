/*
 * Mirrored XY Cartesian view that swaps in the swing layout policy and swing axis views. Its
 * default policy reserves a central band for the vertical axis, axis views come from
 * _SwingLineAxisViewBuilder, and it reports the swing layout type.
 */
using GrapeCity.DataVisualization.Options;
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingLineCartesianCoordinateSystemView : _MirrorXyCartesianCoordinateSystemView
    {
        public
            _SwingLineCartesianCoordinateSystemView
            (
            ILayoutView ownerView,
            ICoordinateSystemDefinition coordinateSystemDefinition
            )
            : base(ownerView,
                  coordinateSystemDefinition
                  )
        { }

        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(
                new _CoordinateSystemLayoutOption(
                    null,
                    false
                    )
                );
        }

        /// <summary>
        /// A fresh builder is created for every axis view requested.
        /// </summary>
        protected override IAxisView _createAxisView(
            ICoordinateSystemView coordinateSystemView,
            IAxisDefinition axisDefinition
        )
        {
            return new _SwingLineAxisViewBuilder().buildAxisView(coordinateSystemView, axisDefinition);
        }

        public override String _getLayoutType()
        { return _SwingXyCartesianCoordinateSystemConstants._layoutType; }
    }
}
