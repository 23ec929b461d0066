/*
 * Small generic geometry values for layout: a point, a size, a line between two points, and a
 * rectangle made of a location and a size. The T : struct constraint lets them hold any value
 * type, and default instances serve as the origin and the empty size.
 */
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Layout
{
	[DebuggerDisplay("[{Left}, {Top}, {Width}, {Height}]")]
	public struct Rect<T> where T : struct
	{
		public Rect(T left, T top, T width, T height)
			: this(new Point<T>(left, top), new Size<T>(width, height))
		{
		}

		public Rect(Point<T> location, Size<T> size)
			: this()
		{
			Location = location;
			Size = size;
		}

		/// <summary>
		/// Location and Size have private setters, so a Rect changes only by building a new one,
		/// while Point and Size expose public setters.
		/// </summary>
		public Point<T> Location { get; private set; }
		public Size<T> Size { get; private set; }

		public T Left => Location.X;
		public T Top => Location.Y;
		public T Width => Size.Width;
		public T Height => Size.Height;

		/// <summary>
		/// Built from Origin and Size Empty, so all four values are default(T); with int, for
		/// example, this is 0, 0, 0, 0.
		/// </summary>
		public static Rect<T> Empty = new Rect<T>(Point<T>.Origin, Size<T>.Empty);
	}

	[DebuggerDisplay("[{X}, {Y}]")]
	public struct Point<T> where T : struct
	{

		public T X { get; set; }
		public T Y { get; set; }

		public static readonly Point<T> Origin = new Point<T>();

		public Point(T x, T y) : this()
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>
	/// Line is a class rather than a struct, so copies of a reference share one instance; its
	/// points are set only in the constructor.
	/// </summary>
	public class Line<T> where T : struct
	{
		public Line(Point<T> p1, Point<T> p2)
		{
			P1 = p1;
			P2 = p2;
		}

		public Point<T> P1 { get; private set; }
		public Point<T> P2 { get; private set; }
	}

	[DebuggerDisplay("[{Width}, {Height}]")]
	public struct Size<T> where T : struct
	{
		public T Width { get; set; }
		
		public T Height { get; set; }

		public static readonly Size<T> Empty = new Size<T>();

		public Size(T width, T height) : this()
		{
			Width = width;
			Height = height;
		}
	}
}
