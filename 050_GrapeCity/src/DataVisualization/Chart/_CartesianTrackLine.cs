/*
 * Draws a straight track line between two stored points, styled by the track-line option. Hit
 * testing asks the stored rectangle, not the line itself.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrackLine : _TrackLine
    {
        private readonly IPoint _p1;

        private readonly IPoint _p2;

        private readonly IRectangle _region;

        public _CartesianTrackLine(ITrackLineOption option, IPoint p1, IPoint p2, IRectangle region) : base(option)
        {
            this._p1 = p1;
            this._p2 = p2;
            this._region = region;
        }

        public override void draw(IRender render)
        {
            var trackLineOption = option as ITrackLineOption;

            // Keep beginTransform and restoreTransform around both the style call and drawLine, so
            // the style applies only to this line.
            render.beginTransform();
            _OptionUtility._applyTrackLineStyleOption(render, trackLineOption);
            render.drawLine(_p1.x, _p1.y, _p2.x, _p2.y, null, null);
            render.restoreTransform();
        }

        public override bool contains(IPoint pt)
        {
            // The result depends only on _region: a point on the line but outside the rectangle is
            // not contained.
            return _region.contains(pt);
        }
    }
}
