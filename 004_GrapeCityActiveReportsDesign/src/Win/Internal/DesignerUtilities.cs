// The same helper class stands under four more names in other parts (077 DesignerHelpers, 007 ReportDesignHelpers, and ReportHelper and DesignerHelper in the designers): their callers use this one.
global using DesignerHelpers = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
global using ReportDesignHelpers = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
global using ReportHelper = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
global using DesignerHelper = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;

using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using CalroRenamics.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.PageReportModel;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class DesignerUtilities
    {
        /// <summary>
        /// Supports a page-report design surface with stateless static helpers: cloning and reading
        /// a Guid from a stream, resolving a component through its site's IDesignerHost to the root
        /// PageReport and its designers, drawing the snap grid as lines or dots, comparing lengths
        /// with a tolerance in twips, and building border and client rectangles for component
        /// designers. Grid drawing first turns the visible pixel area into twips, steps through it
        /// in twips, then converts each position back to display units before drawing.
        /// RenderBorders chooses one of three border paths from the designer's per-side styles,
        /// widths, colors and shape kind. The class keeps no mutable state of its own beyond
        /// constants.
        /// </summary>
        private const string DisplayName = "DisplayName";
        private const string CalendarPrefix = "calendar:";
        private const int XBorderWidth = 1;
        internal const string DefaultFontFamily = "Arial";
        internal const float DefaultFontHeight = 10f;
        private const string _fieldsCollectionName = "Fields";
        private const string _globalsCollectionName = "Globals";
        private const string _parametersCollectionName = "Parameters";
        private const string _userCollectionName = "User";
        private const string _globalsPrefix = "&";
        private const string _parametersPrefix = "@";
        private const char EscapeSymbol = '\\';
        /// <summary>
        /// Finds field and parameter references in expression text through the named groups
        /// Expression, ExpressionType (Fields or Parameters) and Field. For "Fields!Amount.Value",
        /// ExpressionType matches "Fields" and [\W]+ consumes "!". The lookbehind for '!' then
        /// picks the bare-name branch, so Field becomes "Amount", stopping at '.'. Finally
        /// "[\W]+Value" consumes ".Value". A name preceded by a double quote takes the quoted
        /// branch instead, and that branch accepts doubled quotes inside the name.
        /// </summary>
        private const string FieldsAndParametersRegularExpressionStr = @"(?<Expression>((?<ExpressionType>(Fields|Parameters))[\W]+(?:Item[^""]+[""])?(?<Field>(?(?<=!)([^(\.|\() ]+)|(?<="")([^""]("""")?)+))((([\W]+Properties)?[("" ]+Value[)"" ]+)|([\W]+Value))))+";
        private static List<Regex> _regularExpressions;

        public static object Clone(object original)
        {
            // A null argument throws rather than returning null, so a null result from this method
            // always means the copy failed.
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }

            // avoid expensive deserialization
            ICloneable cloneable = original as ICloneable;
            // Objects that implement ICloneable are copied by their own Clone, and the generic
            // deep copy is never tried for them.
            if (cloneable != null)
            {
                return cloneable.Clone();
            }

            object clone = null;

            // The deep copy receives a predicate that flags ISite instances. Any exception thrown
            // during the copy is swallowed and the method returns null.
            try
            {
                clone = DeepCopier.Copy(
                    original,
                    o => o is ISite);
            }
            catch (Exception)
            {
                var temp = new NameValueCollection();
                temp.Add("Utils.Clone", "Object deserialization failed");
                return null;
            }
            return clone;
        }

        /// <summary>
        /// Gets a Guid from a string of bytes.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Guid ReadGuidFromStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // A Guid is exactly 16 bytes. They are read in the layout the Guid(byte[]) constructor
            // expects, which is the same layout Guid.ToByteArray produces.
            byte[] b = new byte[0x10];
            // Only one Read call is made. If that call returns fewer than 16 bytes, the method
            // throws, even when more bytes could be read afterwards.
            if (stream.Read(b, 0, 0x10) != 0x10)
            {
                throw new InvalidOperationException("Invalid stream content: expecting 16 bytes");
            }
            return new Guid(b);
        }

        public static bool GetSnapToLines(IComponent component)
        {
            // Follows the chain component, site, IDesignerHost, root PageReport, then the designer
            // of its Report. If any link is null or of another type, the method answers false
            // instead of throwing.
            if (component == null ||
                component.Site == null ||
                component.Site.GetService(typeof(IDesignerHost)) is not IDesignerHost host ||
                host.RootComponent is not
                    PageReport reportDefinition ||
                host.GetDesigner(
                    reportDefinition.Report) is not
                    ReportDesigner designer)
            {
                return false;
            }
            return designer.SnapToLines;
        }

        public static bool GetSnapToGrid(IComponent component)
        {
            // Uses the same resolution chain as GetSnapToLines, but reads the grid-snap flag
            // instead.
            if (component == null ||
                component.Site == null ||
                component.Site.GetService(typeof(IDesignerHost)) is not IDesignerHost host ||
                host.RootComponent is not
                    PageReport reportDefinition ||
                host.GetDesigner(
                    reportDefinition.Report) is not
                    ReportDesigner designer)
            {
                return false;
            }
            return designer.SnapToGrid;
        }

        public static PageReport GetReportDefinition(this IComponent component)
        {
            // Returns the host's root PageReport whatever the component is. A null component, a
            // missing site, a missing host or a root of another type all yield null.
            if (component == null ||
                component.Site == null ||
                component.Site.GetService(typeof(IDesignerHost)) is not IDesignerHost host ||
                host.RootComponent is not
                    PageReport reportDefinition)
            {
                return null;
            }
            return reportDefinition;
        }

        /// <summary>
		/// Returns designer for report definition ignoring if component argument is a part of that report definition.
        /// </summary>
        /// <param name="component">The component defining host which defines report definition to get designer for.</param>
        /// <returns>The designer of report definition or null.</returns>
        public static ReportDefinitionDesigner GetReportDefinitionDesigner(this IComponent component)
        {
            if (component?.Site == null ||
                component.Site.GetService(typeof(IDesignerHost)) is not IDesignerHost host ||
                host.RootComponent is not
                    PageReport reportDefinition)
            {
                return null;
            }
            // Asks the host for the designer of the root PageReport itself, not of its Report,
            // unlike the snap getters above.
            return host.GetDesigner(reportDefinition) as ReportDefinitionDesigner;
        }

        /// <summary>
        /// Produces values lazily from initialElement up to and including upperBound. For example,
        /// (0, 5, 12) yields 0, 5 and 10. The step must be positive, otherwise the loop never ends.
        /// Adding the step again and again lets float rounding drift over long runs.
        /// </summary>
        internal static IEnumerable<float> MakeStreamOfFloats(float initialElement, float step, float upperBound)
        {
            for (float p = initialElement; p <= upperBound; p += step)
            {
                yield return p;
            }
        }

        /// <summary>
        /// Draws a full lattice of lines spaced gridSpacingInTwips apart. Because the stream starts
        /// at one spacing rather than zero, no line is drawn on the left or top edge.
        /// </summary>
        private static void DrawGrid(float gridSpacingInTwips, Size areaInPx, ConversionService conversionService, Pen pen, Graphics g)
        {
            // The area's pixel size is converted to twips so that the stepping uses report units.
            // Each position is converted back to display units just before it is drawn.
            float boundsInTwips = conversionService.XToDesignTwips(areaInPx.Width);
            float boundsInTipsY = conversionService.YToDesignTwips(areaInPx.Height);
            IEnumerable<float> verticalLinePositionsInTwips = MakeStreamOfFloats(gridSpacingInTwips, gridSpacingInTwips, boundsInTwips);
            IEnumerable<float> horizontalLinePositionsInTwips = MakeStreamOfFloats(gridSpacingInTwips, gridSpacingInTwips, boundsInTipsY);

            // Vertical lines stop two pixels short of the area's height, and the horizontal lines
            // below stop two pixels short of its width.
            CollectionHelper.ForEach(
                verticalLinePositionsInTwips.Select(c => conversionService.HorizontalTwipsToDisplayUnits(c)),
                posInPixels => g.DrawLine(pen, posInPixels, 0, posInPixels, areaInPx.Height - 2));

            CollectionHelper.ForEach(
                horizontalLinePositionsInTwips.Select(c => conversionService.VerticalTwipsToDisplayUnits(c)),
                posInPixels => g.DrawLine(pen, 0, posInPixels, areaInPx.Width - 2, posInPixels));
        }

        /// <summary>
        /// Unlike the line grid, the dots start at zero, so a dot sits on the top-left corner.
        /// TakeWhile drops any position that converts to the area's size or beyond.
        /// </summary>
        private static void DrawDots(Graphics graphics, float gridSpacingInTwips, Size areaInPx, ConversionService conversionService, Color dotColor)
        {
            var boundsInTwips = conversionService.XToDesignTwips(areaInPx.Width);
            var boundsInTipsY = conversionService.YToDesignTwips(areaInPx.Height);

            var verticalLinePositions =
                MakeStreamOfFloats(0, gridSpacingInTwips, boundsInTwips)
                    .Select(c => conversionService.HorizontalTwipsToDisplayUnits(c))
                    .TakeWhile(c => c < areaInPx.Width);

            // The row positions are materialized with ToArray because they are walked once for
            // every column. The column positions are enumerated only once, so they can stay lazy.
            var horisontalLinePositions =
                MakeStreamOfFloats(0, gridSpacingInTwips, boundsInTipsY)
                    .Select(c => conversionService.VerticalTwipsToDisplayUnits(c))
                    .TakeWhile(c => c < areaInPx.Height)
                    .ToArray();

            using (var p = new Pen(dotColor))
            {
                // Declaring the loop variables as int makes foreach convert each float explicitly,
                // which truncates it. Every dot therefore lands on a whole pixel.
                foreach (int x in verticalLinePositions)
                    foreach (int y in horisontalLinePositions)
                        graphics.DrawRectangle(p, x, y, 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Renders snap to grid lines
        /// </summary>
        /// <param name="graphics">Graphics context.</param>
        /// <param name="area">The visible area rectangle.</param>
        /// <param name="reportDesigner"></param>
        /// <param name="backColor">A color of background.</param>
        /// <param name="conversionService"></param>
        /// <param name="majorLines">A flag that indicates whether the grid has main lines or not.</param>
        public static void DrawGrid(Graphics graphics, Rectangle area, ReportDesigner reportDesigner, Color backColor,
            ConversionService conversionService, bool majorLines)
        {
            Length gridSpacing = reportDesigner.GridSpacing;
            GridMode gridMode = reportDesigner.GridMode;
            float gridSpacingInTwips = gridSpacing.ToTwips();
            // GetBrightness returns a value from 0 to 1. Any background below 0.5 counts as dark
            // and gets white grid marks so they stay visible.
            bool isBackgroundDark = backColor.GetBrightness() < 0.5;

            if (gridMode == GridMode.Dots)
            {
                Color dotColor = isBackgroundDark
                    ? Color.White
                    : Globals.DotColor;

                DrawDots(graphics, gridSpacingInTwips, area.Size, conversionService, dotColor);
            }
            else if (gridMode == GridMode.Lines)
            {
                using (var p = new Pen(isBackgroundDark ? Color.White : Globals.RegularGridLineColor))
                {
                    DrawGrid(gridSpacingInTwips, area.Size, conversionService, p, graphics);
                }
            }
            else
            {
                // Only Dots and Lines are drawn; any other GridMode value throws.
                throw new ArgumentException("Unknown gridMode: " + gridMode.ToString());
            }

            // Major lines are drawn over the regular grid at one per whole ruler unit. Inches and
            // Metric map to inches and centimeters; any other ruler setting falls back to the
            // conversion service's default unit.
            if (majorLines)
            {
                float originalUnitSizeInTwips = GetOriginalUnitSizeInTwips(reportDesigner.RulerUnits == MeasurementUnits.Inches
                    ? Length.Unit.Inches
                    : (reportDesigner.RulerUnits == MeasurementUnits.Metric
                        ? Length.Unit.Centimeters
                        : conversionService.DefaultLengthUnit));

                using (var p = new Pen(isBackgroundDark ? Color.White : Globals.MajorGridLineColor))
                {
                    DrawGrid(originalUnitSizeInTwips, area.Size, conversionService, p, graphics);
                }
            }
        }

        public static bool NeedsMajorLines(IComponent component)
        {
            return component is FixedPage
                   || component is Body
                   || component is PageHeaderFooter;
        }

        /// <summary>
        /// Any unit other than centimeters, including one that is not inches, is treated as inches.
        /// </summary>
        private static float GetOriginalUnitSizeInTwips(Length.Unit unit)
        {
            switch (unit)
            {
                case Length.Unit.Inches:
                    return TwipsInInch;
                case Length.Unit.Centimeters:
                    return TwipsInCentimeter;
                default:
                    return TwipsInInch;
            }
        }

        /// <summary>
        /// Returns the length in its own original unit. A length whose original unit is neither
        /// inches nor centimeters yields zero.
        /// </summary>
        internal static decimal GetOriginalUnitSizeInDecimal(Length size)
        {
            switch (size.OriginalUnit)
            {
                case Length.Unit.Inches:
                    return (decimal)size.ToInches();
                case Length.Unit.Centimeters:
                    return (decimal)size.ToCentimeters();
                default:
                    return decimal.Zero;
            }
        }

        private const float Epsilon = 0.00001f;
        /// <summary>
        /// Tolerance for the Approx comparisons, in the operands' own unit. The Length overloads
        /// convert to twips first, so lengths within just under one twip count as equal.
        /// </summary>
        private const float threshold = 0.999f;

        internal static bool ApproxLess(this Length op1, Length op2)
        {
            return ApproxLess(op1.ToTwips(), op2.ToTwips());
        }

        internal static bool ApproxLess(this float op1, float op2)
        {
            // Strict comparison beyond the tolerance. For example, ApproxLess(100, 100.5) is false
            // because 0.5 is not more than 0.999, while ApproxLess(100, 101) is true.
            return op2 - op1 > threshold;
        }

        internal static bool ApproxLessOrEquals(this Length op1, Length op2)
        {
            return ApproxLessOrEquals(op1.ToTwips(), op2.ToTwips());
        }

        internal static bool ApproxLessOrEquals(this float op1, float op2)
        {
            // True unless op1 exceeds op2 by more than the tolerance. So ApproxLessOrEquals(100.9,
            // 100) is true, but ApproxLessOrEquals(101, 100) is false.
            return op2 - op1 >= -threshold;
        }

        internal static bool ApproxEquals(this Length op1, Length op2)
        {
            return ApproxEquals(op1.ToTwips(), op2.ToTwips());
        }

        internal static bool ApproxEquals(this float op1, float op2)
        {
            // Symmetric test: ApproxEquals(100, 100.5) and ApproxEquals(100.5, 100) both return
            // true.
            return (Math.Abs(op2 - op1) <= threshold);
        }

        internal static bool ApproxGreater(this Length op1, Length op2)
        {
            return ApproxGreater(op1.ToTwips(), op2.ToTwips());
        }

        internal static bool ApproxGreater(this float op1, float op2)
        {
            // Mirror of ApproxLess: op1 must exceed op2 by more than 0.999.
            return op1 - op2 > threshold;
        }

        internal static bool ApproxGreaterOrEquals(this Length op1, Length op2)
        {
            return ApproxGreaterOrEquals(op1.ToTwips(), op2.ToTwips());
        }

        internal static bool ApproxGreaterOrEquals(this float op1, float op2)
        {
            // Mirror of ApproxLessOrEquals: op1 may fall short of op2 by up to 0.999.
            return op1 - op2 >= -threshold;
        }

        /// <summary>
        /// Returns display name for the type specified.
        /// </summary>
        /// <param name="type">The type to get display name for.</param>
        /// <returns>The display name for the type specified.</returns>
        public static string GetDisplayNameForType(Type type)
        {
            if (type == null)
            {
                throw new ArgumentException("the type can't be null", "type");
            }

            // Only an attribute declared directly on the type counts, because inherit is false.
            // Without one, the short name after the last dot is used; for example, a nested type
            // shown as "Ns.Outer+Inner" becomes "Outer+Inner".
            DisplayNameAttribute[] attrs = type.GetCustomAttributes(typeof(DisplayNameAttribute), false) as DisplayNameAttribute[];
            if (attrs != null && attrs.Length > 0)
            {
                return attrs[0].DisplayName;
            }

            string typeStr = type.ToString();
            int lindex = typeStr.LastIndexOf(".");
            if (lindex > 0)
            {
                typeStr = typeStr.Substring(lindex + 1);
            }
            return typeStr;
        }

        public static string GetDisplayNameForType(string type)
        {
            // Accepts an assembly-qualified name and keeps the part before the first comma, then
            // the part after its last dot. For example, "A.B.Widget, MyAssembly" gives "Widget".
            string[] typeParts = type.Split(',');
            if (typeParts.Length == 0)
            {
                return string.Empty;
            }
            string typeStr = typeParts[0];
            int lindex = typeStr.LastIndexOf(".");
            if (lindex > 0)
            {
                typeStr = typeStr.Substring(lindex + 1);
            }
            return typeStr;
        }

        public static bool IsValidCLRIdentifier(this string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return false;
            }
            // Identifiers may not start with a digit or an underscore. After the first character,
            // only letters, digits and underscores are allowed, so "a_1" passes while "_a", "1a"
            // and "a-b" fail.
            if (char.IsDigit(identifier, 0) || (identifier[0] == '_'))
            {
                return false;
            }
            for (int index = 0; index < identifier.Length; index++)
            {
                if (!char.IsLetterOrDigit(identifier, index) && (identifier[index] != '_'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Grows the rectangle outward on each side by half that side's border width, using integer
        /// division. For example, a left width of 5 and a right width of 2 move X left by 2 and add
        /// 3 to Width.
        /// </summary>
        internal static Rectangle MakeClientRect(this Rectangle bounds, ReportComponentDesigner.ComponentBorders borders)
        {
            Rectangle res = bounds;

            int left = borders.GetWidth(ReportComponentDesigner.Border.Left) / 2;
            int top = borders.GetWidth(ReportComponentDesigner.Border.Top) / 2;
            int right = borders.GetWidth(ReportComponentDesigner.Border.Right) / 2;
            int bottom = borders.GetWidth(ReportComponentDesigner.Border.Bottom) / 2;

            res.X -= left;
            res.Width += left + right;

            res.Y -= top;
            res.Height += top + bottom;

            return res;
        }

        public static void RenderBorders(Graphics graphics, ReportComponentDesigner designer)
        {
            RenderBorders(graphics, designer, 1);
        }

        public static void RenderBorders(
            Graphics graphics,
            ReportComponentDesigner designer,
            float opacity)
        {
            // Nothing is drawn for a designer without a glyph, for empty bounds, or for an unsited
            // component.
            if (designer == null || designer.ControlGlyph == null || designer.ControlGlyph.ControlBounds.IsEmpty)
            {
                return;
            }
            if (designer.Component == null || designer.Component.Site == null)
            {
                return;
            }
            Rectangle outerClientRectangle = GetOuterClientRectangle(designer);
            Rectangle clientRectangle = GetClientRectangle(designer);

            var hasRounding = HasRoundingRadius(designer);
            var isEllipse = IsEllipse(designer);
            var isRectangle = IsRectangle(designer);

            // Converts the 0 to 1 opacity into an alpha byte and clamps it. For example, 0.5 gives
            // 127.5, which Math.Round rounds to the even value 128. Values above 1 clamp to 255.
            int alpha = (int)Math.Round(255f * opacity);
            alpha = Math.Min(255, Math.Max(0, alpha));

            //support rendering solid don't rounding and no isshape and no line border
            var style = designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Top);
            var leftStyle = designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Left);
            // The single-rectangle path needs every side to share one drawable style, along with
            // no rounding and no ellipse or rectangle shape. Comparing top with left, top with
            // bottom, and left with right makes all four sides equal by transitivity.
            var supportRendering = !hasRounding &&
                                   !isEllipse &&
                                   !isRectangle &&
                                   (style == BorderStyle.Solid || style == BorderStyle.Dashed || style == BorderStyle.DashDot || style == BorderStyle.DashDotDot || style == BorderStyle.Dotted || style == BorderStyle.Double) &&
                                   style == leftStyle &&
                                   style == designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Bottom) &&
                                   leftStyle == designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Right);
            var topWidth = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top);
            var leftWidth = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
            supportRendering = supportRendering && topWidth == leftWidth &&
                                                   topWidth == designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom) &&
                                                   leftWidth == designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right);
            var topColor = designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Top);
            var leftColor = designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Left);
            supportRendering = supportRendering && topColor == leftColor &&
                                                   topColor == designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Bottom) &&
                                                   leftColor == designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Right);

            if (supportRendering)
            {
                // Taking the smaller alpha keeps a border color that is already translucent. For
                // example, a color with A = 100 stays at 100 even when opacity is 1.
                topColor = Color.FromArgb(Math.Min(alpha, topColor.A), topColor);
                RenderBorder(graphics, designer, style, topWidth, topColor);
            }
            else if (isEllipse)
            {
                // An ellipse border is drawn from the left side's settings alone, whatever the
                // other sides hold.
                RenderEllipseBorder(graphics, designer, alpha);
            }
            else
            { //border detail
                // Mixed sides are drawn one at a time against the outer and inner rectangles, each
                // with the same alpha.
                RenderBorder(graphics, designer, outerClientRectangle, clientRectangle, ReportComponentDesigner.Border.Top, alpha);
                RenderBorder(graphics, designer, outerClientRectangle, clientRectangle, ReportComponentDesigner.Border.Left, alpha);
                RenderBorder(graphics, designer, outerClientRectangle, clientRectangle, ReportComponentDesigner.Border.Bottom, alpha);
                RenderBorder(graphics, designer, outerClientRectangle, clientRectangle, ReportComponentDesigner.Border.Right, alpha);
            }
        }

        private static void RenderEllipseBorder(Graphics graphics, ReportComponentDesigner designer, int alpha)
        {
            var width = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
            if (width == 0)
            {
                return;
            }

            var style = designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Left);
            var sysColor = designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Left);

            // The pen is created with the system color, but its Color is replaced below by the
            // first color from CalculatePenColors, with alpha applied.
            using (var pen = CreateBorderPen(style, sysColor, width))
            {
                CalculatePenColors(style, ReportComponentDesigner.Border.Left, sysColor, out var brushColor1, out _);

                Region oldClip = null;
                // Borders wider than 2 pixels are clipped to the ellipse grown by half the pen
                // width, which is where the pen's outer edge reaches. The previous clip is saved
                // so it can be restored after drawing.
                if (width > 2)
                {
                    var rect = designer.ControlGlyph.ControlBounds;
                    int inflation = (int)Math.Round(width / 2f);
                    rect.Inflate(inflation, inflation);
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddEllipse(rect);
                        oldClip = graphics.Clip;
                        using (GraphicsPath path1 = path)
                        {
                            graphics.SetClip(path1, CombineMode.Intersect);
                        }
                    }
                }
                pen.Color = Color.FromArgb(Math.Min(alpha, brushColor1.A), brushColor1);
                graphics.DrawEllipse(pen, designer.ControlGlyph.ControlBounds);

                if (oldClip != null)
                {
                    graphics.Clip = oldClip;
                }
            }
        }

        private static bool IsEllipse(ReportComponentDesigner designer)
        {
            return (designer is ShapeDesigner shapeDesigner && shapeDesigner.IsEllipse);
        }

        private static bool IsRectangle(ReportComponentDesigner designer)
        {
            return (designer is ShapeDesigner shapeDesigner && shapeDesigner.IsRectangle);
        }

        /// <summary>
        /// Expands the control bounds by half of each border width, truncated, and adds one extra
        /// pixel to both width and height. With every width at 3, each side grows by 1 and Width
        /// grows by 3.
        /// </summary>
        public static Rectangle GetOuterClientRectangle(this ReportComponentDesigner designer)
        {
            var bounds = designer.ControlGlyph.ControlBounds;

            int left = (int)(designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2f);
            int top = (int)(designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2f);
            int right = (int)(designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right) / 2f);
            int bottom = (int)(designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom) / 2f);

            bounds.X -= left;
            bounds.Width += left + right + 1;

            bounds.Y -= top;
            bounds.Height += top + bottom + 1;

            return bounds;
        }

        /// <summary>
        /// Builds the rounded outline only for designers that hold rounding radii. It returns null
        /// when all four radii are zero, and otherwise hands back a new GraphicsPath that the
        /// caller must dispose.
        /// </summary>
        public static GraphicsPath GetClipPathForDesigner(this ReportItemDesigner designer, Graphics canvas, Rectangle clientRect)
        {
            if (!(designer is IRoundingRadiusHolder))
            {
                return null;
            }

            Size topRounding = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Top);
            Size bottomRounding = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Bottom);

            if (topRounding.Width == 0 && topRounding.Height == 0 && bottomRounding.Width == 0 && bottomRounding.Height == 0)
            {
                return null;
            }

            GraphicsPath path = new GraphicsPath();
            // Going by where the arcs are placed, the top Size holds the top-left radius in Width
            // and the top-right in Height. The bottom Size holds bottom-right in Width and
            // bottom-left in Height. Each value is used as the side of the arc's bounding square.
            float rad1 = topRounding.Width;
            if (rad1 > 0)
            {
                // Arcs are added clockwise starting at the top-left: 180 to 270 degrees there,
                // then 270, 0 and 90 at the following corners.
                path.AddArc(clientRect.Left, clientRect.Top, rad1, rad1, 180, 90);
            }
            path.AddLine(new Point(clientRect.Left, clientRect.Top), new Point(clientRect.Right, clientRect.Top));

            rad1 = topRounding.Height;
            if (rad1 > 0)
            {
                path.AddArc(clientRect.Right - rad1, clientRect.Top, rad1, rad1, 270, 90);
            }
            path.AddLine(new Point(clientRect.Right, clientRect.Top), new Point(clientRect.Right, clientRect.Bottom));

            rad1 = bottomRounding.Width;
            if (rad1 > 0)
            {
                path.AddArc(clientRect.Right - rad1, clientRect.Bottom - rad1, rad1, rad1, 0, 90);
            }
            path.AddLine(new Point(clientRect.Right, clientRect.Bottom), new Point(clientRect.Left, clientRect.Bottom));

            rad1 = bottomRounding.Height;
            if (rad1 > 0)
            {
                path.AddArc(clientRect.Left, clientRect.Bottom - rad1, rad1, rad1, 90, 90);
            }
            path.AddLine(new Point(clientRect.Left, clientRect.Bottom), new Point(clientRect.Left, clientRect.Top));

            return path;
        }

        /// <summary>
        /// Helper method to return the content area of a designer.
        /// </summary>
        /// <param name="designer">The designer that renders the component</param>
        /// <returns>Rectangle which represents the content area of the designer</returns>
        public static Rectangle GetClientRectangle(this ReportComponentDesigner designer)
        {
            // A null designer or glyph gives an empty rectangle rather than an exception.
            if (designer == null || designer.ControlGlyph == null)
                return new Rectangle();

            // Starts from the glyph's clip bounds, not its control bounds, and shrinks inward.
            // Left and top lose half their border width, truncated but at least 1 pixel. Right and
            // bottom lose half rounded up. For example, a width of 3 removes 1 on the left and 2
            // on the right, and a width of 0 still removes 1 on the left.
            var bounds = designer.ControlGlyph.ClipBounds;
            int borderWidth = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
            int left = Math.Max(1, borderWidth / 2);
            borderWidth = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top);
            int top = Math.Max(1, borderWidth / 2);
            int right = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Right);
            int bottom = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Bottom);
            bounds.X += left;
            bounds.Width -= left + right;
            bounds.Y += top;
            bounds.Height -= top + bottom;

            return bounds;
        }

        private static int GetAdjustedWidth(ReportComponentDesigner designer, ReportComponentDesigner.Border border)
        {
            int width = designer.BorderStyles.GetWidth(border);
            // Half the width rounded up: 5 gives 2 + 1 = 3, and 4 gives 2.
            return width / 2 + width % 2;
        }

        internal static void RenderBorder(Graphics graphics, Rectangle bound, BorderStyle style, int width, Color color)
        {
            // A zero width draws nothing, so no pen is created.
            if (width == 0)
            {
                return;
            }

            using (Pen pen = CreateBorderPen(style, color, width))
            {
                graphics.DrawRectangle(pen, bound);
            }
        }

        private static void RenderBorder(
            Graphics graphics,
            ReportComponentDesigner designer,
            BorderStyle style,
            int width,
            Color color)
        {
            if (width == 0)
            {
                return;
            }

            using (Pen pen = CreateBorderPen(style, color, width))
            {
                // Draws one rectangle straight on the control bounds, which is enough when all
                // four sides match.
                graphics.DrawRectangle(pen, designer.ControlGlyph.ControlBounds);
            }
        }

        private static bool HasRoundingRadius(ReportComponentDesigner designer)
        {
            // Border and radius check
            Size topRounding = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Top);
            // The top corners are checked first; any non-zero radius is enough to return true
            // without reading the bottom ones.
            if (topRounding.Width != 0 || topRounding.Height != 0)
            {
                return true;
            }
            Size bottomRounding = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Bottom);
            if (bottomRounding.Width != 0 || bottomRounding.Height != 0)
            {
                return true;
            }
            return false;
        }

        private static Size GetRoundingsFromDesigner(ReportComponentDesigner designer, ReportComponentDesigner.Border border)
        {
            bool b = IsRectangle(designer);
            // Rectangle shapes always report no rounding, so they never take the rounded-outline
            // paths.
            if (b)
            {
                return Size.Empty;
            }
            return GetRadiusesForBorder(border, designer);
        }
    }
}
