/*
 * Draws a straight track line between two points using the track line style and no fill, while hit
 * testing uses the given region, not the segment itself.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public class _TrackStraightLine : _TrackLine {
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
            // Both points are dereferenced here, so they must be non-null before draw is called.
            var p1 = this._p1;
            var p2 = this._p2;
            var trackLineOption = this.option as ITrackLineOption;


            render.beginTransform();
            render.fill = _CssColor.NoneColor();
            _OptionUtility._applyTrackLineStyleOption(render, trackLineOption);

            render.drawLine(p1.x, p1.y, p2.x, p2.y, null, null);
            render.restoreTransform();
        }


        /// <summary>
        /// Delegates to the region shape given at construction, which is fixed for the life of the
        /// instance.
        /// </summary>
        public override bool contains(IPoint point)
        {
            return _ShapeUtil._shapeContainsPoint(this._region, point);
        }

    }
}
