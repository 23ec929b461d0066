/*
 * Mirrored XY coordinate-system view for the swing layout. It lays itself out with the swing
 * layout policy and a default layout option of (null, false). It creates its axes through
 * _SwingLineAxisViewBuilder, and it reports the "SwingXy" layout type in place of the base type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _Responsible for chart coordinate sysytem view layout.
    /// </summary>
    public class _SwingLineCartesianCoordinateSystemView : _MirrorXyCartesianCoordinateSystemView
    {
        public _SwingLineCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {

        }

        protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
        {
            return new _EChartSwingMirrorXyCartesianCoordinateSystemViewLayoutPolicy(new _CoordinateSystemLayoutOption(null, false));
        }

        protected override IAxisView _createAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            return new _SwingLineAxisViewBuilder().buildAxisView(coordinateSystemView, axisDefinition);
        }

        public override string _getLayoutType()
        {
            return _SwingXyCartesianCoordinateSystemConstants._layoutType; 
        }
    }
}
