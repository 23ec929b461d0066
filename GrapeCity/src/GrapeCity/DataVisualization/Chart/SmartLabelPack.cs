/*
 * Moves a data label's geometry during a layout pass without moving the label at each step. It
 * takes geometry from the label's clone calls, shifts that geometry in translate and adds each
 * shift to a running offset. update then applies the summed offset to the label in one call. Use
 * it in this order: construct, call translate as often as needed, then call update, which re-reads
 * the label's geometry and resets the offset and velocity.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class SmartLabelPack {
        private _BELROVANDataLabelFrame label_;
        /// <summary>
        /// Net x (index 0) and y (index 1) movement since the last init.
        /// </summary>
        private List<double> offset;
        private _RectangleShape shape_;
        private IRectangle box_;
        private Vector velocity_;
        private bool visible_;

        public _BELROVANDataLabelFrame label {
            get { return this.label_; }
            set { this.label_ = value; }
        }

        public Vector velocity {
            get { return this.velocity_; }
            set { this.velocity_ = value; }
        }

        public bool visible {
            get { return this.visible_; }
            set { this.visible_ = value; }
        }

        public SmartLabelPack(_BELROVANDataLabelFrame label) {
            this.visible = true;
            this.label = label;
            this.init();
        }

        public bool hidden {
            // Maps to the label's overlap flag, which is separate from visible.
            get { return this.label._getOverlap(); }
            set { this.label._setOverlap(value); }
        }

        public void init() {
            var rectangleShape = this.label._rectangleShape();
            if (rectangleShape != null)
                this.shape_ = rectangleShape.clone() as _RectangleShape;
            else
                this.shape_ = null;
            this.box_ = this.label.CloneRectangle();
            this.offset = new List<double> { 0d, 0d };
            this.velocity = new Vector(0d, 0d);
        }

        public IRectangle box() {
            return this.box_;
        }

        public _RectangleShape shape() {
            return this.shape_;
        }

        public IPoint position() {
            if (this.box_ != null) {
                // Null when the label gave no rectangle to clone.
                return this.box_.center;
            }
            return null;
        }

        public IPoint lineStart() {
            return this.label._lineStart();
        }

        public void translate(double dx, double dy) {
            // Example: translate(3, -2) called twice leaves offset at (6, -4), and the box has
            // moved by the same amount.
            this.offset[0] = this.offset[0] + dx;
            this.offset[1] = this.offset[1] + dy;
            if (this.box_ != null) {
                this.box_.left += dx;
                this.box_.top += dy;
            }
            if (this.shape_ != null) {
                this.shape_._translate(dx, dy);
            }
        }

        public void update() {
            // Skips the label call when the net movement is zero.
            if (this.offset[0] != 0d || this.offset[1] != 0d) {
                this.label._translate(this.offset[0], this.offset[1]);
            }
            // Re-reads geometry from the moved label and sets the offset back to zero, so a second
            // update does not move the label again.
            this.init();
        }
    }
}
