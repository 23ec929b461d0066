/*
 * Describes a line segment through a centre point at an angle, reaching leftwidth to one side of
 * the centre and rightwidth to the other. The constructor computes the endpoints once; the centre
 * is fixed, while the angle and endpoints can be replaced later.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _RotatedLine {
        private IPoint _startPoint;
        public IPoint startPoint {
            get {
                return this._startPoint;
            }
            set {
                this._startPoint = value;
            }
        }

        private IPoint _endPoint;
        public IPoint endPoint {
            get {
                return this._endPoint;
            }
            set {
                this._endPoint = value;
            }
        }

        private double _angle;
        public double angle {
            get {
                return this._angle;
            }
            set {
                this._angle = value;
            }
        }

        /// <summary>
        /// The centre is set only in the constructor; changing angle or the points afterwards does
        /// not recompute the others.
        /// </summary>
        private readonly double _cx;
        private readonly double _cy;

        public _RotatedLine(double cx, double cy, double leftwidth, double rightwidth, double angle) {
            this._cx = cx;
            this._cy = cy;
            this.angle = angle;
            this.endPoint = new Point(0d, 0d);
            // The end lies at the centre plus (sin a, -cos a) times rightwidth, and the start at
            // the centre minus that direction times leftwidth. With centre (100,50), angle 0,
            // rightwidth 30 and leftwidth 20, the end is (100,20) and the start is (100,70).
            this.endPoint.x = cx + Math.sin(this.angle) * rightwidth;
            this.endPoint.y = cy - Math.cos(this.angle) * rightwidth;
            this.startPoint = new Point(0d, 0d);
            this.startPoint.x = cx - Math.sin(this.angle) * leftwidth;
            this.startPoint.y = cy + Math.cos(this.angle) * leftwidth;
        }

        public double cx {
            get {
                return this._cx;
            }
        }

        public double cy {
            get {
                return this._cy;
            }
        }
    }
}
