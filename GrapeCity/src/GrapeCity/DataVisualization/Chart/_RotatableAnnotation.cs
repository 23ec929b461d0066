/*
 * Rotatable annotation that stores its rotation angles in radians. Each layout pass resets the
 * matrix transform info and clears the cached matrix. Rendering happens only after _updateMatrix
 * has supplied a new matrix following layout.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _RotatableAnnotation : _Annotation, IRotatableAnnotation, IAnnotation, IQueryInterface
	{
		private double? _rotate;
		private double? _relativeRotate;

		protected IMatrix _matrix;

		public _RotatableAnnotation(double? rotateAngle = null)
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
				// Input is in degrees and is stored in radians, so 90 becomes PI/2 (about 1.5708).
				// A NaN input is ignored and the previous value is kept.
				if (value == null)
				{
					this._relativeRotate = null;
				}
				else if (!GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value.Value))
				{
					this._relativeRotate = value * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
				}
			}
		}

		public double? rotate
		{
			get
			{
				return this._rotate;
			}

			// The conversion matches relativeRotate: 180 is stored as PI, null clears the value
			// and NaN leaves it unchanged.
			set
			{
				if (value == null)
				{
					this._rotate = null;
				}
				else if (!GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value.Value))
				{
					this._rotate = value * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
				}
			}
		}

		protected override void _beforeLayout(IRender render, IRenderContext context)
		{
			base._beforeLayout(render, context);
			// Existing transform info is reinitialised and the matrix dropped, so stale geometry
			// is never drawn. The first layout creates the transform info instead.
			if (this._getMatrixTransformInfo() != null)
			{
				this._getMatrixTransformInfo().init();
				this._matrix = null;
			}
			else
			{
				this._transformInfo = this._createTransformInfo();
			}
		}

		public override void _render(IRender render, IRenderContext context)
		{
			// Without a matrix from _updateMatrix, nothing is drawn.
			if (this._matrix != null)
			{
				base._render(render, context);
			}
		}

		protected virtual IMatrixTransformInfo _createTransformInfo()
		{
			return new _MatrixTransformInfo();
		}

		public void _updateMatrix(IMatrix matrix)
		{
			this._matrix = matrix;
		}
	}
}
