/*
 * Trackers are drawable shapes with a hit test. The abstract base keeps the tracker option, draws
 * nothing and contains no point by default. The track-area subclasses override both methods, for a
 * rectangle or for a donut. Each draw is wrapped in beginTransform and restoreTransform, so the
 * track-area style applied to the render stays inside that call. The painted geometry and the
 * hit-test region are passed in separately, so the area that reacts to a point can differ from the
 * area painted.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrackArea : _TrackArea
    {
        /// <summary>
        /// Location and size describe the painted rectangle; region is used only by contains.
        /// </summary>
        public _CartesianTrackArea(ITrackAreaOption option, IPoint location, ISize size, IRectangle region) : base(option)
        {
            _locationInfo = location;
            _sizeInfo = size;
            _regionInfo = region;
        }

        public override void draw(IRender render)
        {
            // The stored option can only have come in through the ITrackAreaOption constructor
            // parameter, so the cast gets back that object.
            var trackAreaOption = option as ITrackAreaOption;

            render.beginTransform();
            _OptionUtility._applyTrackAreaStyleOption(render, trackAreaOption);
            render.drawRect(_locationInfo.x, _locationInfo.y, _sizeInfo.width, _sizeInfo.height, null, null);
            render.restoreTransform();
        }

        public override bool contains(IPoint pt)
        {
            return _regionInfo.contains(pt);
        }

        private readonly IPoint _locationInfo;
        private readonly ISize _sizeInfo;
        private readonly IRectangle _regionInfo;
    }

    public abstract class _TrackArea : _Tracker
    {
        public _TrackArea(ITrackAreaOption option) : base(option)
        {
        }
    }

    public class _RadialTrackArea : _TrackArea
    {
        public _RadialTrackArea(ITrackAreaOption option, _DonutShape area, _DonutShape region) : base(option)
        {
            _regionInfo = region;
            _areaInfo = area;
        }

        public override void draw(IRender render)
        {
            var geometryInfo = _areaInfo;

            var trackAreaOption = option as ITrackAreaOption;

            render.beginTransform();
            _OptionUtility._applyTrackAreaStyleOption(render, trackAreaOption);
            render.drawDonut(geometryInfo.center.x, geometryInfo.center.y, geometryInfo.radius, geometryInfo.innerRadius, geometryInfo.startAngle, geometryInfo.sweepAngle, null, null);
            render.restoreTransform();
        }

        /// <summary>
        /// Hit testing uses the region donut, not the area donut that draw paints.
        /// </summary>
        public override bool contains(IPoint point)
        {
            return _ShapeUtil._shapeContainsPoint(_regionInfo, point);
        }

        private readonly _DonutShape _regionInfo;
        private readonly _DonutShape _areaInfo;
    }

    public abstract class _Tracker : ITracker
    {
        public ITrackerOption option
        {
            get { return _option; }
            private set { _option = value; }
        }

        public _Tracker(ITrackerOption option)
        {
            this.option = option;
        }

        /// <summary>
        /// No-op by default, so a tracker with nothing to paint needs no override.
        /// </summary>
        public virtual void draw(IRender render)
        {
        }

        public virtual bool contains(IPoint pt)
        {
            return false;
        }

        private ITrackerOption _option;
    }
}
