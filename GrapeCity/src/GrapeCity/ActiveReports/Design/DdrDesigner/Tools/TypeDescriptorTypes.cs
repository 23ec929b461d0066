/*
 * Defines the value types the report designer shows in property grids: visibility, point, end
 * point, size, page size, bounds and margins, mostly built from Length values. Point, end point,
 * size and bounds define equality as CompareTo returning 0. CompareTo orders by the first
 * component and uses the second only to break ties. A value of any other type compares as -1 and
 * so is never equal. Hash codes XOR the two components.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using DssdStrings = GrapeCity.ActiveReports.Design.Resources.CommonResources;
    /// <summary>
    /// Pairs a Hidden expression with the name of a toggle item. The attributes tell the grid which
    /// converter, editor and description to use for each part.
    /// </summary>
    public struct DesignVisibility
    {
        private ExpressionInfo _hidden;
        private string _toggleItem;

        public DesignVisibility(ExpressionInfo hidden, string toggleItem)
        {
            _toggleItem = toggleItem;
            _hidden = hidden;
        }

        /// <summary>
        /// Edited as a boolean expression through the expression editor, with the description text
        /// taken from the resource key name.
        /// </summary>
        [TypeConverter(typeof(BooleanExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        [Description(nameof(DssdStrings.PropertyHiddenDescription))]
        public ExpressionInfo Hidden => _hidden;

        [TypeConverter(typeof(ToggleItemConverter))]
        [Description(nameof(DssdStrings.PropertyToggleItemDescription))]
        public string ToggleItem => _toggleItem;
    }

    /// <summary>
    /// A location given as Left and Top lengths; equality and ordering go through CompareTo.
    /// </summary>
    public struct DesignPoint : IComparable
    {
        private readonly Length left, top;

        public DesignPoint(Length left, Length top)
        {
            this.left = left;
            this.top = top;
        }

        public Length Left => left;

        public Length Top => top;

        [Browsable(false)]
        public static DesignPoint Empty => default(DesignPoint);

        [Browsable(false)]
        public bool IsEmtpy => Left.IsUndefined && Top.IsUndefined;

        public override bool Equals(object obj)
        {
            // A boxed DesignEndPoint is not a DesignPoint, so this returns false for it.
            // DesignEndPoint.Equals with the same coordinates returns true, so the result depends
            // on which side is asked.
            return CompareTo(obj) == 0;
        }

        public bool Equals(DesignPoint other)
        {
            return CompareTo(other) == 0;
        }

        public static bool operator == (DesignPoint p1, DesignPoint p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator != (DesignPoint p1, DesignPoint p2)
        {
            return !(p1 == p2);
        }

        public override int GetHashCode()
        {
           // XOR gives (a, b) and (b, a) the same hash, which is allowed because the hash only has
           // to agree for equal values.
           return Left.GetHashCode() ^ Top.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            if (!(obj is DesignPoint))
            {
                // Null and values of other types, including DesignEndPoint, sort before this point
                // and count as unequal.
                return -1;
            }
            return CompareTo((DesignPoint)obj);
        }

        public int CompareTo(DesignPoint other)
        {
            // Left decides first: (1in, 5in) against (2in, 0in) is negative even though its Top is
            // larger.
            var result = Left.CompareTo(other.Left);
            if (result == 0) result = Top.CompareTo(other.Top);
            return result;
        }
    }

    /// <summary>
    /// Equality and comparison take a DesignPoint or another DesignEndPoint, comparing
    /// Horizontal then Vertical.
    /// </summary>
    public struct DesignEndPoint : IComparable
    {
        /// <summary>
        /// An end position given as Horizontal and Vertical lengths. It compares against
        /// DesignPoint by pairing Horizontal with Left and Vertical with Top.
        /// </summary>
        private readonly Length horizontal, vertical;

        public DesignEndPoint(Length horizontal, Length vertical)
        {
            this.horizontal = horizontal;
            this.vertical = vertical;
        }

        public Length Horizontal => horizontal;

        public Length Vertical => vertical;

        [Browsable(false)]
        public static DesignEndPoint Empty => default(DesignEndPoint);

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public bool Equals(DesignPoint other)
        {
            return CompareTo(other) == 0;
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

        public int CompareTo(object obj)
        {
            // Another DesignEndPoint is compared through its Horizontal and Vertical lengths.
            if (obj is DesignEndPoint)
            {
                var end = (DesignEndPoint)obj;
                // Converts the other end point into a DesignPoint so a single
                // CompareTo(DesignPoint) holds the comparison rule.
                return CompareTo(new DesignPoint(end.Horizontal, end.Vertical));
            }
            if (!(obj is DesignPoint))
            {
                return -1;
            }
            return CompareTo((DesignPoint)obj);
        }

        public int CompareTo(DesignPoint other)
        {
            var result = horizontal.CompareTo(other.Left);
            if (result == 0) result = vertical.CompareTo(other.Top);
            return result;
        }
    }

    /// <summary>
    /// A width and height pair, ordered by Width first, then Height.
    /// </summary>
    public struct DesignSize : IComparable
    {
        private readonly Length width, height;

        public DesignSize(Length width, Length height)
        {
            this.width = width;
            this.height = height;
        }

        [Description(nameof(DssdStrings.PropertyWidthDescription))]
        public Length Width => width;

        [Description(nameof(DssdStrings.PropertyHeightDescription))]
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

        public static bool operator == (DesignSize p1, DesignSize p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator != (DesignSize p1, DesignSize p2)
        {
            return !(p1 == p2);
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode() ^ Height.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            if (!(obj is DesignSize))
            {
                return -1;
            }
            return CompareTo((DesignSize)obj);
        }

        public int CompareTo(DesignSize other)
        {
            // Height only matters when the widths are equal, so 5in×1in sorts after 4in×9in.
            var result = Width.CompareTo(other.Width);
            if (result == 0) result = Height.CompareTo(other.Height);
            return result;
        }
    }

    /// <summary>
    /// A named page size. Width and Height are read from the wrapped DesignSize, which the grid
    /// does not show.
    /// </summary>
    public struct PageDesignSize
    {
        public PageDesignSize(string name, Length width, Length height)
        {
            Name = name;
            Size = new DesignSize(width, height);
        }

        [Browsable(false)]
        public string Name {get; private set; }

        public Length Width => Size.Width;

        public Length Height => Size.Height;

        [Browsable(false)]
        public DesignSize Size { get; }

        public override string ToString()
        {
            // The grid and any list display the name rather than the dimensions.
            return Name;
        }

        public PageDesignSize Rotate()
        {
            // Swaps the dimensions and keeps the name, so rotating twice restores the original
            // size.
            return new PageDesignSize(Name, Height, Width);
        }

        public bool IsLandscape()
        {
            // Needs width strictly greater than height and a nonzero height: 11in×8.5in is
            // landscape, while a square or zero-height size is not.
            return Width > Height && !Height.IsZero;
        }
    }

    /// <summary>
    /// A location plus a size. Ordering compares Location (Left, then Top) and falls back to Size
    /// (Width, then Height).
    /// </summary>
    internal struct DesignBounds : IComparable
    {
        private readonly DesignPoint location;
        private readonly DesignSize size;


        public DesignBounds(DesignPoint location, DesignSize size)
        {
            this.location = location;
            this.size = size;
        }

        public DesignPoint Location => location;

        public DesignSize Size => size;

        public override bool Equals(object other)
        {
            return CompareTo(other) == 0;
        }

        public bool Equals(DesignBounds other)
        {
            return CompareTo(other) == 0;
        }

        public static bool operator == (DesignBounds p1, DesignBounds p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator !=(DesignBounds p1, DesignBounds p2)
        {
            return !(p1 == p2);
        }

        public override int GetHashCode()
        {
            return Location.GetHashCode() ^ Size.GetHashCode();
        }

        public int CompareTo(object other)
        {
            if (!(other is DesignBounds))
            {
                return -1;
            }
            return CompareTo((DesignBounds)other);
        }

        public int CompareTo(DesignBounds other)
        {
            var result = Location.CompareTo(other.Location);
            if (result == 0) result = Size.CompareTo(other.Size);
            return result;
        }
    }

    /// <summary>
    /// Four page margins, each shown with LengthConverter. There are no equality overrides, so
    /// comparisons use default struct equality.
    /// </summary>
    public struct DesignMargins
    {
        private readonly Length left, right, top, bottom;

        public DesignMargins(Length left, Length right, Length top, Length bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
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
}
