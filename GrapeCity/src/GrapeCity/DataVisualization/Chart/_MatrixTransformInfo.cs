/*
 * Holds a matrix transform as a rotation plus two-element scale and skew lists, defaulting to no
 * rotation, scale 1 on both axes and no skew. init, assign and lerp all write into the existing
 * lists element by element rather than replacing them, so each list must already hold two entries.
 * equalsWith compares all five values exactly, and clone builds a default instance and then
 * assigns from this one, so the copy gets its own lists.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _MatrixTransformInfo: IMatrixTransformInfo {
        private double _rotation;
        private List<double> _scale;
        private List<double> _skew;
        public double rotation {
            get { return (this._rotation); }
            set { this._rotation = value; }
        }

        public List<double> scale {
            get { return (this._scale); }
            set { this._scale = value; }
        }

        /// <summary>
        /// Only the constructor replaces the skew list; everywhere else changes its elements in
        /// place.
        /// </summary>
        public List<double> __skew {
            get { return (this._skew); }
            private set { this._skew = value; }
        }

        public _MatrixTransformInfo() {
            this.rotation = 0;
            this.scale = new List<double>() { 1, 1 };
            this.__skew = new List<double>() { 0, 0 };
        }
        
        /// <summary>
        /// Resets the values in place, keeping the same list instances.
        /// </summary>
        public virtual void init() {
            this.rotation = 0;
            ArrayExtension.set(this.scale, 0, 1.0);
            ArrayExtension.set(this.scale, 1, 1.0);
            ArrayExtension.set(this.__skew, 0, 0.0);
            ArrayExtension.set(this.__skew, 1, 0.0);
        }
        public virtual void assign(ITransformInfo info) {
            // The explicit cast throws InvalidCastException when the argument does not implement
            // IMatrixTransformInfo.
            var destInfo = (IMatrixTransformInfo)(info);
            this.rotation = destInfo.rotation;
            ArrayExtension.set(this.scale, 0, ArrayExtension.get(destInfo.scale, 0));
            ArrayExtension.set(this.scale, 1, ArrayExtension.get(destInfo.scale, 1));
            ArrayExtension.set(this.__skew, 0, ArrayExtension.get(destInfo.__skew, 0));
            ArrayExtension.set(this.__skew, 1, ArrayExtension.get(destInfo.__skew, 1));
        }

        /// <summary>
        /// Each of the five values is passed to _LerpUtil.lerp separately with the same t, so
        /// rotation, both scales and both skews follow the same progress value.
        /// </summary>
        public virtual void lerp(ITransformInfo start, ITransformInfo end, double t) {
            var startInfo = (IMatrixTransformInfo)(start);
            var endInfo = (IMatrixTransformInfo)(end);
            this.rotation = _LerpUtil.lerp(startInfo.rotation, endInfo.rotation, t);
            ArrayExtension.set(this.scale, 0, _LerpUtil.lerp(ArrayExtension.get(startInfo.scale, 0), ArrayExtension.get(endInfo.scale, 0), t));
            ArrayExtension.set(this.scale, 1, _LerpUtil.lerp(ArrayExtension.get(startInfo.scale, 1), ArrayExtension.get(endInfo.scale, 1), t));
            ArrayExtension.set(this.__skew, 0, _LerpUtil.lerp(ArrayExtension.get(startInfo.__skew, 0), ArrayExtension.get(endInfo.__skew, 0), t));
            ArrayExtension.set(this.__skew, 1, _LerpUtil.lerp(ArrayExtension.get(startInfo.__skew, 1), ArrayExtension.get(endInfo.__skew, 1), t));
        }

        public virtual bool equalsWith(ITransformInfo other) {
            // Any other type, including one that only implements the interface, is never equal;
            // the values are compared with exact equality, so a NaN in either instance makes the
            // result false.
            if (!(other is _MatrixTransformInfo)) { return false; };
            if (this.rotation != ((_MatrixTransformInfo)(other)).rotation) { return false; };
            if (ArrayExtension.get(this.scale, 0) != ArrayExtension.get(((_MatrixTransformInfo)(other)).scale, 0)) { return false; };
            if (ArrayExtension.get(this.scale, 1) != ArrayExtension.get(((_MatrixTransformInfo)(other)).scale, 1)) { return false; };
            if (ArrayExtension.get(this.__skew, 0) != ArrayExtension.get(((_MatrixTransformInfo)(other)).__skew, 0)) { return false; };
            if (ArrayExtension.get(this.__skew, 1) != ArrayExtension.get(((_MatrixTransformInfo)(other)).__skew, 1)) { return false; };
            return true;
        }

        /// <summary>
        /// Builds a plain _MatrixTransformInfo even when called on a subclass that does not
        /// override this method.
        /// </summary>
        public virtual ITransformInfo clone() {
            var info = new _MatrixTransformInfo();
            info.assign(this);
            return info;
        }
    }
}
