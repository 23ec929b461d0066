/*
 * Immutable value types and one mutable class that carry report-item geometry, visibility and
 * corner radii as single property-grid values, each built whole by its constructor and read
 * through getters. The point, end point, size and bounds types order themselves field by field,
 * first component before second, and route Equals and the == and != operators through that
 * CompareTo, so equality means a zero comparison. A page size can produce its rotated counterpart
 * by looking up the paper name for the swapped dimensions. The rounding radius converts implicitly
 * to the report model's RoundingRadius, copying only the corners that are set.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Pairs a Hidden expression with a ToggleItem name; both are fixed at construction and only
	/// readable, so a changed visibility has to be a new value.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct DesignVisibility
	{
		private ExpressionInfo _hidden;
		private string _toggleItem;

		public DesignVisibility(ExpressionInfo hidden, string toggleItem)
		{
			_toggleItem = toggleItem; _hidden = hidden;
		}

		/// <summary>
		/// The attributes attach the converter and editor that the property grid uses for this
		/// expression.
		/// </summary>
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("PropertyHiddenDescription")]
		public ExpressionInfo Hidden => _hidden;

		[TypeConverter(typeof(ToggleItemConverter))]
		[Description("PropertyToggleItemDescription")]
		public string ToggleItem => _toggleItem;
	}

	/// <summary>
	/// Location given as Left and Top lengths, ordered lexicographically: Left decides, and Top
	/// only breaks a tie, so (1in, 5in) against (1in, 2in) is settled by the Top comparison alone.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct DesignPoint : IComparable
	{
		private readonly Length left;
		private readonly Length top;

		public DesignPoint(Length left, Length top)
		{
			this.left = left;
			this.top = top;
		}

		public Length Left => left;

		public Length Top => top;

		[Browsable(false)]
		public static DesignPoint Empty => default(DesignPoint);

		/// <summary>
		/// True only when both coordinates report IsUndefined; a point with one defined coordinate
		/// is not empty.
		/// </summary>
		[Browsable(false)]
		public bool IsEmtpy
		{
			get
			{
				return Left.IsUndefined && Top.IsUndefined;
			}
		}

		/// <summary>
		/// Any object that is not a DesignPoint, null included, compares as -1, so Equals returns
		/// false for it.
		/// </summary>
		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}

		public bool Equals(DesignPoint other)
		{
			return CompareTo(other) == 0;
		}

		public static bool operator ==(DesignPoint p1, DesignPoint p2)
		{
			return p1.Equals(p2);
		}

		public static bool operator !=(DesignPoint p1, DesignPoint p2)
		{
			return !(p1 == p2);
		}

		/// <summary>
		/// XOR combines the coordinate hashes, so a point and its mirror with Left and Top swapped
		/// get the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Left.GetHashCode() ^ Top.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			if (!(obj is DesignPoint))
				return -1;

			return CompareTo((DesignPoint)obj);
		}

		/// <summary>
		/// Compares Left first; Top's comparison becomes the result only when Left compares 0.
		/// </summary>
		public int CompareTo(DesignPoint other)
		{
			int compare = Left.CompareTo(other.Left);
			if (compare == 0)
				compare = Top.CompareTo(other.Top);

			return compare;
		}
	}

	/// <summary>
	/// Line end point given as Horizontal and Vertical lengths; it compares against another end
	/// point or against a DesignPoint, matching Horizontal to Left and Vertical to Top.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	struct DesignEndPoint : IComparable
	{
		private readonly Length horizontal;
		private readonly Length vertical;

		public DesignEndPoint(Length horizontal, Length vertical)
		{
			this.horizontal = horizontal; this.vertical = vertical;
		}

		public Length Horizontal => horizontal;

		public Length Vertical => vertical;

		[Browsable(false)]
		public static DesignEndPoint Empty => default(DesignEndPoint);

		public override bool Equals(object a)
		{
			return CompareTo(a) == 0;
		}

		public bool Equals(DesignPoint a)
		{
			return CompareTo(a) == 0;
		}

		public static bool operator ==(DesignEndPoint p1, DesignEndPoint p2)
		{
			return p1.Equals(p2);
		}

		public static bool operator !=(DesignEndPoint p1, DesignEndPoint p2)
		{
			return !(p1 == p2);
		}

		public override int GetHashCode()
		{
			return horizontal.GetHashCode() ^ vertical.GetHashCode();
		}

		/// <summary>
		/// Checks for an end point before a DesignPoint so each goes to its own overload; anything
		/// else, null included, yields -1 and so is never equal.
		/// </summary>
		public int CompareTo(object a)
		{
			if (a is DesignEndPoint)
				return CompareTo((DesignEndPoint)a);

			if (!(a is DesignPoint))
				return -1;

			return CompareTo((DesignPoint)a);
		}

		/// <summary>
		/// Example: an end point (2in, 3in) and a DesignPoint with Left 2in and Top 3in compare 0,
		/// so Equals on the end point returns true for that point.
		/// </summary>
		public int CompareTo(DesignPoint a)
		{
			int b = horizontal.CompareTo(a.Left);
			if (b == 0)
				b = vertical.CompareTo(a.Top);

			return b;
		}

		/// <summary>
		/// Private end-point-to-end-point overload, using the same horizontal-then-vertical order.
		/// </summary>
		private int CompareTo(DesignEndPoint a)
		{
			int b = horizontal.CompareTo(a.Horizontal);
			if (b == 0)
				b = vertical.CompareTo(a.Vertical);

			return b;
		}
	}

	/// <summary>
	/// Width and height pair ordered by Width first, with Height breaking ties; Equals, the
	/// operators and the hash follow the same pattern as DesignPoint.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct DesignSize : IComparable
	{
		private readonly Length width;
		private readonly Length height;

		public DesignSize(Length width, Length height)
		{
			this.width = width; this.height = height;
		}

		[Description("PropertyWidthDescription")]
		public Length Width => width;

		[Description("PropertyHeightDescription")]
		public Length Height => height;

		[Browsable(false)]
		public static DesignSize Empty => default(DesignSize);

		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}

		public bool Equals(DesignSize other)
		{
			return CompareTo(other) == 0;
		}

		public static bool operator ==(DesignSize p1, DesignSize p2)
		{
			return p1.Equals(p2);
		}

		public static bool operator !=(DesignSize p1, DesignSize p2)
		{
			return !(p1 == p2);
		}

		public override int GetHashCode()
		{
			return Width.GetHashCode() ^ Height.GetHashCode();
		}

		/// <summary>
		/// The ternary yields -1 for anything other than a DesignSize before the typed comparison
		/// runs.
		/// </summary>
		public int CompareTo(object obj)
		{
			return !(obj is DesignSize) ? -1 : CompareTo((DesignSize)obj);
		}

		public int CompareTo(DesignSize other)
		{
			int result = Width.CompareTo(other.Width);
			if (result == 0)
				result = Height.CompareTo(other.Height);

			return result;
		}
	}

	/// <summary>
	/// Named paper size: ToString shows the name, and the dimensions live in an inner DesignSize
	/// that Width and Height read from.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	struct PageDesignSize
	{
		private string name;

		public PageDesignSize(string name, Length width, Length height)
		{
			this.name = name; this.Size = new DesignSize(width, height);
		}

		[Browsable(false)]
		public string Name
		{
			readonly get => name;
			private set
			{
				name = value;
			}
		}

		public Length Width => Size.Width;

		public Length Height => Size.Height;

		[Browsable(false)]
		public DesignSize Size
		{
			get;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Swaps width and height and asks PaperSizeService for the paper matching the swapped
		/// dimensions, taking its name for the new value; the current value is left unchanged.
		/// </summary>
		public PageDesignSize Rotate()
		{
			var rotatedPaper = PaperSizeService.GetPaperSize(Height, Width);
			return new PageDesignSize(rotatedPaper.Name, Height, Width);
		}

		/// <summary>
		/// Example: width 11in and height 8.5in give true, while 8.5in by 11in, equal sides or a
		/// zero height give false.
		/// </summary>
		public bool IsLandscape()
		{
			return Width > Height && !Height.IsZero;
		}
	}

	/// <summary>
	/// Location plus size, ordered by the whole location first (Left, then Top) and by the size
	/// (Width, then Height) only when the locations compare equal.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	struct DesignBounds : IComparable
	{
		private readonly DesignPoint location;
		private readonly DesignSize size;

		public DesignBounds(DesignPoint location, DesignSize size)
		{
			this.location = location; this.size = size;
		}

		public DesignPoint Location => location;

		public DesignSize Size => size;

		public override bool Equals(object a)
		{
			return CompareTo(a) == 0;
		}

		public bool Equals(DesignBounds a)
		{
			return CompareTo(a) == 0;
		}

		public static bool operator ==(DesignBounds p1, DesignBounds p2)
		{
			return p1.Equals(p2);
		}

		public static bool operator !=(DesignBounds p1, DesignBounds p2)
		{
			return !(p1 == p2);
		}

		public override int GetHashCode()
		{
			// XOR of the location and size hashes, each of which is itself an XOR of two lengths.
			return Location.GetHashCode() ^ Size.GetHashCode();
		}

		public int CompareTo(object a)
		{
			if (!(a is DesignBounds))
				return -1;

			return CompareTo((DesignBounds)a);
		}

		public int CompareTo(DesignBounds a)
		{
			int b = Location.CompareTo(a.Location);
			if (b == 0)
				b = Size.CompareTo(a.Size);

			return b;
		}
	}

	/// <summary>
	/// Four margin lengths fixed at construction and only readable; unlike the neighboring types,
	/// it defines no comparison or equality of its own.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	struct DesignMargins
	{
		private readonly Length left;
		private readonly Length right;
		private readonly Length top;
		private readonly Length bottom;

		public DesignMargins(Length left, Length right, Length top, Length bottom)
		{
			this.left = left; this.right = right; this.top = top; this.bottom = bottom;
		}

		[TypeConverter(typeof(LengthConverter))]
		public Length Left => left;

		[TypeConverter(typeof(LengthConverter))]
		public Length Right => right;

		[TypeConverter(typeof(LengthConverter))]
		public Length Top => top;

		[TypeConverter(typeof(LengthConverter))]
		public Length Bottom => bottom;
	}

	/// <summary>
	/// Class DesignRoundingRadius implements design level radius to present all values as expressions.
	/// Converts to GrapeCity.ActiveReports.PageReportModel.RoundingRadius.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	sealed class DesignRoundingRadius : IComparable
	{
		/// <summary>
		/// Any of the five expressions may be null, and both the conversion and the comparison
		/// below treat null specially.
		/// </summary>
		ExpressionInfo radiusDefault,
			radiusTopLeft,
			radiusTopRight,
			radiusBottomLeft,
			radiusBottomRight;

		public DesignRoundingRadius(ExpressionInfo radiusDefault, ExpressionInfo radiusTopLeft, ExpressionInfo radiusTopRight, ExpressionInfo radiusBottomLeft, ExpressionInfo radiusBottomRight)
		{
			this.radiusDefault = radiusDefault;
			this.radiusTopLeft = radiusTopLeft;
			this.radiusTopRight = radiusTopRight;
			this.radiusBottomLeft = radiusBottomLeft;
			this.radiusBottomRight = radiusBottomRight;
		}

		/// <summary>
		/// Sets only Default; the four corners get an expression parsed from an empty string as a
		/// String type rather than null, so they count as set and are copied by the conversion to
		/// RoundingRadius.
		/// </summary>
		public DesignRoundingRadius(ExpressionInfo radiusDefault)
			: this(
				 radiusDefault,
				 ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
				 ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
				 ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
				 ExpressionInfo.Parse(string.Empty, ExpressionResultType.String)
			){ }

		public ExpressionInfo Default
		{
			get 
                => radiusDefault;
			set 
                => radiusDefault = value;
		}

		public ExpressionInfo TopLeft
		{
			get 
                => radiusTopLeft;
			set 
                => radiusTopLeft = value;
		}

		public ExpressionInfo TopRight
		{
			get 
                => radiusTopRight;
			set 
                => radiusTopRight = value;
		}

		public ExpressionInfo BottomLeft
		{
			get 
                => radiusBottomLeft;
			set 
                => radiusBottomLeft = value;
		}

		public ExpressionInfo BottomRight
		{
			get 
                => radiusBottomRight;
			set 
                => radiusBottomRight = value;
		}

		/// <summary>
		/// Builds a fresh RoundingRadius and copies only the non-null expressions, so a null corner
		/// keeps whatever RoundingRadius gives it by default. The argument must not be null,
		/// because its properties are read directly.
		/// </summary>
		public static implicit operator RoundingRadius(DesignRoundingRadius designRadius)
		{
			var rr = new RoundingRadius();

			if (designRadius.Default != null)
				rr.Default = designRadius.Default;
			if (designRadius.TopLeft != null)
				rr.TopLeft = designRadius.TopLeft;
			if (designRadius.TopRight != null)
				rr.TopRight = designRadius.TopRight;
			if (designRadius.BottomLeft != null)
				rr.BottomLeft = designRadius.BottomLeft;
			if (designRadius.BottomRight != null)
				rr.BottomRight = designRadius.BottomRight;

			return rr;
		}


		public int CompareTo(object a)
		{
			if (!(a is DesignRoundingRadius))
				return -1;
			return CompareTo((DesignRoundingRadius)a);
		}

		/// <summary>
		/// Compares Default, TopLeft, TopRight, BottomLeft and BottomRight in that order and stops
		/// at the first nonzero result. A null expression on this side yields -1 at once, so two
		/// radii with a null in the same place never compare 0.
		/// </summary>
		public int CompareTo(DesignRoundingRadius a)
		{
			int compare = (Default == null) ? -1 : Default.CompareTo(a.Default);
			if (compare == 0)
				compare = (TopLeft == null) ? -1 : TopLeft.CompareTo(a.TopLeft);
			if (compare == 0)
				compare = (TopRight == null) ? -1 : TopRight.CompareTo(a.TopRight);
			if (compare == 0)
				compare = (BottomLeft == null) ? -1 : BottomLeft.CompareTo(a.BottomLeft);
			if (compare == 0)
				compare = (BottomRight == null) ? -1 : BottomRight.CompareTo(a.BottomRight);

			return compare;
		}

		public override bool Equals(object a)
		{
			return CompareTo(a) == 0;
		}

		/// <summary>
		/// A null expression is hashed through the two-quote literal instead, so a null corner adds
		/// a fixed value rather than throwing.
		/// </summary>
		public override int GetHashCode()
		{
			return (Default ?? "\"\"").GetHashCode()
				^ (TopLeft ?? "\"\"").GetHashCode()
				^ (TopRight ?? "\"\"").GetHashCode()
				^ (BottomLeft ?? "\"\"").GetHashCode()
				^ (BottomRight ?? "\"\"").GetHashCode();
		}
	}
}
