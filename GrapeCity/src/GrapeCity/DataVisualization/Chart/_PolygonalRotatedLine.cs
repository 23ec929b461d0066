/*
 * Describes a rotated line that also stores two nearby angles, nearbyAngle and nearbyNextAngle,
 * alongside the center, widths and angle that the base _RotatedLine constructor receives.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _PolygonalRotatedLine : _RotatedLine {

        private double _nearbyAngle;
        private double _nearbyNextAngle;

        public double nearbyAngle {
            get {
                return this._nearbyAngle;
            }
            set {
                this._nearbyAngle = value;
            }
        }

        public double nearbyNextAngle {
            get {
                return this._nearbyNextAngle;
            }
            set {
                this._nearbyNextAngle = value;
            }
        }

        /// <summary>
        /// The first five arguments go unchanged to the base constructor. The two nearby angles are
        /// then stored through their property setters, which only assign the backing fields.
        /// </summary>
        public _PolygonalRotatedLine(double cx, double cy, double leftwidth, double rightwidth, double angle, double nearbyAngle, double nearbyNextAngle) : base(cx, cy, leftwidth, rightwidth, angle) {
            this.nearbyAngle = nearbyAngle;
            this.nearbyNextAngle = nearbyNextAngle;
        }
    }
}
