/*
 * Draws a circular track line around a center and answers hit tests against a separately supplied
 * region rather than against the drawn arc.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public class _RadialTrackLine : _TrackLine {
        private readonly double _cx;
        private readonly double _cy;
        private readonly double _radius;
        private readonly double _startAngle;
        private readonly double _sweep;
        private readonly _BaseShape _region;


        public _RadialTrackLine(ITrackLineOption option, double cx, double cy, double radius, double startAngle, double sweep, _BaseShape region)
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
            var trackLineOption = this.option as ITrackLineOption;

            // Passing r as both radii to drawDonut gives a ring of zero thickness, so only the
            // stroked arc from startAngle over sweep shows. The fill is set to none first.
            var r = this._radius;
            // The style changes sit between beginTransform and restoreTransform; keep these calls
            // paired.
            render.beginTransform();

            render.fill = _CssColor.NoneColor();
            _OptionUtility._applyTrackLineStyleOption(render, trackLineOption);



            render.drawDonut(this._cx, this._cy, r, r, this._startAngle, this._sweep, null, null);

            render.restoreTransform();
        }

        public override bool contains(IPoint point) {
            return _ShapeUtil._shapeContainsPoint(this._region, point);
        }


    }
}
