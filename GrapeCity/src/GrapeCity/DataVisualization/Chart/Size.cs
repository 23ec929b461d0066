/*
 * Holds a width and height pair that the setters check: a value the TypeScript helpers don't
 * report as a number, or report as NaN, raises a RuntimeError with LegalNumberValueRequired.
 * Copying and equality both read through the public properties.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class Size : ISize, ICloneable<ISize>, IEquatable<ISize>
	{
		private double _width;
		private double _height;

		/// <summary>
		/// Assigning through the properties rather than the fields makes construction run the same
		/// validation, so a bad argument throws here.
		/// </summary>
		public Size(double width, double height)
		{
			this.width = width;
			this.height = height;
		}

		public double width
		{
			get
			{
				return this._width;
			}
			set
			{
				if (TypeScript.Functions.TypeOf(value) != "number" || TypeScript.Functions.isNaN(value))
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired,
						new object[] { value });
				if (this._width == value) return;
				this._width = value;
			}
		}

		public double height
		{
			get
			{
				return this._height;
			}
			set
			{
				if (TypeScript.Functions.TypeOf(value) != "number" || TypeScript.Functions.isNaN(value))
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired,
						new object[] { value });
				if (this._height == value) return;
				this._height = value;
			}
		}

		public ISize clone()
		{
			return new Size(this.width, this.height);
		}

		/// <summary>
		/// Exact double comparison of width, then height; a null argument gives false.
		/// </summary>
		public bool equalsWith(ISize other)
		{
			if (other == null) return false;
			if (this.width != other.width) return false;
			return this.height == other.height;
		}
	}
}
