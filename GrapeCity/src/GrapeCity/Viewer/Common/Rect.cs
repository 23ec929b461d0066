using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Represents rectangle in two-dimensional space (in usual Document coordinates)
	/// </summary>
	[DebuggerDisplay("X = {_x}, Y = {_y}, Width = {_width}, Height = {_height}")]
	public struct Rect
	{
		/// <summary>
		/// Empty rectangle, i.e. rectangle with position (0,0) and zero size.
		/// </summary>
		public static readonly Rect Empty = new Rect();

		private readonly double _height;
		private readonly double _width;
		private readonly double _x;
		private readonly double _y;

		/// <summary>
		///     Create new rectangle
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <param name="width">width of rectangle</param>
		/// <param name="height">height of rectangle</param>
		public Rect(double x, double y, double width, double height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public static implicit operator Rect(RectangleF rect)
		{
			return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		///     Create new rectangle with top-left corner at provided point and size
		/// </summary>
		/// <param name="location">Point of top-left corner</param>
		/// <param name="size">Width and height of rectangle</param>
		public Rect(Point location, Size size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		#region Properties

		/// <summary>
		///     Top-left corner of rectangle
		/// </summary>
		public Point Location
		{
			get { return new Point(_x, _y); }
		}

		/// <summary>
		///     Size of rectangle (width, height)
		/// </summary>
		public Size Size
		{
			get { return new Size(Width, Height); }
		}

		/// <summary>
		///     X coordinate
		/// </summary>
		public double X
		{
			get { return _x; }
		}

		/// <summary>
		///     Y coordinate
		/// </summary>
		public double Y
		{
			get { return _y; }
		}

		/// <summary>
		///     Width of rectangle
		/// </summary>
		public double Width
		{
			get { return _width; }
		}

		/// <summary>
		///     Height of rectangle
		/// </summary>
		public double Height
		{
			get { return _height; }
		}

		/// <summary>
		///     Left coordinate, equals to X
		/// </summary>
		public double Left
		{
			get { return X; }
		}

		/// <summary>
		///     Top coordinate, equals to Y
		/// </summary>
		public double Top
		{
			get { return Y; }
		}

		/// <summary>
		///     Right coordinate, equals to X + Width
		/// </summary>
		public double Right
		{
			get { return X + Width; }
		}

		/// <summary>
		///     Bottom coordinate, equals to Y + Height
		/// </summary>
		public double Bottom
		{
			get { return Y + Height; }
		}

		/// <summary>
		///     Whether rectangle has zero area (it could be with zero width or height)
		/// </summary>
		public bool IsEmpty
		{
			// A negative width or height also counts as empty.
			get { return Width <= 0 || Height <= 0; }
		}

		#endregion

		#region Static

		/// <summary>
		///     Create new rectangle from it left, top, right and bottom parametres
		/// </summary>
		/// <param name="left">Left X coordinate</param>
		/// <param name="top">Top Y coordinate</param>
		/// <param name="right">Right X coordinate</param>
		/// <param name="bottom">Bottom Y coordinate</param>
		/// <returns>New rectangle</returns>
		public static Rect FromLTRB(double left, double top, double right, double bottom)
		{
			// No normalisation; if right < left, the width comes out negative.
			return new Rect(left, top, right - left, bottom - top);
		}

		#endregion

		#region Equality

		/// <summary>
		///     Whether the rectangle is equal to other object
		/// </summary>
		/// <param name="obj">Other object</param>
		/// <returns>Whether the objects are equal</returns>
		public override bool Equals(object obj)
		{
			if (!(obj is Rect)) return false;

			var rct = (Rect) obj;
		    return rct.X == X && rct.Y == Y && rct.Width == Width && rct.Height == Height;
		}

		#endregion

		#region Contains

		/// <summary>
		///     Whether the point lies in the rectangle
		/// </summary>
		/// <param name="x">X coordinate of point</param>
		/// <param name="y">Y coordinate of point</param>
		/// <returns>Wheter the point lies in the rectangle</returns>
		public bool Contains(double x, double y)
		{
			// Left and top edges are inclusive, right and bottom exclusive, so adjacent rectangles
			// do not share a point.
			return x >= X && x < X + Width && y >= Y && y < Y + Height;
		}

		/// <summary>
		///     Whether the point lies in the rectangle
		/// </summary>
		/// <param name="pt">Point</param>
		/// <returns>Wheter the point lies in the rectangle</returns>
		public bool Contains(Point pt)
		{
			return Contains(pt.X, pt.Y);
		}

		/// <summary>
		///     Whether the rectangle lies in the rectangle
		/// </summary>
		/// <param name="rect">Rectangle</param>
		/// <returns>Whether the rectangle lies in the rectangle</returns>
		public bool Contains(Rect rect)
		{
			// All edges inclusive, unlike the point test; a rectangle contains itself.
			return X <= rect.X && rect.Right <= Right && Y <= rect.Y && rect.Bottom <= Bottom;
		}

		#endregion

		public override int GetHashCode()
		{
			// Each field's hash is rotated by a different amount (13, 26, 7 bits) so equal fields
			// do not cancel out in the xor.
			return X.GetHashCode() ^
                    ((Y.GetHashCode() << 13)| ((int) (((uint) Y.GetHashCode()) >> 19))) ^
			    ((Width.GetHashCode() << 26) | ((int) (((uint) Width.GetHashCode()) >> 6))) ^
			    ((Height.GetHashCode() << 7) | ((int) (((uint) Height.GetHashCode()) >> 25)));
		}

		#region Operations

		/// <summary>
		///     Localy infate the rectangle with specified width and height
		/// </summary>
		/// <param name="x">Horizontal inflation</param>
		/// <param name="y">Vertical inflation</param>
		/// <returns>Rectangle with new inflated size</returns>
		public Rect Inflate(double x, double y)
		{
			// Grows on every side; negative values shrink it, possibly to negative size.
			return new Rect(X - x, Y - y, Width + 2 * x, Height + 2 * y);
		}

		/// <summary>
		///     Localy infate the rectangle with specified width and height
		/// </summary>
		/// <param name="size">Size of inflation</param>
		/// <returns>Rectangle with new inflated size</returns>
		public Rect Inflate(Size size)
		{
			return Inflate(size.Width, size.Height);
		}

		/// <summary>
		///     Localy infate the rectangle with specified width and height
		/// </summary>
		/// <param name="rect">Rectangle</param>
		/// <param name="x">Horizontal inflation</param>
		/// <param name="y">Vertical inflation</param>
		/// <returns>Rectangle with new inflated size</returns>
		public static Rect Inflate(Rect rect, float x, float y)
		{
			return rect.Inflate(x, y);
		}

		/// <summary>
		///     Intersects the rectangle with the current (impliciit this) one
		/// </summary>
		/// <param name="rect">Rectangle to intersect</param>
		/// <returns>The intersection rectangle</returns>
		public Rect Intersect(Rect rect)
		{
			return Intersect(rect, this);
		}

		/// <summary>
		///     Intersects two rectangles
		/// </summary>
		/// <param name="a">First rectangle</param>
		/// <param name="b">Second rectangle</param>
		/// <returns>Intersection rectangle (could be empty)</returns>
		public static Rect Intersect(Rect a, Rect b)
		{
			var x1 = Math.Max(a.X, b.X);
			var x2 = Math.Min(a.Right, b.Right);
			var y1 = Math.Max(a.Y, b.Y);
			var y2 = Math.Min(a.Bottom, b.Bottom);
			// Touching rectangles give a zero-width or zero-height result at the shared edge;
			// disjoint ones give Empty at (0,0).
			return x2 >= x1 && y2 >= y1 ? new Rect(x1, y1, x2 - x1, y2 - y1) : Empty;
		}

		/// <summary>
		///     Whether current rectangle intersects with given one with non-zero area
		/// </summary>
		/// <param name="rect">Rectangle</param>
		/// <returns>Whether rectanges intersect (according to above definition)</returns>
		public bool IntersectsWith(Rect rect)
		{
			// Strict comparisons: rectangles that share only an edge do not intersect.
			return rect.X < X + Width && X < rect.X + rect.Width && rect.Y < Y + Height && Y < rect.Y + rect.Height;
		}

		/// <summary>
		///     Size of union of two rectangles
		/// </summary>
		/// <param name="a">First rectangle</param>
		/// <param name="b">Second rectangle</param>
		/// <returns>Rectangle representing union of two rectangles</returns>
		public static Rect Union(Rect a, Rect b)
		{
			// Covers both inputs even if one is empty, e.g. Empty with (5,5,1,1) gives (0,0,6,6).
			var left = Math.Min(a.Left, b.Left);
			var right = Math.Max(a.Right, b.Right);
			var top = Math.Min(a.Top, b.Top);
			var bottom = Math.Max(a.Bottom, b.Bottom);
			return Rect.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		///     Scale rectangle (as transformation from (0,0) to rectangle)
		///     (Scaling does not change (0,0) point)
		/// </summary>
		/// <param name="scaleFactor">Scale factor (identity is 1)</param>
		/// <returns>Scaled rectnagle</returns>
		/// <exception cref="ArgumentException">If scale factor is negative</exception>
		public Rect Scale(double scaleFactor)
		{
			return Scale(scaleFactor, scaleFactor);
		}

		/// <summary>
		///     Scale rectangle (as transformation from (0,0) to rectangle)
		///     (Scaling does not change (0,0) point)
		/// </summary>
		/// <param name="scaleX">Scale factor for x (identity is 1)</param>
		/// <param name="scaleY">Scale factor for y (identity is 1)</param>
		/// <returns>Scaled rectangle</returns>
		/// <exception cref="ArgumentException">If scale factor is negative</exception>
		public Rect Scale(double scaleX, double scaleY)
		{
			// Negative factors would give negative width or height, so they are refused.
			if (scaleX < 0 || scaleY < 0)
				throw new ArgumentException("Expected non-negative value");

			return new Rect(X*scaleX, Y*scaleY, Width*scaleX, Height*scaleY);
		}

		/// <summary>
		///     Translate rectanlge with given offset
		/// </summary>
		/// <param name="pos">Offset</param>
		/// <returns>Translated rectangle</returns>
		public Rect Offset(Point pos)
		{
			return Offset(pos.X, pos.Y);
		}

		/// <summary>
		///     Translate rectanlge with given offset
		/// </summary>
		/// <param name="x">Horizontal offset</param>
		/// <param name="y">Vertical offset</param>
		/// <returns>Translated rectangle</returns>
		public Rect Offset(double x, double y)
		{
			return new Rect(X + x, Y + y, Width, Height);
		}

		#endregion

		/// <summary>
		///     String representation of rect
		/// </summary>
		/// <returns>{X=..., Y=..., Width=..., Height=...}</returns>
		public override string ToString()
		{
			return
				"{" +
				"X=" + X.ToString(CultureInfo.CurrentCulture) + "," +
				"Y=" + Y.ToString(CultureInfo.CurrentCulture) + "," +
				"Width=" + Width.ToString(CultureInfo.CurrentCulture) + "," +
				"Height=" + Height.ToString(CultureInfo.CurrentCulture) +
				"}";
		}
	}
}
