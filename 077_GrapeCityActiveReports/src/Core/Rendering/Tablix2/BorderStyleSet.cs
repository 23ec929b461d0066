/*
 * Resolves the four border drawing styles (left, top, right, bottom) of a layout area into one
 * immutable value. ForArea reads the area's style: typed per-side values come from IStyleExtended
 * when the style implements it, and string styles are parsed otherwise; in both cases an unset
 * side falls back to the default border style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    /// <exclude/>
    internal struct BorderStyleSet
    {
        public readonly BorderDrawingStyle Left;
        public readonly BorderDrawingStyle Top;
        public readonly BorderDrawingStyle Right;
        public readonly BorderDrawingStyle Bottom;

        public BorderStyleSet(BorderDrawingStyle left, BorderDrawingStyle top, BorderDrawingStyle right, BorderDrawingStyle bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// With no style, all four sides are None. With a style, each side takes its own value, or
        /// the default style when that side is unset.
        /// </summary>
        public static BorderStyleSet ForArea(ILayoutArea area)
        {
            var style = area.GetStyle();
            if (style == null)
                return None;

            // Extended styles already expose typed nullable values, so a null side is replaced by
            // the default value and no string parsing is done.
            if (style is IStyleExtended se)
            {
                var ds = se.DefaultBorderStyleValue;
                return new BorderStyleSet(
                    se.LeftBorderStyleValue ?? ds,
                    se.TopBorderStyleValue ?? ds,
                    se.RightBorderStyleValue ?? ds,
                    se.BottomBorderStyleValue ?? ds
                );
            }

            // Plain styles expose strings. A null or empty side string is replaced by the default
            // string below, and then each of the four strings is parsed separately.
            string ds_ = style.DefaultBorderStyle;
            var left_ = style.LeftBorderStyle;
            var top_ = style.TopBorderStyle;
            var right_ = style.RightBorderStyle;
            var bottom_ = style.BottomBorderStyle;

            // treat empty borders as using the default
            if (string.IsNullOrEmpty(left_)) left_ = ds_;
            if (string.IsNullOrEmpty(top_)) top_ = ds_;
            if (string.IsNullOrEmpty(right_)) right_ = ds_;
            if (string.IsNullOrEmpty(bottom_)) bottom_ = ds_;

            var linfo = BorderStyleParser.ParseBorderStyle(left_);
            var tinfo = BorderStyleParser.ParseBorderStyle(top_);
            var rinfo = BorderStyleParser.ParseBorderStyle(right_);
            var binfo = BorderStyleParser.ParseBorderStyle(bottom_);
            return new BorderStyleSet(linfo, tinfo, rinfo, binfo);
        }

        /// <summary>
        /// Shared result for areas with no style: every side is BorderDrawingStyle.None.
        /// </summary>
        public static readonly BorderStyleSet None = new BorderStyleSet(BorderDrawingStyle.None, BorderDrawingStyle.None, BorderDrawingStyle.None, BorderDrawingStyle.None);
    }
}
