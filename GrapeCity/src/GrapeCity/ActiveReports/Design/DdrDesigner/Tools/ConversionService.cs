/*
 * Converts between on-screen pixel coordinates and report design lengths for the page report
 * designer, and snaps positions and sizes to the designer's grid. Going from twips to pixels
 * multiplies by the display dpi in GridSettings2 and by the zoom held in ScalingFactor, and going
 * back divides by both. Instance methods read the zoom, and through the designer host the
 * ReportDesigner's SnapToGrid and GridSpacing, at the time of each call, so grid settings are not
 * kept here. The static Unscaled methods leave the zoom out. Changing the zoom raises a
 * scale-changing notification before the update and a scale-changed one after it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    public sealed class ConversionService
    {
        /// <summary>
        /// Both are looked up from the service provider in the constructor with an as cast, so
        /// either one is null if the provider does not supply that service.
        /// </summary>
        private readonly IDesignerHost _host;

        private readonly CoreNotificationService _notificationService;

        /// <summary>
        /// Twips per inch; the conversions below use the same 1440 as a literal.
        /// </summary>
        internal const int TwipsPerInch = 1440;

        internal static readonly Length DefaultGridSpacing = new Length("0.125in");

        internal static readonly Length MinGridSpacing = new Length("0.025in");

        internal static readonly Length MaxGridSpacing = new Length("2in");

        /// <summary>
        /// Zoom bounds; the ScalingFactor setter clamps with the same 0.5 and 4 as literals.
        /// </summary>
        internal const float MinScaling = 0.5f;

        internal const float MaxScaling = 4f;

        internal const float DefaultScaling = 1f;

        /// <summary>
        /// Zoom step per unit of direction, matching the 0.1 literal in IncrementScale.
        /// </summary>
        private const float SingleIncrement = 0.1f;

        /// <summary>
        /// Starts at 1, which is 100% zoom; it is written only by the ScalingFactor setter, which
        /// keeps it within 0.5 to 4.
        /// </summary>
        private float _scalingFactor = 1f;

        /// <summary>
        /// Gets or sets the scaling factor.
        /// </summary>
        /// <value>The scaling factor.</value>
        public float ScalingFactor
        {
            get
            {
                return _scalingFactor;
            }
            set
            {
                // Clamps before comparing, so setting 5 when the factor is already 4 stores
                // nothing and raises no notifications.
                value = Math.Max(0.5f, Math.Min(4f, value));
                if (!(_scalingFactor == value))
                {
                    // The changing notification is raised before the field is written and the
                    // changed one after it, so handlers of the first still read the old factor.
                    _notificationService.OnScaleChanging(this);
                    _scalingFactor = value;
                    _notificationService.OnScaleChanged(this);
                }
            }
        }

        internal ConversionService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _host = (serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            _notificationService = (serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService);
        }

        /// <summary>
        /// Increments the scale.
        /// </summary>
        /// <param name="direction">Direction.</param>
        internal void IncrementScale(float direction)
        {
            // Goes through the setter so the clamp and the notifications apply; for example,
            // direction -1 at 0.5 gives 0.4, which is clamped back to 0.5 and raises no event.
            ScalingFactor += direction * 0.1f;
        }

        /// <summary>
        /// Resets the scale.
        /// </summary>
        internal void ResetScale()
        {
            ScalingFactor = 1f;
        }

        /// <summary>
        /// Scales the specified value.
        /// </summary>
        /// <param name="value">Value.</param>
        internal int Scale(int value)
        {
            // Math.Round by default rounds halves to even, so at factor 1.5 a value of 7 gives
            // 10.5, which becomes 10.
            return (int)Math.Round(ScalingFactor * (float)value);
        }

        /// <summary>
        /// Scales the specified value.
        /// </summary>
        /// <param name="value">Value.</param>
        private float Scale(float value)
        {
            return ScalingFactor * value;
        }

        /// <summary>
        /// Scales the specified value.
        /// </summary>
        /// <param name="value">Value.</param>
        internal RectangleF Scale(RectangleF value)
        {
            return new RectangleF(Scale(value.Left), Scale(value.Top), Scale(value.Width), Scale(value.Height));
        }

        /// <summary>
        /// Scales the font size
        /// </summary>
        internal float ScaleFontSize(float value)
        {
            return ScalingFactor * value;
        }

        /// <summary>
        /// Reverses the scale.
        /// </summary>
        /// <param name="value">Value.</param>
        private int ReverseScale(int value)
        {
            // Rounds to the nearest whole pixel, so Scale and ReverseScale need not round-trip: at
            // factor 1.5, 11 gives 7.33 and returns 7, and Scale(7) then gives 10, not 11.
            return (int)Math.Round((double)((float)value / ScalingFactor));
        }

        /// <summary>
        /// Reverses the scale.
        /// </summary>
        /// <param name="value">Value.</param>
        private float ReverseScale(float value)
        {
            return value / ScalingFactor;
        }

        /// <summary>
        /// Reverses the scale.
        /// </summary>
        /// <param name="rect">Rectangle.</param>
        public Rectangle ReverseScale(Rectangle rect)
        {
            // Each coordinate and extent is rounded on its own, so the right edge of the result
            // can be a pixel off from the reverse-scaled right edge of the input.
            return new Rectangle(ReverseScale(rect.Left), ReverseScale(rect.Top), ReverseScale(rect.Width), ReverseScale(rect.Height));
        }

        /// <summary>
        /// Reverses the scale.
        /// </summary>
        /// <param name="rect">Rectangle.</param>
        public RectangleF ReverseScale(RectangleF rect)
        {
            return new RectangleF(ReverseScale(rect.Left), ReverseScale(rect.Top), ReverseScale(rect.Width), ReverseScale(rect.Height));
        }

        internal int HorizontalTwipsToDisplayUnits(float twipsValue)
        {
            // Pixels = zoom × twips × dpiX / 1440; for example, 1440 twips (one inch) at 96 dpi
            // and zoom 1.5 gives 144.
            return (int)Math.Round((double)(ScalingFactor * twipsValue * GridSettings2.dpiX / 1440f));
        }

        internal float HorizontalTwipsToFloatDisplayUnits(float twipsValue)
        {
            return ScalingFactor * twipsValue * GridSettings2.dpiX / 1440f;
        }

        internal int VerticalTwipsToDisplayUnits(float twipsValue)
        {
            return (int)Math.Round((double)(ScalingFactor * twipsValue * GridSettings2.dpiY / 1440f));
        }

        internal float VerticalTwipsToFloatDisplayUnits(float twipsValue)
        {
            return ScalingFactor * twipsValue * GridSettings2.dpiY / 1440f;
        }

        internal int HorizontalLengthToDisplayUnits(Length designLength)
        {
            return HorizontalTwipsToDisplayUnits(designLength.ToTwips());
        }

        internal float HorizontalLengthToFloatDisplayUnits(Length designLength)
        {
            return HorizontalTwipsToFloatDisplayUnits(designLength.ToTwips());
        }

        internal float VerticalPixelToTwips(int pixel)
        {
            // Unlike YToDesignTwips, this leaves the zoom out: at 96 dpi, 96 pixels give 1440
            // twips at any ScalingFactor.
            return 1440f / (float)GridSettings2.dpiY * (float)pixel;
        }

        internal int VerticalLengthToDisplayUnits(Length designLength)
        {
            return VerticalTwipsToDisplayUnits(designLength.ToTwips());
        }

        internal float VerticalLengthToFloatDisplayUnits(Length designLength)
        {
            return VerticalTwipsToFloatDisplayUnits(designLength.ToTwips());
        }

        /// <summary>
        /// Forwards to the grid-rounding conversion, so the result is a whole number of grid steps
        /// whenever a snap spacing is in force.
        /// </summary>
        [Obsolete]
        public Length XToDesignLength(int x, Length.Unit unit)
        {
            return XToRoundedDesignLength(x, unit);
        }

        [Obsolete]
        public Length YToDesignLength(int y, Length.Unit unit)
        {
            return YToRoundedDesignLength(y, unit);
        }

        internal float XToDesignTwips(int x)
        {
            // Inverse of HorizontalTwipsToFloatDisplayUnits: 144 pixels at 96 dpi and zoom 1.5
            // give 1440 twips. No grid rounding is done here.
            return (float)x * 1440f / (GridSettings2.dpiX * ScalingFactor);
        }

        internal float YToDesignTwips(int y)
        {
            return (float)y * 1440f / (GridSettings2.dpiY * ScalingFactor);
        }

        internal SizeF ToDesignTwips(Size size)
        {
            return new SizeF(XToDesignTwips(size.Width), YToDesignTwips(size.Height));
        }

        internal Size ToDisplaySize(Length width, Length height)
        {
            return new Size(HorizontalLengthToDisplayUnits(width), VerticalLengthToDisplayUnits(height));
        }

        internal Size ToDisplaySize(SizeF size)
        {
            return new Size(HorizontalTwipsToDisplayUnits(size.Width), VerticalTwipsToDisplayUnits(size.Height));
        }

        internal Point ToDisplayPoint(Length x, Length y)
        {
            return new Point(HorizontalLengthToDisplayUnits(x), VerticalLengthToDisplayUnits(y));
        }

        public DesignPoint ToDesignPoint(Point point, Length.Unit unit)
        {
            return DisplayPointToDesignPointWithGridSpacing(point, unit);
        }

        /// <summary>
        /// Both coordinates go through the rounded conversions, so with snapping on the point
        /// already lies on whole grid steps.
        /// </summary>
        internal DesignPoint DisplayPointToDesignPointWithGridSpacing(Point point, Length.Unit unit)
        {
            return new DesignPoint(XToRoundedDesignLength(point.X, unit), YToRoundedDesignLength(point.Y, unit));
        }

        /// <summary>
        /// Converts with the zoom but without grid rounding, unlike
        /// DisplayPointToDesignPointWithGridSpacing.
        /// </summary>
        internal Length DisplayXToDesignX(int displayX, Length.Unit unit)
        {
            return Length.FromTwips(XToDesignTwips(displayX), unit);
        }

        internal Length DisplayYToDesignY(int displayY, Length.Unit unit)
        {
            return Length.FromTwips(YToDesignTwips(displayY), unit);
        }

        public DesignSize ToDesignSize(Size size, Length.Unit unit)
        {
            return DisplaySizeToDesignSizeWithGridSpacing(size, unit);
        }

        internal DesignSize DisplaySizeToDesignSizeWithGridSpacing(Size size, Length.Unit unit)
        {
            return new DesignSize(XToRoundedDesignLength(size.Width, unit), YToRoundedDesignLength(size.Height, unit));
        }

        public int ToDisplayHeight(Length height)
        {
            return VerticalLengthToDisplayUnits(height);
        }

        public int ToDisplayWidth(Length width)
        {
            return HorizontalLengthToDisplayUnits(width);
        }

        internal float RoundToHorizontalDisplayUnits(float value)
        {
            // Snaps a twips value to the nearest whole pixel at the unzoomed dpi and returns
            // twips; at 96 dpi one pixel is 15 twips, so 100 twips (6.67 pixels) becomes 7 pixels,
            // which is 105 twips.
            return (float)Math.Round((double)(GridSettings2.dpiX * value / 1440f)) * 1440f / (float)GridSettings2.dpiX;
        }

        internal float RoundToVerticalDisplayUnits(float value)
        {
            return (float)Math.Round((double)(GridSettings2.dpiY * value / 1440f)) * 1440f / (float)GridSettings2.dpiY;
        }

        /// <summary>
        /// The static Unscaled members leave ScalingFactor out, so they need no instance and give
        /// sizes at 100% zoom.
        /// </summary>
        internal static int ToDisplayHeightUnscaled(Length height)
        {
            return VerticalLengthToDisplayUnitsUnscaled(height);
        }

        internal static int ToDisplayWidthUnscaled(Length width)
        {
            return HorizontalLengthToDisplayUnitsUnscaled(width);
        }

        private static int HorizontalLengthToDisplayUnitsUnscaled(Length designLength)
        {
            return HorizontalTwipsToDisplayUnitsUnscaled(designLength.ToTwips());
        }

        private static int VerticalLengthToDisplayUnitsUnscaled(Length designLength)
        {
            return VerticalTwipsToDisplayUnitsUnscaled(designLength.ToTwips());
        }

        private static int HorizontalTwipsToDisplayUnitsUnscaled(float twipsValue)
        {
            return (int)Math.Round((double)(twipsValue * GridSettings2.dpiX / 1440f));
        }

        private static int VerticalTwipsToDisplayUnitsUnscaled(float twipsValue)
        {
            return (int)Math.Round((double)(twipsValue * GridSettings2.dpiY / 1440f));
        }

        internal static Length XToDesignLengthUnscaled(int x, Length.Unit unit)
        {
            return Length.FromTwips(XToDesignTwipsUnscaled(x), unit);
        }

        internal static Length YToDesignLengthUnscaled(int y, Length.Unit unit)
        {
            return Length.FromTwips(YToDesignTwipsUnscaled(y), unit);
        }

        internal static float XToDesignTwipsUnscaled(int x)
        {
            return (float)x * 1440f / (float)GridSettings2.dpiX;
        }

        internal static float YToDesignTwipsUnscaled(int y)
        {
            return (float)y * 1440f / (float)GridSettings2.dpiY;
        }

        internal static DesignSize ToDesignSizeUnscaled(Size size, Length.Unit unit)
        {
            return new DesignSize(XToDesignLengthUnscaled(size.Width, unit), YToDesignLengthUnscaled(size.Height, unit));
        }

        /// <summary>
        /// Null unless the host's root component is a PageReport whose Report has a ReportDesigner;
        /// it is looked up again on every access.
        /// </summary>
        private ReportDesigner ReportDesigner => _host.RootComponent is PageReport pageReport ? _host.GetDesigner((IComponent)pageReport.Report) as ReportDesigner : null;

        /// <summary>
        /// Length.Empty when there is no designer or snapping is off; otherwise the designer's
        /// current spacing.
        /// </summary>
        private Length GridSpacingIfSnap => (ReportDesigner?.SnapToGrid ?? false) ? ReportDesigner.GridSpacing : Length.Empty;

        /// <summary>
        /// Read from the global DesignerCultureService, falling back to inches when that service is
        /// not present.
        /// </summary>
        public Length.Unit DefaultLengthUnit =>
            (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService)?.DefaultLengthUnit ?? Length.Unit.Inches;

        private static float ToNearestValue(Length length, Length gridSpacing)
        {
            return ToNearestValue(length, gridSpacing, Math.Round);
        }

        /// <summary>
        /// Rounds the length to a whole number of grid steps and returns twips; 0.3in (432 twips)
        /// with 0.125in spacing (180 twips) is 2.4 steps, giving 360 twips with Math.Round or 540
        /// with Math.Ceiling. A spacing of zero twips skips the rounding and returns the length's
        /// own twips.
        /// </summary>
        private static float ToNearestValue(Length length, Length gridSpacing, Func<double, double> roundingFn)
        {
            if (gridSpacing.ToTwips() == 0f)
            {
                return length.ToTwips();
            }
            return (float)roundingFn(Length.Divide(length, gridSpacing)) * gridSpacing.ToTwips();
        }

        private static Length AdjustedLength(Length distance, Length gridSpacing, bool roundUp)
        {
            // Turns the snapped twips back into a Length in the distance's own unit.
            Length result = Length.FromTwips(roundUp ? ToNearestValue(distance, gridSpacing, Math.Ceiling) : ToNearestValue(distance, gridSpacing), distance.OriginalUnit);
            // A result smaller than one grid step is dropped in favour of the original distance,
            // so a small nonzero size never snaps to zero: 0.05in with 0.125in spacing rounds to 0
            // steps and stays 0.05in.
            return result switch
            {
                { } when result < gridSpacing => distance,
                _ => result,
            };
        }

        internal DesignPoint ToGridPoint(Point point)
        {
            return ToGridPoint(point, false);
        }

        internal DesignPoint ToGridPoint(Point point, bool forceSnapToGrid)
        {
            Length.Unit defaultLengthUnit = DefaultLengthUnit;
            // This conversion already rounds to grid steps when snapping is on; the overload below
            // then snaps the result once more, keeping each coordinate's own unit.
            DesignPoint designPointUnscaled = DisplayPointToDesignPointWithGridSpacing(point, defaultLengthUnit);
            return ToGridPoint(designPointUnscaled, forceSnapToGrid);
        }

        private DesignPoint ToGridPoint(DesignPoint designPointUnscaled, bool forceSnapToGrid)
        {
            // With snapping off, the point is returned exactly as converted.
            if (!ReportDesigner.SnapToGrid)
            {
                return designPointUnscaled;
            }
            Length gridSpacingUnscaled = ((forceSnapToGrid || ReportDesigner.SnapToGrid) ? ReportDesigner.GridSpacing : Length.Empty);
            // An undefined or zero spacing leaves the point as it is, so there is no snapping to a
            // grid of zero size.
            if (gridSpacingUnscaled.IsUndefined || gridSpacingUnscaled.IsZero)
            {
                return designPointUnscaled;
            }
            return new DesignPoint(Length.FromTwips(ToNearestValue(designPointUnscaled.Left, gridSpacingUnscaled), designPointUnscaled.Left.OriginalUnit), Length.FromTwips(ToNearestValue(designPointUnscaled.Top, gridSpacingUnscaled), designPointUnscaled.Top.OriginalUnit));
        }

        internal DesignPoint AlignToGrid(DesignPoint point)
        {
            // Unlike ToGridPoint, this does not check SnapToGrid; it snaps whenever a defined,
            // nonzero spacing is set.
            Length gridSpacing = ReportDesigner.GridSpacing;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return point;
            }
            return new DesignPoint(Length.FromTwips(ToNearestValue(point.Left, gridSpacing), point.Left.OriginalUnit), Length.FromTwips(ToNearestValue(point.Top, gridSpacing), point.Top.OriginalUnit));
        }

        internal DesignSize ToGridSize(Size size)
        {
            return ToGridSize(size, DefaultLengthUnit);
        }

        internal DesignSize ToGridSize(Size size, Length.Unit unit)
        {
            var designSizeUnscaled = DisplaySizeToDesignSizeWithGridSpacing(size, unit);
            return ToGridSize(designSizeUnscaled);
        }

        internal DesignSize ToGridSize(DesignSize designSizeUnscaled)
        {
            // The size passes through unless snapping is on and the spacing is defined and
            // nonzero.
            if (!ReportDesigner.SnapToGrid)
            {
                return designSizeUnscaled;
            }
            Length gridSpacingUnscaled = GridSpacingIfSnap;
            if (gridSpacingUnscaled.IsUndefined || gridSpacingUnscaled.IsZero)
            {
                return designSizeUnscaled;
            }

            return ResizeToGrid(designSizeUnscaled);
        }

        internal DesignSize ResizeToGrid(DesignSize designSizeUnscaled)
        {
            Length gridSpacing = ReportDesigner.GridSpacing;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return designSizeUnscaled;
            }

            // Zero extents stay zero. Any other extent rounds to the nearest grid step, and one
            // that would come out under a single step keeps its original value.
            return new DesignSize(designSizeUnscaled.Width.IsZero ? designSizeUnscaled.Width : AdjustedLength(designSizeUnscaled.Width, gridSpacing, false), designSizeUnscaled.Height.IsZero ? designSizeUnscaled.Height : AdjustedLength(designSizeUnscaled.Height, gridSpacing, false));
        }

        internal Rectangle SnapToGrid(Rectangle rect, bool roundUp)
        {
            Length gridSpacingUnscaled = GridSpacingIfSnap;
            if (gridSpacingUnscaled.IsUndefined || gridSpacingUnscaled.IsZero)
            {
                return rect;
            }
            // Works in the grid spacing's own unit so the snapped values come out as exact
            // multiples of it.
            Length.Unit unit = gridSpacingUnscaled.OriginalUnit;
            DesignPoint designPointUnscaled = DisplayPointToDesignPointWithGridSpacing(rect.Location, unit);
            DesignSize designSizeUnscaled = DisplaySizeToDesignSizeWithGridSpacing(rect.Size, unit);
            // With roundUp, the position moves to the grid line at or beyond it (Math.Ceiling)
            // instead of the nearest one.
            float left = (roundUp ? ToNearestValue(designPointUnscaled.Left, gridSpacingUnscaled, Math.Ceiling) : ToNearestValue(designPointUnscaled.Left, gridSpacingUnscaled));
            float top = (roundUp ? ToNearestValue(designPointUnscaled.Top, gridSpacingUnscaled, Math.Ceiling) : ToNearestValue(designPointUnscaled.Top, gridSpacingUnscaled));
            designPointUnscaled = new DesignPoint(Length.FromTwips(left, unit), Length.FromTwips(top, unit));
            // Sizes go through AdjustedLength, so with roundUp a positive extent grows to a whole
            // number of steps, and without it an extent under one step is kept as is.
            designSizeUnscaled = new DesignSize(AdjustedLength(designSizeUnscaled.Width, gridSpacingUnscaled, roundUp), AdjustedLength(designSizeUnscaled.Height, gridSpacingUnscaled, roundUp));

            // Converts back to pixels at the current zoom, so the returned rectangle is in the
            // same display coordinates as the input.
            return new Rectangle(ToDisplayPoint(designPointUnscaled.Left, designPointUnscaled.Top), ToDisplaySize(designSizeUnscaled.Width, designSizeUnscaled.Height));
        }

        internal Length GetUpdatedWidth(int width, Length.Unit unit)
        {
            return XToRoundedDesignLength(width, unit);
        }

        internal Length GetUpdatedHeight(int height, Length.Unit unit)
        {
            return YToRoundedDesignLength(height, unit);
        }

        internal Length AdjustToSnapToGridLength(Length length)
        {
            var result = length;
            double remainder;
            // Only inches and centimeters are adjusted; a length in any other unit is returned
            // unchanged.
            switch (length.OriginalUnit)
            {
                case Length.Unit.Inches:
                    {
                        var l = length.ToInches();
                        var sp = GridSpacingIfSnap.ToInches();
                        // Leaves zero lengths and exact multiples alone; otherwise remainder holds
                        // the rounded step count, e.g. 0.3in with 0.125in spacing is 2.4 steps,
                        // giving 0.25in. Math.Round sends 2.5 steps to 2.
                        if ((l != 0) && (l / sp != Math.Truncate(l / sp)))
                        {
                            remainder = Math.Round(l / sp);
                            result = new Length(remainder * sp, Length.Unit.Inches);
                        }
                        break;
                    }
                case Length.Unit.Centimeters:
                {
                    var l = length.ToCentimeters();
                    var sp = GridSpacingIfSnap.ToCentimeters();
                    // Same rule in centimeters, with an extra check that the spacing is nonzero.
                    if ((l != 0) && (sp != 0) && (l / sp != Math.Truncate(l / sp)))
                    {
                        remainder = Math.Round(l / sp);
                        result = new Length(remainder * sp, Length.Unit.Centimeters);
                    }
                    break;
                }
            }

            return result;
        }

        public Length XToRoundedDesignLength(int designerControlWidth, Length.Unit unit)
        {
            Length gridSpacing = GridSpacingIfSnap;
            float dwidth = XToDesignTwips(designerControlWidth);
            // The snapped branch runs only when GridSpacingIfSnap returns a defined spacing;
            // otherwise the plain twips value is returned in the requested unit.
            if (!gridSpacing.IsUndefined)
            {
                float gridSpan = gridSpacing.ToTwips();
                // Rounds to whole grid steps and builds the result as spacing × steps in the
                // requested unit; for example, 50 pixels at 96 dpi and zoom 1 is 750 twips, or
                // 4.17 steps of 180 twips, which becomes 4 steps or 0.5in.
                dwidth = (int)Math.Round((double)(dwidth / gridSpan)) * gridSpan;
                return Length.Multiply(Length.FromTwips(gridSpan, unit), dwidth / gridSpan);
            }
            return Length.FromTwips(dwidth, unit);
        }

        public Length YToRoundedDesignLength(int designerControlHeight, Length.Unit unit)
        {
            Length gridSpacing = GridSpacingIfSnap;
            // Same grid rounding as XToRoundedDesignLength, using dpiY.
            float ddheight = YToDesignTwips(designerControlHeight);
            if (!gridSpacing.IsUndefined)
            {
                float gridSpan = gridSpacing.ToTwips();
                ddheight = (int)Math.Round((double)(ddheight / gridSpan)) * gridSpan;
                return Length.Multiply(Length.FromTwips(gridSpan, unit), ddheight / gridSpan);
            }
            return Length.FromTwips(ddheight, unit);
        }

        /// <summary>
        /// Scales fallback by the ratio between the original width and the new pixel width
        /// converted to twips at the current zoom; with an original of 1440 twips and a new width
        /// of 2880 twips, increase gives fallback × 2 and otherwise fallback × 0.5.
        /// </summary>
        internal Length CalculateWidth(Length originalWidth, int sizedWidth, Length fallback, bool increase)
        {
            float owvalue = originalWidth.ToTwips();
            float wvalue = XToDesignTwips(sizedWidth);
            if (increase)
            {
                // A zero original width would be a divisor, so fallback is returned unscaled.
                if (ReportDesignHelpers.ApproxEquals(originalWidth, Length.Zero))
                {
                    return fallback;
                }
                return Length.Multiply(fallback, wvalue / owvalue);
            }
            // Tests the pixel count itself, so a zero width returns fallback before the division.
            if (sizedWidth == 0)
            {
                return fallback;
            }
            return Length.Multiply(fallback, owvalue / wvalue);
        }

        internal Length CalculateHeight(Length originalHeight, int sizedHeight, Length fallback, bool increase)
        {
            float ohvalue = originalHeight.ToTwips();
            // Same ratio as CalculateWidth, but both zero checks compare twips exactly.
            float hvalue = YToDesignTwips(sizedHeight);
            if (increase)
            {
                if (ohvalue == 0f)
                {
                    return fallback;
                }
                return Length.Multiply(fallback, hvalue / ohvalue);
            }
            if (hvalue == 0f)
            {
                return fallback;
            }
            return Length.Multiply(fallback, ohvalue / hvalue);
        }

        /// <summary>
        /// Variant in which the new height is already a Length, so there is no pixel conversion and
        /// the zoom plays no part.
        /// </summary>
        internal Length CalculateHeight(Length originalHeight, Length sizedHeight, Length fallback, bool increase)
        {
            float ohvalueTwips = originalHeight.ToTwips();
            float hvalueTwips = sizedHeight.ToTwips();
            if (increase)
            {
                if (ohvalueTwips == 0f)
                {
                    return fallback;
                }
                return Length.Multiply(fallback, hvalueTwips / ohvalueTwips);
            }

            if (hvalueTwips == 0f)
            {
                return fallback;
            }
            return Length.Multiply(fallback, ohvalueTwips / hvalueTwips);
        }
    }
}
