/*
 * Extension methods that translate the report engine's border, pen, dash, text alignment, vertical
 * alignment and wrap enums into the GcDocs drawing and text enums. Each is a plain switch. Values
 * with no matching case fall back to a default (Solid, Leading, Near or WordWrap) instead of
 * throwing, so new enum members map to that default without any error.
 */
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using DashStyle = GrapeCity.Documents.Drawing.DashStyle;
using TextAlignment = GrapeCity.Documents.Text.TextAlignment;
using WrapMode = GrapeCity.Documents.Text.WrapMode;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
    internal static class GcDocConversions
    {
        /// <summary>
        /// Only Solid and Dashed have their own case; every other border style draws as a solid
        /// line.
        /// </summary>
        public static DashStyle ToGcDoc(this InputBorderStyle inputBorderStyle)
        {
            switch (inputBorderStyle)
            {
                case InputBorderStyle.Solid:
                    return DashStyle.Solid;
                case InputBorderStyle.Dashed:
                    return DashStyle.Dash;
                default:
                    return DashStyle.Solid;
            }
        }

        /// <summary>
        /// Transparent maps to Solid, so this conversion by itself does not hide the line. Any
        /// unlisted pen style also gives Solid.
        /// </summary>
        public static DashStyle ToGcDoc(this PenStyles dashStyle)
        {
            switch (dashStyle)
            {
                case PenStyles.Transparent:
                case PenStyles.Solid:
                    return DashStyle.Solid;
                case PenStyles.Dot:
                    return DashStyle.Dot;
                case PenStyles.Dash:
                    return DashStyle.Dash;
                case PenStyles.DashDot:
                    return DashStyle.DashDot;
                case PenStyles.DashDotDot:
                    return DashStyle.DashDotDot;
                default:
                    return DashStyle.Solid;
            }
        }

        /// <summary>
        /// Custom passes through as Custom, but the dash pattern itself is not carried by this
        /// conversion. Unlisted values give Solid.
        /// </summary>
        public static DashStyle ToGcDoc(this GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle dashStyle)
        {
            switch (dashStyle)
            {
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.Solid:
                    return DashStyle.Solid;
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.Dot:
                    return DashStyle.Dot;
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.Dash:
                    return DashStyle.Dash;
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.DashDot:
                    return DashStyle.DashDot;
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.DashDotDot:
                    return DashStyle.DashDotDot;
                case GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle.Custom:
                    return DashStyle.Custom;
            }
            return DashStyle.Solid;
        }

        /// <summary>
        /// Maps to logical rather than physical sides: Right becomes Trailing and Justify becomes
        /// Distributed. Any other value becomes Leading.
        /// </summary>
        public static TextAlignment ToGcDoc(this GrapeCity.ActiveReports.Document.Section.TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
                    return TextAlignment.Center;
                case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
                    return TextAlignment.Trailing;
                case GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify:
                    return TextAlignment.Distributed;
            }
            return TextAlignment.Leading;
        }

        /// <summary>
        /// Top and Bottom swap when IsVertical is true. Top gives Far for vertical text and Near
        /// otherwise, and Bottom gives the opposite. Middle is Center either way, and unlisted
        /// values give Near.
        /// </summary>
        public static ParagraphAlignment ToGcDoc(this VerticalTextAlignment textAlignment, bool IsVertical)
        {
            switch (textAlignment)
            {
                case VerticalTextAlignment.Middle:
                    return ParagraphAlignment.Center;
                case VerticalTextAlignment.Top:
                    return IsVertical ? ParagraphAlignment.Far : ParagraphAlignment.Near;
                case VerticalTextAlignment.Bottom:
                    return IsVertical ? ParagraphAlignment.Near : ParagraphAlignment.Far;
            }
            return ParagraphAlignment.Near;
        }

        /// <summary>
        /// The names match one to one; any other value falls back to WordWrap.
        /// </summary>
        public static WrapMode ToGcDoc(this GrapeCity.ActiveReports.Document.Section.WrapMode wrapMode)
        {
            switch (wrapMode)
            {
                case GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap:
                    return WrapMode.WordWrap;
                case GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap:
                    return WrapMode.CharWrap;
                case GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap:
                    return WrapMode.NoWrap;
            }
            return WrapMode.WordWrap;
        }
    }
}
