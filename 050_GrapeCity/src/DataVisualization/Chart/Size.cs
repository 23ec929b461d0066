/*
 * Holds a width and height pair whose setters reject values that are not numbers or are NaN, and
 * offers copying and value comparison against any ISize.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class Size : ISize, ICloneable<ISize>, IEquatable<ISize>
	{
		double _width;
		double _height;

		/// <summary>
		/// Assigns through the property setters, so the constructor applies the same validation and
		/// a NaN argument throws.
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
				// The early return runs before validation; NaN never equals itself, so a NaN value
				// falls through to the check and throws.
				if (this._width == value) { return; }
				if (Functions.TypeOf(value) != "number" || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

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
				if (this._height == value) { return; }
				if (Functions.TypeOf(value) != "number" || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

				this._height = value;
			}
		}

		public ISize clone()
		{
			return new Size(this.width, this.height);
		}

		public bool equalsWith(ISize other)
		{
			if (other == null) { return false; }

			if (this.width != other.width) { return false; }

			return this.height == other.height;
		}
	}

}
