/*
 * Converts SpreadBuilder style, printing and line-end values into the matching Open XML SDK
 * enumeration values. They are extension methods, so a caller writes, for example,
 * lineStyle.ToBorderStyleValues(). Each method is one switch with a case per supported input and
 * no shared state, so the methods can be called in any order. Any input without a case throws
 * instead of falling back to a default. That includes an enum value cast from an unlisted integer,
 * and any member later added to a source enum until a case is written for it.
 */
using DocumentFormat.OpenXml.Drawing;
using System;
using DocumentFormat.OpenXml.Spreadsheet;
using GrapeCity.SpreadBuilder.Style;
using GrapeCity.SpreadBuilder.Printing;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    using BorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;
    internal static class StyleValueConverters
    {
        #region Style
        /// <summary>
        /// Maps each horizontal alignment name for name. An unlisted value throws
        /// ArgumentOutOfRangeException, which carries the offending value.
        /// </summary>
        public static DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues ToHorizontalAlignmentValues(this XFRecord8_hAlignments hAlignments)
        {
            switch (hAlignments)
            {
                case XFRecord8_hAlignments.General:
                    return HorizontalAlignmentValues.General;
                case XFRecord8_hAlignments.Left:
                    return HorizontalAlignmentValues.Left;
                case XFRecord8_hAlignments.Center:
                    return HorizontalAlignmentValues.Center;
                case XFRecord8_hAlignments.Right:
                    return HorizontalAlignmentValues.Right;
                case XFRecord8_hAlignments.Fill:
                    return HorizontalAlignmentValues.Fill;
                case XFRecord8_hAlignments.Justify:
                    return HorizontalAlignmentValues.Justify;
                default:
                    // The message argument is null, so the framework's default message is shown
                    // with the parameter name and the actual value.
                    throw new ArgumentOutOfRangeException("hAlignments", hAlignments, null);
            }
        }
        /// <summary>
        /// The parameter, and the name reported in the exception, is hAlignments even though the
        /// input is a vertical alignment.
        /// </summary>
        public static VerticalAlignmentValues ToVerticalAlignmentValues(this XFRecord8_vAlignments hAlignments)
        {
            switch (hAlignments)
            {
                case XFRecord8_vAlignments.Top:
                    return VerticalAlignmentValues.Top;
                case XFRecord8_vAlignments.Middle:
                    // Middle is the one member with no target of the same name, so it maps to
                    // Center.
                    return VerticalAlignmentValues.Center;
                case XFRecord8_vAlignments.Bottom:
                    return VerticalAlignmentValues.Bottom;
                case XFRecord8_vAlignments.Justify:
                    return VerticalAlignmentValues.Justify;
                default:
                    throw new ArgumentOutOfRangeException("hAlignments", hAlignments, null);
            }
        }

        /// <summary>
        /// Every listed PatternType member maps to the spreadsheet fill pattern of the same name.
        /// Both Gray125 and Gray0625 pass through.
        /// </summary>
        public static DocumentFormat.OpenXml.Spreadsheet.PatternValues ToPatternValues(this PatternType patternType)
        {
            switch (patternType)
            {
                // None is a real mapping rather than an error, so an unfilled style still converts
                // to a value that can be written.
                case PatternType.None:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.None;
                case PatternType.Solid:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid;
                case PatternType.MediumGray:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.MediumGray;
                case PatternType.DarkGray:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkGray;
                case PatternType.LightGray:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightGray;
                case PatternType.DarkHorizontal:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkHorizontal;
                case PatternType.DarkVertical:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkVertical;
                case PatternType.DarkDown:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkDown;
                case PatternType.DarkUp:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkUp;
                case PatternType.DarkGrid:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkGrid;
                case PatternType.DarkTrellis:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.DarkTrellis;
                case PatternType.LightHorizontal:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightHorizontal;
                case PatternType.LightVertical:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightVertical;
                case PatternType.LightDown:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightDown;
                case PatternType.LightUp:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightUp;
                case PatternType.LightGrid:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightGrid;
                case PatternType.LightTrellis:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.LightTrellis;
                case PatternType.Gray125:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.Gray125;
                case PatternType.Gray0625:
                    return DocumentFormat.OpenXml.Spreadsheet.PatternValues.Gray0625;
                default:
                    throw new ArgumentOutOfRangeException("patternType", patternType, null);
            }
        }

        /// <summary>
        /// Line styles map name for name, except SlantedDashDot. None is a valid case, so an absent
        /// border converts without throwing.
        /// </summary>
        public static DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues ToBorderStyleValues(this BorderLineStyle borderLineStyle)
        {
            
            switch (borderLineStyle)
            {
                case BorderLineStyle.None:
                    return BorderStyleValues.None;
                case BorderLineStyle.Thin:
                    return BorderStyleValues.Thin;
                case BorderLineStyle.Medium:
                    return BorderStyleValues.Medium;
                case BorderLineStyle.Dashed:
                    return BorderStyleValues.Dashed;
                case BorderLineStyle.Dotted:
                    return BorderStyleValues.Dotted;
                case BorderLineStyle.Thick:
                    return BorderStyleValues.Thick;
                case BorderLineStyle.Double:
                    return BorderStyleValues.Double;
                case BorderLineStyle.Hair:
                    return BorderStyleValues.Hair;
                case BorderLineStyle.MediumDashed:
                    return BorderStyleValues.MediumDashed;
                case BorderLineStyle.DashDot:
                    return BorderStyleValues.DashDot;
                case BorderLineStyle.MediumDashDot:
                    return BorderStyleValues.MediumDashDot;
                case BorderLineStyle.DashDotDot:
                    return BorderStyleValues.DashDotDot;
                case BorderLineStyle.MediumDashDotDot:
                    return BorderStyleValues.MediumDashDotDot;
                case BorderLineStyle.SlantedDashDot:
                    // The target member is named SlantDashDot, without the "ed" of the source
                    // name.
                    return BorderStyleValues.SlantDashDot;
                default:
                    throw new ArgumentOutOfRangeException("borderLineStyle", borderLineStyle, null);
            }
        }

        #endregion

        #region Printing
        /// <summary>
        /// Only Portrait and Landscape have cases. Any other value throws, naming
        /// pagePrintOrientation.
        /// </summary>
        public static DocumentFormat.OpenXml.Spreadsheet.OrientationValues ToOrientationValues(
            this PagePrintOrientation pagePrintOrientation)
        {
            switch (pagePrintOrientation)
            {
                case PagePrintOrientation.Portrait:
                    return DocumentFormat.OpenXml.Spreadsheet.OrientationValues.Portrait;
                case PagePrintOrientation.Landscape:
                    return DocumentFormat.OpenXml.Spreadsheet.OrientationValues.Landscape;
                default:
                    throw new ArgumentOutOfRangeException("pagePrintOrientation", pagePrintOrientation, null);
            }
        }

        /// <summary>
        /// DownThenOver and OverThenDown keep their names. Any other value throws.
        /// </summary>
        public static DocumentFormat.OpenXml.Spreadsheet.PageOrderValues ToPageOrderValues(
            this PagePrintOrder pagePrintOrder)
        {
            switch (pagePrintOrder)
            {
                case PagePrintOrder.DownThenOver:
                    return DocumentFormat.OpenXml.Spreadsheet.PageOrderValues.DownThenOver;
                case PagePrintOrder.OverThenDown:
                    return DocumentFormat.OpenXml.Spreadsheet.PageOrderValues.OverThenDown;
                default:
                    throw new ArgumentOutOfRangeException("pagePrintOrder", pagePrintOrder, null);
            }
        }
        #endregion

        /// <summary>
        /// Takes a raw byte, not an enum: 0 gives Small, 1 gives Medium and 2 gives Large. Values 3
        /// through 255 throw ArgumentException rather than ArgumentOutOfRangeException. A catch for
        /// ArgumentException handles both kinds, because ArgumentOutOfRangeException derives from
        /// it.
        /// </summary>
        public static LineEndWidthValues ToLineEndWidthValues(this byte val)
        {
            switch (val)
            {
                case 0:
                    return LineEndWidthValues.Small;
                case 1:
                    return LineEndWidthValues.Medium;
                case 2:
                    return LineEndWidthValues.Large;
                default:
                    // No parameter name or value is attached, so the message text is the only sign
                    // of which converter rejected the byte.
                    throw new ArgumentException("Invalid byte value for LineEndWidthValues");
            }
        }

        /// <summary>
        /// Uses the same 0, 1, 2 to Small, Medium, Large table as ToLineEndWidthValues, but returns
        /// the Drawing namespace's length values. The two tables are separate, so a change to one
        /// does not reach the other.
        /// </summary>
        public static LineEndLengthValues ToLineEndLengthValues(this byte val)
        {
            switch (val)
            {
                case 0:
                    return LineEndLengthValues.Small;
                case 1:
                    return LineEndLengthValues.Medium;
                case 2:
                    return LineEndLengthValues.Large;
                default:
                    throw new ArgumentException("Invalid byte value for LineEndLengthValues");
            }
        }
    }
}
