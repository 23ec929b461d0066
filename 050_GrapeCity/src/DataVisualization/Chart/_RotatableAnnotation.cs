/*
 * Base class for annotations that can be rotated. Angles come in as degrees and are stored as
 * radians, and drawing depends on a transformation matrix. Before each layout, the matrix
 * transform info is either reset with the matrix cleared, or created if it is absent. The base
 * render runs only after _updateMatrix has supplied a non-null matrix. Subclasses can supply their
 * own transform info by overriding _createTransformInfo.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _RotatableAnnotation : _Annotation, IRotatableAnnotation
    {
        /// <summary>
        /// Both angle fields hold radians, and null means unset.
        /// </summary>
        private double? _rotate;
        private double? _relativeRotate;
        protected IMatrix _matrix;

        public _RotatableAnnotation(double? rotateAngle = default)
        {
            this.rotate = rotateAngle;
        }

        public IMatrixTransformInfo _getMatrixTransformInfo()
        {
            return this._transformInfo as IMatrixTransformInfo;
        }

        public double? relativeRotate
        {
            get
            {
                return this._relativeRotate;
            }
            set
            {
                if (!value.HasValue)
                {
                    this._relativeRotate = null;
                    return;
                }
                // A NaN value is ignored and leaves the previous angle in place; it does not clear
                // it.
                if (double.IsNaN(value.Value))
                {
                    return;
                }
                // Degrees are converted to radians, so 90 is stored as π/2, about 1.5708.
                this._relativeRotate = value * System.Math.PI / 180;
            }
        }

        public double? rotate
        {
            get
            {
                return this._rotate;
            }
            set
            {
                if (!value.HasValue)
                {
                    this._rotate = null;
                    return;
                }
                if (double.IsNaN(value.Value))
                {
                    return;
                }
                // This is the same conversion as relativeRotate, so 180 is stored as π.
                this._rotate = value * System.Math.PI / 180;
            }
        }

        protected override void _beforeLayout(IRender render, IRenderContext context)
        {
            base._beforeLayout(render, context);
            // If _transformInfo exists but is not an IMatrixTransformInfo, the cast gives null and
            // a new transform info replaces it.
            if (this._getMatrixTransformInfo() != null)
            {
                this._getMatrixTransformInfo().init();
                // Clearing the matrix means this annotation draws nothing until a new matrix is
                // supplied after this layout.
                this._matrix = null;
            }
            else
            {
                // On this path _matrix is not cleared, so it is null unless _updateMatrix has
                // already run.
                this._transformInfo = this._createTransformInfo();
            }
        }

        public override void _render(IRender render, IRenderContext context)
        {
            // A null matrix skips drawing completely.
            if (this._matrix != null)
            {
                base._render(render, context);
            }
        }

        protected virtual IMatrixTransformInfo _createTransformInfo()
        {
            return new _MatrixTransformInfo();
        }

        /// <summary>
        /// Passing null turns rendering off again.
        /// </summary>
        public void _updateMatrix(IMatrix matrix)
        {
            this._matrix = matrix;
        }
    }
}
