/*
 * Defines a mutable rectangle whose four coordinate setters reject values that fail a number check
 * or are NaN, plus geometry helpers built on those coordinates. It also defines a comparer that
 * treats two rectangles as equal when each coordinate matches under a number comparer with an
 * optional precision. The derived members (right, bottom, center and so on) are recomputed from
 * the stored fields on each read.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Object = System.Object;
using Array = System.Array;
using GrapeCity.DataVisualization.Chart.Services;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Chart.Components;
using GrapeCity.DataVisualization.Chart.Components.DataModels;
using GrapeCity.DataVisualization.Chart.Extensions;
using GrapeCity.DataVisualization.Infrastructure.Extensions;
using GrapeCity.DataVisualization.Chart.Precalculation.TableInstances;
using GrapeCity.DataVisualization.Chart.Interfaces.Components;
using GrapeCity.DataVisualization.Chart.Settings;
using GrapeCity.DataVisualization.Chart.Components.Layouts;
using GrapeCity.DataVisualization.Chart.Components.Rendering;

namespace GrapeCity.DataVisualization.Chart
{
	public class Rect : IRectangle, ICloneable<IRectangle>, IEquatable<IRectangle>
	{

		public Rect(double left, double top, double width, double height)
		{
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
		}
		/// <summary>
		/// One shared instance of ReadOnlyRectangle, exposed through the IRectangle interface.
		/// </summary>
		public static readonly IRectangle ReadOnlyRect = new ReadOnlyRectangle();

		private double _left;

		public double left 
		{
			get
			{
				return this._left;
			}
			set
			{
				// An unchanged value returns before validation, so re-assigning the current value
				// never throws.
				if (this._left == value) { return; }
				// A value that fails either check throws RuntimeError with
				// LegalNumberValueRequired and leaves the field unchanged.
				if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

				this._left = value;
			}
		}

		private double _top;

		public double top 
		{
			get
			{
				return this._top;
			}
			set
			{
				if (this._top == value) { return; }
				if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

				this._top = value;
			}
		}

		private double _width;

		public double width
		{
			get
			{
				return this._width;
			}
			set
			{
				if (this._width == value) { return; }
				if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

				this._width = value;
			}
		}

		private double _height;

		public double height 
		{
			get
			{
				return this._height;
			}
			set
			{
				if (this._height == value) { return; }
				if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
				{
					throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
				}

				this._height = value;
			}
		}
		public double right => left + width;
		public double bottom => top + height;
		public IPoint location => new Point(left, top);
		public IPoint center => new Point(left  + width / 2, top + height / 2);
		public ISize size => new Size(width, height);
		/// <summary>
		/// Left and top edges are inclusive, right and bottom exclusive. For Rect(0,0,10,10), (0,0)
		/// is inside but (10,5) is not. The conditions are written negated, so a NaN coordinate in
		/// the point returns false.
		/// </summary>
		public bool contains(IPoint point)
		{
			if (!(point.x >= left)) { return false; }
			if (!(point.x < right)) { return false; }
			if (!(point.y >= top)) { return false; }
			return point.y < bottom;
		}
		/// <summary>
		/// Overlap must be strict on both axes, so rectangles that only share an edge do not
		/// intersect. For example, (0,0,10,10) and (10,0,5,5) return false.
		/// </summary>
		public bool intersectsWith(IRectangle other)
		{
			if (!(left < other.right)) { return false; }
			if (!(right > other.left)) { return false; }
			if (!(top < other.bottom)) { return false; }
			return bottom > other.top;
		}
		/// <summary>
		/// Grows each side by dx and dy, or shrinks it when they are negative; every assignment
		/// goes through the validating setters. Example: (10,10,20,20) with inflate(2,3) becomes
		/// (8,7,24,26).
		/// </summary>
		public void inflate(double dx, double dy)
		{
			left -= dx;
			top -= dy;
			width += 2 * dx;
			height += 2 * dy;
		}
		public void offset(double dx, double dy)
		{
			left += dx;
			top += dy;
		}
		public IRectangle clone() => new Rect(left, top, width, height);
		/// <summary>
		/// Exact field-by-field comparison with no tolerance; use
		/// _RectanglePixelRoundEqualityComparer for rounded comparison.
		/// </summary>
		public bool equalsWith(IRectangle other)
		{
			if (other == null) { return false; }
			if (left != other.left) { return false; }
			if (top != other.top) { return false; }
			if (width != other.width) { return false; }
			if (height != other.height) { return false; }
			return true;
		}
	}

	public class _RectanglePixelRoundEqualityComparer : IEqualityComparer<IRectangle>
	{

		/// <summary>
		/// Shared default instance, built with no precision, so it uses the shared number comparer.
		/// </summary>
		public static readonly IEqualityComparer<IRectangle> _rectanglePixelRoundEqualityComparer = new _RectanglePixelRoundEqualityComparer();

		private readonly IEqualityComparer<System.Nullable<double>> _numberComparer;

		/// <summary>
		/// A null precision reuses the shared number comparer; any other value creates a new one
		/// with that precision.
		/// </summary>
		public _RectanglePixelRoundEqualityComparer(double? precision = default)
		{
			IEqualityComparer<System.Nullable<double>> comparer;
			if (precision == null)
			{
				comparer = _NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer;
			}
			else
			{
				comparer = new _NumberPixelRoundEqualityComparer(precision);
			}
			this._numberComparer = comparer;
		}
		public bool _equalsWith(IRectangle a, IRectangle b)
		{
			// Two null rectangles are equal. A single null makes the pair unequal.
			if (a == null) { return b == null; }
			if (b == null) { return false; }
			if (!this._numberComparer._equalsWith(a.left, b.left)) { return false; }
			if (!this._numberComparer._equalsWith(a.top, b.top)) { return false; }
			if (!this._numberComparer._equalsWith(a.width, b.width)) { return false; }
			return this._numberComparer._equalsWith(a.height, b.height);
		}
	}
}
