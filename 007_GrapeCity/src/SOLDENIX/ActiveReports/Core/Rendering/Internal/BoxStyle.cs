using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Box measurements for one styled element, each side stored as a four-entry array in the order
    /// top, right, bottom, left, so index 1 is right and index 3 is left.
    /// </summary>
    internal class BoxStyle
    {

        /// <summary>
        /// Leaves every array null, which is what makes IsEmpty true for the shared Empty instance.
        /// </summary>
        internal BoxStyle()
        {
        }

        /// <summary>
        /// Reads each side from the style declaration; a property that is missing or not a
        /// primitive value leaves the running value unchanged, so it starts at zero.
        /// </summary>
        internal BoxStyle(ICssStyleDeclaration b, LayoutBox2 c)
        {
            // The four locals are reused for margins, paddings and border widths in turn: f is
            // top, t left, r bottom and s right.
            float f = 0f, t = 0f, r = 0f, s = 0f;
            ICssValue v = b.GetPropertyCssValue("margin-top");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                // Percentages resolve against the container's maximum width for vertical sides
                // too, so a 10% top margin in a 300-wide container gives 300 * 10 / 100 = 30.
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    f = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    f /= 100;
                } else {
                    // Margins keep negative values, unlike paddings and border widths below, which
                    // are clamped to zero.
                    f = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = b.GetPropertyCssValue("margin-left");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    t = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    t /= 100;
                } else {
                    t = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = b.GetPropertyCssValue("margin-bottom");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    r = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    r /= 100;
                } else {
                    r = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            v = b.GetPropertyCssValue("margin-right");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    s = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    s /= 100;
                } else {
                    s = (((CssNumericValue)v).GetAbsoluteValue());
                }
            }
            // Stored as top, right, bottom, left even though the properties are read top, left,
            // bottom, right.
            margins = new float[] {
                f,
                s,
                r,
                t
            };
            // The locals are reset first, so an absent padding property leaves that side at zero.
            f = t = r = s = 0f;
            v = b.GetPropertyCssValue("padding-top");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    f = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    f /= 100;
                } else {
                    f = (((CssNumericValue)v).GetAbsoluteValue());
                }
                // Negative padding is clamped to zero; a negative margin is kept.
                if (f < 0)
                {
                    f = 0;
                }
            }
            v = b.GetPropertyCssValue("padding-left");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    t = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    t /= 100;
                } else {
                    t = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (t < 0)
                {
                    t = 0;
                }
            }
            v = b.GetPropertyCssValue("padding-bottom");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    r = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    r /= 100;
                } else {
                    r = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (r < 0)
                {
                    r = 0;
                }
            }
            v = b.GetPropertyCssValue("padding-right");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                if (((CssNumericValue)v).PrimitiveType == CssPrimitiveType.Percentage) {
                    s = (float)(c.Container.MaxSize.Width * ((CssNumericValue)v).GetFloatValue(CssPrimitiveType.Percentage));
                    s /= 100;
                } else {
                    s = (((CssNumericValue)v).GetAbsoluteValue());
                }
                if (s < 0)
                {
                    s = 0;
                }
            }
            paddings = new float[] {
                f,
                s,
                r,
                t
            };
            f = t = r = s = 0f;
            // Border style indexes follow the same top, right, bottom, left order as the other
            // arrays.
            borderStyles = new BorderStyle[4];
            string u = b.GetPropertyValue("border-top-style");
            borderStyles[0] = ParseBorderStyle(u);
            // A side styled none or hidden gets zero width whatever border width is declared.
            if (borderStyles[0] != BorderStyle.None && borderStyles[0] != BorderStyle.Hidden)
            {
                v = b.GetPropertyCssValue("border-top-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    // Border widths take no percentage branch; the value always goes through GetAbsoluteValue.
                    f = (((CssNumericValue)v).GetAbsoluteValue());
                    // If no width property is found on a styled side, the width stays at zero.
                    if (f < 0)
                    {
                        f = 0;
                    }
                }
            }
            else
            {
                f = 0f;
            }
            u = b.GetPropertyValue("border-left-style");
            borderStyles[3] = ParseBorderStyle(u);
            if (borderStyles[3] != BorderStyle.None && borderStyles[3] != BorderStyle.Hidden)
            {
                v = b.GetPropertyCssValue("border-left-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    t = (((CssNumericValue)v).GetAbsoluteValue());
                    if (t < 0)
                    {
                        t = 0;
                    }
                }
            }
            else
            {
                t = 0f;
            }
            u = b.GetPropertyValue("border-bottom-style");
            borderStyles[2] = ParseBorderStyle(u);
            if (borderStyles[2] != BorderStyle.None && borderStyles[2] != BorderStyle.Hidden)
            {
                v = b.GetPropertyCssValue("border-bottom-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    r = (((CssNumericValue)v).GetAbsoluteValue());
                    if (r < 0)
                    {
                        r = 0;
                    }
                }
            }
            else
            {
                r = 0f;
            }
            u = b.GetPropertyValue("border-right-style");
            borderStyles[1] = ParseBorderStyle(u);
            if (borderStyles[1] != BorderStyle.None && borderStyles[1] != BorderStyle.Hidden)
            {
                v = b.GetPropertyCssValue("border-right-width");
                if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
                {
                    s = (((CssNumericValue)v).GetAbsoluteValue());
                    if (s < 0)
                    {
                        s = 0;
                    }
                }
            }
            else
            {
                s = 0f;
            }
            borderWidths = new float[] {
                f,
                s,
                r,
                t
            };
            // Text colour is the fallback for every border side; it is transparent when the style
            // gives no colour.
            Color w = Color.Transparent;
            v = b.GetPropertyCssValue("color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                w = HtmlBox.GetColor(v);
            }

            Color x = w;
            Color y = w;
            Color m = w;
            Color n = w;
            v = b.GetPropertyCssValue("border-top-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                x = HtmlBox.GetColor(v);
                // A resolved border colour whose alpha equals that of Color.Transparent counts as
                // unset and falls back to the text colour.
                if (x.A == Color.Transparent.A)
                {
                    x = w;
                }
            }
            v = b.GetPropertyCssValue("border-left-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                y = HtmlBox.GetColor(v);
                if (y.A == Color.Transparent.A)
                {
                    y = w;
                }
            }
            v = b.GetPropertyCssValue("border-bottom-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                m = HtmlBox.GetColor(v);
                if (m.A == Color.Transparent.A)
                {
                    m = w;
                }
            }
            v = b.GetPropertyCssValue("border-right-color");
            if (v != null && v.CssValueType == CssValueType.PrimitiveValue)
            {
                n = HtmlBox.GetColor(v);
                if (n.A == Color.Transparent.A)
                {
                    n = w;
                }
            }
            // Colours are reordered to top, right, bottom, left: x is top, n right, m bottom and y
            // left.
            borderColors = new Color[] {
                x,
                n,
                m,
                y
            };
        }


        internal float[] margins;
        internal float[] paddings;
        internal float[] borderWidths;
        internal Color[] borderColors;
        internal BorderStyle[] borderStyles;

        /// <summary>
        /// True only for a box built with the empty constructor, since the styled constructor
        /// always fills borderColors with four entries.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                return borderColors == null || borderColors.Length == 0;
            }
        }

        /// <summary>
        /// Shared instance with null arrays; callers should check IsEmpty before indexing.
        /// </summary>
        public static readonly BoxStyle Empty = new BoxStyle();

        /// <summary>
        /// Matching ignores case; an unknown keyword maps to None, which leaves that side without a
        /// border. A null argument throws on ToLower.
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
        /// <summary>
        /// Empty string unless widths, paddings and colours are all set; the sides are listed top,
        /// bottom, left, right, reading indexes 0, 2, 3 and 1.
        /// </summary>
        public override string ToString()
        {
            string empty = "";
            if (borderWidths != null && paddings != null && borderColors != null)
            {
                empty = empty + "" + "Top border width:" + borderWidths[0].ToString() + " style:" + borderStyles[0].ToString() + " color:" + ((borderColors[0])).ToString() + " margin:" + margins[0].ToString() + " padding:" + paddings[0].ToString() + ";" + "Bottom border width:" + borderWidths[2].ToString() + " style:" + borderStyles[2].ToString() + " color:" + ((borderColors[2])).ToString() + " margin:" + margins[2].ToString() + " padding:" + paddings[2].ToString() + ";" + "Left border width:" + borderWidths[3].ToString() + " style:" + borderStyles[3].ToString() + " color:" + ((borderColors[3])).ToString() + " margin:" + margins[3].ToString() + " padding:" + paddings[3].ToString() + ";" + "Right border width:" + borderWidths[1].ToString() + " style:" + borderStyles[1].ToString() + " color:" + ((borderColors[1])).ToString() + " margin:" + margins[1].ToString() + " padding:" + paddings[1].ToString();
            }

            return empty;
        }

    }
}
