/*
 * Turns a computed CSS style declaration into the resolved edges of a box: four margins, four
 * paddings, and four border widths, styles and colors. Each is stored as a four-element array in
 * top, right, bottom, left order. The constructor reads each side's property, resolving
 * percentages against the containing box's maximum width and other lengths through their absolute
 * value. Border styles are parsed first, and a side's width is read only when its style draws
 * something, while border colors fall back to the element's text color. The parameterless
 * constructor leaves every array null, which IsEmpty and the shared Empty instance rely on.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BoxStyle
    {

        /// <summary>
        /// Leaves all five arrays null, so an instance built this way reports IsEmpty and its
        /// ToString returns an empty string.
        /// </summary>
        internal BoxStyle()
        {
        }

        /// <summary>
        /// Reads every edge value from style; box is used only to get box.Container.MaxSize.Width
        /// as the base for percentages.
        /// </summary>
        internal BoxStyle(ICssStyleDeclaration style, LayoutBox2 box)
        {
            // The four locals are reused for margins, paddings and border widths in turn.
            float top = 0f, left = 0f, bottom = 0f, right = 0f;
            // Only primitive values are read; a missing property or any other value type leaves
            // the side at zero, and a primitive value is cast to CssNumericValue.
            ICssValue v = style.GetPropertyCssValue("margin-top");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                // Percentages resolve against the container's maximum width, even for vertical
                // margins: with a container width of 400, margin-top of 10% gives 400 × 10 / 100 =
                // 40.
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    top = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    top /= 100;
                } else {
                    // Other lengths come from GetAbsoluteValue, and margins are not clamped, so a
                    // negative margin is kept as is.
                    top = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = style.GetPropertyCssValue("margin-left");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    left = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    left /= 100;
                } else {
                    left = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = style.GetPropertyCssValue("margin-bottom");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    bottom = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    bottom /= 100;
                } else {
                    bottom = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = style.GetPropertyCssValue("margin-right");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    right = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    right /= 100;
                } else {
                    right = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            // Stored in clockwise order (top, right, bottom, left) although the sides were read
            // top, left, bottom, right; every array in this class uses these indices.
            margins = new float[] {
                top,
                right,
                bottom,
                left
            };
            // The locals are reset first, so an absent padding property leaves that side at zero.
            top = left = bottom = right = 0f;
            v = style.GetPropertyCssValue("padding-top");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    top = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    top /= 100;
                } else {
                    top = (((CssNumericValue)v).GetAbsoluteValue());
                }
                // Unlike margins, a negative padding is clamped, so a padding of -5 is stored as
                // 0.
                if (top < 0)
                {
                    top = 0;
                }
            }
            v = style.GetPropertyCssValue("padding-left");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    left = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    left /= 100;
                } else {
                    left = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (left < 0)
                {
                    left = 0;
                }
            }
            v = style.GetPropertyCssValue("padding-bottom");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    bottom = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    bottom /= 100;
                } else {
                    bottom = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (bottom < 0)
                {
                    bottom = 0;
                }
            }
            v = style.GetPropertyCssValue("padding-right");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    right = (float)(box.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    right /= 100;
                } else {
                    right = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (right < 0)
                {
                    right = 0;
                }
            }
            paddings = new float[] {
                top,
                right,
                bottom,
                left
            };
            // Reset again so that border widths start at zero for sides whose style draws nothing
            // or whose width property is absent.
            top = left = bottom = right = 0f;
            // Indexed like the other arrays, so below left goes to slot 3 and right to slot 1.
            borderStyles = new BorderStyle[4];
            // GetPropertyValue returns the style keyword as text, which ParseBorderStyle turns
            // into the enum value.
            string u = style.GetPropertyValue("border-top-style");
            borderStyles[0] = ParseBorderStyle(u);
            // The width is read only when the style draws a line; none, hidden and any
            // unrecognised keyword (which parses as None) give width 0, so a side with style none
            // and width 3 stores 0.
            if (borderStyles[0] != BorderStyle.None && borderStyles[0] != BorderStyle.Hidden)
            {
                v = style.GetPropertyCssValue("border-top-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    // Border widths take no percentage branch; the value always goes through GetAbsoluteValue.
                    top = (((CssNumericValue)v).GetAbsoluteValue());
                    // If no width property is found on a styled side, the width stays at zero.
                    if (top < 0)
                    {
                        top = 0;
                    }
                }
            }
            else
            {
                top = 0f;
            }
            u = style.GetPropertyValue("border-left-style");
            borderStyles[3] = ParseBorderStyle(u);
            if (borderStyles[3] != BorderStyle.None && borderStyles[3] != BorderStyle.Hidden)
            {
                v = style.GetPropertyCssValue("border-left-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    left = (((CssNumericValue)v).GetAbsoluteValue());
                    if (left < 0)
                    {
                        left = 0;
                    }
                }
            }
            else
            {
                left = 0f;
            }
            u = style.GetPropertyValue("border-bottom-style");
            borderStyles[2] = ParseBorderStyle(u);
            if (borderStyles[2] != BorderStyle.None && borderStyles[2] != BorderStyle.Hidden)
            {
                v = style.GetPropertyCssValue("border-bottom-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    bottom = (((CssNumericValue)v).GetAbsoluteValue());
                    if (bottom < 0)
                    {
                        bottom = 0;
                    }
                }
            }
            else
            {
                bottom = 0f;
            }
            u = style.GetPropertyValue("border-right-style");
            borderStyles[1] = ParseBorderStyle(u);
            if (borderStyles[1] != BorderStyle.None && borderStyles[1] != BorderStyle.Hidden)
            {
                v = style.GetPropertyCssValue("border-right-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    right = (((CssNumericValue)v).GetAbsoluteValue());
                    if (right < 0)
                    {
                        right = 0;
                    }
                }
            }
            else
            {
                right = 0f;
            }
            borderWidths = new float[] {
                top,
                right,
                bottom,
                left
            };
            // The element's own color property is the fallback for every border color; if it is
            // absent or not primitive, the fallback is Color.Transparent.
            Color w = Color.Transparent;
            v = style.GetPropertyCssValue("color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                w = HtmlBox.GetColor(v);
            }

            // All four sides start from the fallback, so a side with no border color property
            // takes the text color.
            Color x = w;
            Color y = w;
            Color m = w;
            Color n = w;
            v = style.GetPropertyCssValue("border-top-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                x = HtmlBox.GetColor(v);
                // Only the alpha is compared with Color.Transparent's, so any fully transparent
                // color is replaced by the fallback; a transparent top border color with color red
                // gives a red top border.
                if (x.A == Color.Transparent.A)
                {
                    x = w;
                }
            }
            v = style.GetPropertyCssValue("border-left-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                y = HtmlBox.GetColor(v);
                if (y.A == Color.Transparent.A)
                {
                    y = w;
                }
            }
            v = style.GetPropertyCssValue("border-bottom-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                m = HtmlBox.GetColor(v);
                if (m.A == Color.Transparent.A)
                {
                    m = w;
                }
            }
            v = style.GetPropertyCssValue("border-right-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                n = HtmlBox.GetColor(v);
                if (n.A == Color.Transparent.A)
                {
                    n = w;
                }
            }
            // Reordered into top, right, bottom, left: x is top, n is right, m is bottom and y is
            // left.
            borderColors = new Color[] {
                x,
                n,
                m,
                y
            };
        }


        /// <summary>
        /// Each edge array holds four values in top, right, bottom, left order, or is null when the
        /// parameterless constructor was used.
        /// </summary>
        internal float[] margins;
        internal float[] paddings;
        internal float[] borderWidths;
        internal Color[] borderColors;
        internal BorderStyle[] borderStyles;

        /// <summary>
        /// Judged by borderColors alone; the styled constructor always sets a four-element array,
        /// so only instances from the parameterless constructor report empty.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return borderColors == null || borderColors.Length == 0;
            }
        }

        /// <summary>
        /// Shared instance with every array null, for which IsEmpty is true.
        /// </summary>
        public static readonly BoxStyle Empty = new BoxStyle();

        /// <summary>
        /// Lowercases first, so SOLID and Solid both give Solid; any keyword not listed falls to
        /// None, which the constructor treats as no border.
        /// </summary>
        private static BorderStyle ParseBorderStyle(string c)
        {
            BorderStyle array = BorderStyle.None;
            string c7 = c.ToLower();
            switch (c7) {
                case "none":
                    array = BorderStyle.None;
                    break;
                case "hidden":
                    array = BorderStyle.Hidden;
                    break;
                case "dotted":
                    array = BorderStyle.Dotted;
                    break;
                case "dashed":
                    array = BorderStyle.Dashed;
                    break;
                case "solid":
                    array = BorderStyle.Solid;
                    break;
                case "double":
                    array = BorderStyle.Double;
                    break;
                case "groove":
                    array = BorderStyle.Groove;
                    break;
                case "ridge":
                    array = BorderStyle.Ridge;
                    break;
                case "inset":
                    array = BorderStyle.Inset;
                    break;
                case "outset":
                    array = BorderStyle.Outset;
                    break;
                default:
                    array = BorderStyle.None;
                    break;
            }
            return array;
        }
        public override string ToString()
        {
            string empty = "";
            // Returns an empty string unless these three arrays are set, as for Empty.
            if (borderWidths != null && paddings != null && borderColors != null)
            {
                // Sides are listed top, bottom, left, right and separated by semicolons, so the
                // indices read 0, 2, 3, 1 against the storage order.
                empty = empty + "" + "Top border width:" + borderWidths[0].ToString() + " style:" + borderStyles[0].ToString() + " color:" + ((borderColors[0])).ToString() + " margin:" + margins[0].ToString() + " padding:" + paddings[0].ToString() + ";" + "Bottom border width:" + borderWidths[2].ToString() + " style:" + borderStyles[2].ToString() + " color:" + ((borderColors[2])).ToString() + " margin:" + margins[2].ToString() + " padding:" + paddings[2].ToString() + ";" + "Left border width:" + borderWidths[3].ToString() + " style:" + borderStyles[3].ToString() + " color:" + ((borderColors[3])).ToString() + " margin:" + margins[3].ToString() + " padding:" + paddings[3].ToString() + ";" + "Right border width:" + borderWidths[1].ToString() + " style:" + borderStyles[1].ToString() + " color:" + ((borderColors[1])).ToString() + " margin:" + margins[1].ToString() + " padding:" + paddings[1].ToString();
            }

            return empty;
        }

    }
}
