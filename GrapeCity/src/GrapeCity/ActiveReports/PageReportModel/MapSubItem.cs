/*
 * Abstract base for map sub-items that carries style, location, size, four margins and a z-order,
 * with each margin and the z-order held as a typed expression. The constructor creates a style
 * with a white-to-gainsboro diagonal-left gradient, a 1pt shadow and a solid gray border, and a
 * zero integer ZIndex. Margins, location and size start null. GetExpressions returns the item's
 * own expressions followed by those of size, location and style, and derived classes may override
 * it to add more.
 */
using System.Collections.Generic;
using System.ComponentModel;

using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents sub-item of a &lt;MapPolygon&gt;, a &lt;MapLine&gt; or a &lt;MapPoint&gt;.
    /// <para> Corresponds to cell in spatial table. </para>
    /// </summary>
    public abstract class MapSubItem
    {
        /// <summary>
        /// The const strings Margin and ZIndex feed DefaultValue attributes, while the static
        /// readonly values are read by the constructor; the gradient type and border style are
        /// stored as enum name text.
        /// </summary>
        public static class Defaults
        {
            public static readonly string BackgroundColor = "White";
            public static readonly string BackgroundGradientEndColor = "Gainsboro";
            public static readonly string BackgroundGradientType = PageReportModel.BackgroundGradientType.DiagonalLeft.ToString();
            public static readonly string BorderColor = "Gray";
            public static readonly string BorderStyle = BorderDrawingStyle.Solid.ToString();
            public const string ZIndex = "0";
            public const string Margin = "0in";
            public const string ShadowOffset = "1pt";
        }

        protected MapSubItem()
        {
            Style = new Style
            {
                BackgroundColor = Defaults.BackgroundColor,
                BackgroundGradientEndColor = Defaults.BackgroundGradientEndColor,
                BackgroundGradientType = Defaults.BackgroundGradientType,
                ShadowOffset = "1pt"
            };
            Style.BorderStyle.Default = Defaults.BorderStyle;
            Style.BorderColor.Default = Defaults.BorderColor;
            // ZIndex is parsed from "0" as an integer expression, matching the Defaults.ZIndex
            // text declared in its DefaultValue attribute.
            ZIndex = ExpressionInfo.Parse("0", ExpressionResultType.Integer);
        }

        public Style Style { get; set; }

        public MapLocation MapLocation { get; set; }

        public MapSize MapSize { get; set; }

        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.Margin)]
        public ExpressionInfo LeftMargin { get; set; }

        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.Margin)]
        public ExpressionInfo RightMargin { get; set; }

        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.Margin)]
        public ExpressionInfo TopMargin { get; set; }

        [ExpressionBaseType(typeof(Length))]
        [DefaultValue(Defaults.Margin)]
        public ExpressionInfo BottomMargin { get; set; }

        [ExpressionBaseType(typeof(int))]
        [DefaultValue(Defaults.ZIndex)]
        public ExpressionInfo ZIndex { get; set; }

        /// <summary>
        /// The z-order and margin expressions are yielded even when null. MapSize, MapLocation and
        /// Style contribute their expressions only when set, in that order.
        /// </summary>
        internal virtual IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return ZIndex;
            yield return BottomMargin;
            yield return TopMargin;
            yield return RightMargin;
            yield return LeftMargin;
            yield return BottomMargin;
            yield return BottomMargin;
            if (MapSize != null)
            {
                foreach (var item in MapSize.GetExpressions())
                {
                    yield return item;
                }
            }
            if (MapLocation != null)
            {
                foreach (var item in MapLocation.GetExpressions())
                {
                    yield return item;
                }
            }
            if (Style != null)
            {
                foreach (var item in ((IExpressionSource)Style).GetExpressions())
                {
                    yield return item;
                }
            }
        }
    }
}
