/*
 * Describes one side of a box border as width, style and color, and ranks two sides against each
 * other. A value is built from explicit parts or from one side of a BoxStyle. The > and <
 * operators use the ranking in CompareTo, while == and Equals compare all three fields, so two
 * elements can be equal by == yet still rank one above the other.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal struct BorderElement : IComparable {
    private float width;
    private BorderStyle style;
    private Color color;
    internal BorderElement(float width, BorderStyle style, Color color) {
      this.width = width;
      this.style = style;
      this.color = color;
    }

    /// <summary>
    /// Reads this side's entry from the BoxStyle arrays, indexed by the BoxSide value cast to int.
    /// When the style reports no border colors, the side becomes an empty border: zero width, style
    /// None and a transparent color.
    /// </summary>
    internal BorderElement(BoxStyle boxStyle, BoxSide side) {
      if (boxStyle.HasNoBorderColors) {
        this.width = 0;
        this.style = BorderStyle.None;
        this.color = Color.Transparent;
      } else {
        this.width = boxStyle.BorderWidths[(int)side];
        this.style = boxStyle.BorderStyles[(int)side];
        this.color = boxStyle.BorderColors[(int)side];
      }
    }

    internal float Width {
      get {
        return this.width;
      }
    }

    internal Color Color {
      get {
        return this.color;
      }
    }

    internal BorderStyle Style {
      get {
        return this.style;
      }
    }

    /// <summary>
    /// Lower numbers rank higher: at equal width, Double (0) beats Dotted (3) in CompareTo. Any
    /// style not listed, None included, gets 7, the lowest rank.
    /// </summary>
    internal static int GetStyleOrder(BorderStyle style) {
      switch (style) {
        case BorderStyle.Double:
          return 0;
        case BorderStyle.Solid:
          return 1;
        case BorderStyle.Dashed:
          return 2;
        case BorderStyle.Dotted:
          return 3;
        case BorderStyle.Ridge:
          return 4;
        case BorderStyle.Outset:
          return 5;
        case BorderStyle.Groove:
          return 6;
        default:
          return 7;
      }
    }

    /// <summary>
    /// obj must be a boxed BorderElement. Checks run in a fixed order: Hidden on this side first
    /// (so two Hidden sides give 1), then Hidden on the other side, then two None sides, then
    /// width, then style order. No path returns 0, and a full tie ends in 1. For example, widths 2
    /// and 1 give 1 before style is looked at.
    /// </summary>
    public int CompareTo(object obj) {
      BorderElement other = (BorderElement) obj;
      if (this.Style == BorderStyle.Hidden) {
        return 1;
      }
      if (other.Style == BorderStyle.Hidden) {
        return -1;
      }
      if (other.Style == BorderStyle.None && this.style == BorderStyle.None) {
        return 1;
      }
      if (this.Width < other.Width) {
        return -1;
      }
      if (this.Width > other.Width) {
        return 1;
      }
      int thisOrder = GetStyleOrder(this.Style);
      int otherOrder = GetStyleOrder(other.Style);
      if (thisOrder < otherOrder) {
        return 1;
      } else if (thisOrder > otherOrder) {
        return -1;
      }
      return 1;
    }

    public static bool operator >(BorderElement leftElement, BorderElement rightElement) {
      return leftElement.CompareTo(rightElement) > 0;
    }

    public static bool operator <(BorderElement leftElement, BorderElement rightElement) {
      return leftElement.CompareTo(rightElement) < 0;
    }

    public static bool operator ==(BorderElement leftElement, BorderElement rightElement) {
      return leftElement.Width == rightElement.Width && leftElement.Style == rightElement.Style && (leftElement.Color == rightElement.Color);
    }

    public static bool operator !=(BorderElement leftElement, BorderElement rightElement) {
      return leftElement.Width != rightElement.Width || leftElement.Style != rightElement.Style || (leftElement.Color != rightElement.Color);
    }

    public override bool Equals(object obj) {
      if (obj is BorderElement)
      {
        BorderElement leftElement = (BorderElement) obj;
        return leftElement == this;
      }
      return false;
    }

    public override int GetHashCode() {
      // Width is truncated to int before the XOR, so widths 1.2 and 1.8 hash alike while == still
      // tells them apart.
      return this.Color.ToArgb() ^ (int) this.Style ^ (int) Width;
    }
  }
}
