/*
 * Lets a layout pass move a data label tentatively. translate shifts a working box and shape and
 * adds up the total offset, then update applies that offset to the label in one call and reloads
 * the working state. hidden reads and writes the label's overlap flag.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class SmartLabelPack
    {
        public _BELROVANDataLabelFrame label { get; set; }

        /// <summary>
        /// Running sum of translate calls since the last init, as [dx, dy]; translate(3, -1) then
        /// translate(2, 4) leaves [5, 3].
        /// </summary>
        private List<double> _offset; // x, y
        private _RectangleShape _shape;
        private IRectangle _box;
        public Vector velocity { get; set; }
        public bool visible { get; set; }
        public SmartLabelPack(_BELROVANDataLabelFrame label)
        {
            this.visible = true;
            this.label = label;
            this.init();
        }
        public bool hidden
        {
            get
            {
                return label._getOverlap();
            }
            set
            {
                label._setOverlap(value);
            }
        }
        /// <summary>
        /// Zeroes offset and velocity, so calling it before update discards pending movement.
        /// </summary>
        public void init()
        {
            var shape = label._rectangleShape();
            this._shape = shape != null ? shape.clone() as _RectangleShape : null;
            this._box = label.box();

            this._offset = new List<double> { 0, 0 };
            this.velocity = new Vector(0, 0);
        }
        public IRectangle box()
        {
            return this._box;
        }
        public _RectangleShape shape()
        {
            return this._shape;
        }
        public IPoint position()
        {
            return this._box != null ? this._box.center : null;
        }
        public IPoint lineStart()
        {
            return label._lineStart();
        }
        public void translate(double dx, double dy)
        {
            this._offset[0] += dx;
            this._offset[1] += dy;

            // The offset grows even when box or shape is null.
            if (this._box != null)
            {
                this._box.left += dx;
                this._box.top += dy;
            }
            if (this._shape != null)
            {
                this._shape._translate(dx, dy);
            }
        }
        public void update()
        {
            // A zero offset skips the label call, but init always runs to re-read box and shape.
            if (this._offset[0] != 0 || this._offset[1] != 0)
            {
                label._translate(this._offset[0], this._offset[1]);
            }

            this.init();
        }
    }
}
