/*
 * Defines the track-line base and two concrete track lines: one draws an arc around a centre, the
 * other a straight segment. Both draw the same way: open a transform, set the fill to none, apply
 * the track-line style from the option, draw, then restore. Hit testing in both ignores the drawn
 * geometry and checks the stored region shape instead.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Adds nothing to _Tracker except requiring a track-line option, which the subclasses cast
    /// back from option when they draw.
    /// </summary>
    public abstract class _TrackLine : _Tracker
    {
        public _TrackLine(ITrackLineOption option) : base(option) { }
    }

    public class _RadialTrackLine : _TrackLine
    {
        private readonly double _cx;

        private readonly double _cy;

        private readonly double _radius;

        private readonly double _startAngle;

        private readonly double _sweep;

        /// <summary>
        /// Used only by contains. The caller supplies it separately from the arc geometry.
        /// </summary>
        private readonly _BaseShape _region;

        public _RadialTrackLine(
            ITrackLineOption option, double cx, double cy, double radius, double startAngle, double sweep,
            _BaseShape region)
            : base(option)
        {
            this._cx = cx;
            this._cy = cy;
            this._radius = radius;
            this._startAngle = startAngle;
            this._sweep = sweep;
            this._region = region;
        }

        public override void draw(IRender render)
        {
            var trackLineOption = option as ITrackLineOption;
            var browseRadius = _radius;

            render.beginTransform();

            // The fill is cleared before the style option is applied, so any fill the style sets
            // takes precedence.
            render.fill = _CssColor._none();
            _OptionUtility._applyTrackLineStyleOption(render, trackLineOption);
            // The same radius is passed for both radius arguments, and the start angle and sweep
            // are passed through unchanged.
            render.drawDonut(_cx, _cy, browseRadius, browseRadius, _startAngle, _sweep, null, null);

            render.restoreTransform();
        }

        public override bool contains(IPoint point)
        {
            return _ShapeUtil._shapeContainsPoint(_region, point);
        }
    }

    public class _TrackStraightLine : _TrackLine
    {
        private readonly IPoint _p1;

        private readonly IPoint _p2;
        
        private readonly _BaseShape _region;

        public _TrackStraightLine(ITrackLineOption option, IPoint p1, IPoint p2, _BaseShape region)
            : base(option)
        {
            this._p1 = p1;
            this._p2 = p2;
            this._region = region;
        }

        public override void draw(IRender render)
        {
            var p1 = this._p1;
            var p2 = this._p2;
            var trackLineOption = option as ITrackLineOption;

            render.beginTransform();
       
            // Same order as the radial line: clear the fill, then apply the style, so the style
            // can still override the fill.
            render.fill = _CssColor._none();
            _OptionUtility._applyTrackLineStyleOption(render, trackLineOption);
            render.drawLine(p1.x, p1.y, p2.x, p2.y, null, null);
            
            render.restoreTransform();
        }

        public override bool contains(IPoint point)
        {
          // Hit testing uses the region shape, not the segment between _p1 and _p2.
          return _ShapeUtil._shapeContainsPoint(_region, point);
        }
    }
}
