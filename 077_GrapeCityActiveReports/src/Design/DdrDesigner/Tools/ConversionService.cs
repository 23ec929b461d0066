/*
 * Converts between design lengths in twips or Length units, unzoomed screen pixels based on
 * DesignSettings dpiX and dpiY, and zoomed pixels that are also multiplied by ScalingFactor.
 * Instance methods apply the current zoom to each conversion, while the static Unscaled methods
 * use dpi only. Grid snapping reads SnapToGrid and GridSpacing from the ReportDesigner found
 * through the host's root component. ToNearestValue and AdjustedLength do the rounding to whole
 * grid steps. Zoom changes go through ScalingFactor, which clamps the value and raises
 * notifications before and after storing it.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Transforms between component coordinates and design coordinates.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ConversionService
    {
        /// <summary>
        /// Integer copy of the designer's twips-per-inch value, used by XToDesignTwips and the
        /// Unscaled twips methods; the other conversions read ReportDesigner.TwipsPerInch as a
        /// float.
        /// </summary>
        internal const int TwipsPerInch = (int)ReportDesigner.TwipsPerInch;
        /// <summary>
        /// Zoom range kept by the ScalingFactor setter: values outside 0.5 to 4.0 are clamped, not
        /// rejected.
        /// </summary>
        internal const float MinScaling = 0.5f;
        internal const float MaxScaling = 4.0f;
        internal const float DefaultScaling = 1.0f;
        /// <summary>
        /// Zoom step per unit passed to IncrementScale, so IncrementScale(1) adds 0.1 and
        /// IncrementScale(-2) subtracts 0.2.
        /// </summary>
        private const float SingleIncrement = 0.1f;
        private readonly IDesignerHost _host;
        private readonly CoreNotificationService _notificationService;
        /// <summary>
        /// Current zoom; it starts at 1.0, so a new instance converts at plain dpi until the zoom
        /// is changed.
        /// </summary>
        private float _scalingFactor = DefaultScaling;

        internal ConversionService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            // Both lookups use as, so a missing service leaves its field null instead of throwing;
            // only a null provider is rejected above.
            _host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            _notificationService = serviceProvider.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
        }

        /// <summary>
        /// Gets or sets a value used for design scaling.
        /// </summary>
        public float ScalingFactor
        {
            get
            {
                return _scalingFactor;
            }

            set
            {
                // Clamp before comparing, so setting 5 stores 4.0 and setting 0.2 stores 0.5, and
                // the equality test sees the clamped value.
                value = Math.Max(MinScaling, Math.Min(MaxScaling, value));
                // Setting the zoom it already has raises no notifications.
                if (_scalingFactor == value)
                {
                    return;
                }

                // Changing fires while the old factor is still stored and Changed fires after the
                // new one is in place, so handlers can read both values.
                _notificationService.OnScaleChanging(this);
                _scalingFactor = value;
                _notificationService.OnScaleChanged(this);
            }
        }

        internal void IncrementScale(float scale)
        {
            // Goes through the setter, so the sum is clamped and notified; from 3.95,
            // IncrementScale(1) gives 4.05 and 4.0 is stored.
            ScalingFactor += scale * SingleIncrement;
        }

        internal void ResetScale()
        {
            // Resets through the setter, so coming back from another zoom raises both
            // notifications.
            ScalingFactor = DefaultScaling;
        }

        internal int Scale(int units)
        {
            // Math.Round on a double rounds midpoints to even, so at zoom 0.5 Scale(5) gives 2.5
            // and returns 2, while Scale(7) gives 3.5 and returns 4.
            return (int)Math.Round(ScalingFactor * units);
        }

        private float Scale(float units)
        {
            return ScalingFactor * units;
        }

        internal RectangleF Scale(RectangleF rect)
        {
            // Position and size are all multiplied, so the rectangle scales about the origin and
            // not about its own corner.
            return new RectangleF(Scale(rect.Left), Scale(rect.Top), Scale(rect.Width), Scale(rect.Height));
        }

        /// <summary>
        /// Point sizes are multiplied by the zoom only; no dpi factor is applied.
        /// </summary>
        internal float ScaleFontSize(float sizeInPoints)
        {
            return ScalingFactor * sizeInPoints;
        }

        private int ReverseScale(int units)
        {
            // Inverse of Scale(int), but both round: at zoom 0.5, Scale(1) gives 0.5, which rounds
            // to 0, and ReverseScale(0) stays 0.
            return (int)Math.Round(units / ScalingFactor);
        }

        private float ReverseScale(float units)
        {
            // The clamp in ScalingFactor keeps the divisor at 0.5 or more, so this division never
            // uses zero.
            return units / ScalingFactor;
        }

        /// <summary>
        /// Converts a value expressed in scaled control coordinates to drawing surface coordinates.
        /// </summary>
        /// <param name="rect">A scaled Rectangle representing the dimensions of a control.</param>
        /// <returns>A Rectangle representing the dimensions of a control in drawing surface coordinates.</returns>
        public Rectangle ReverseScale(Rectangle rect)
        {
            return new Rectangle(ReverseScale(rect.Left), ReverseScale(rect.Top), ReverseScale(rect.Width), ReverseScale(rect.Height));
        }

        /// <summary>
        /// Converts a value expressed in scaled control coordinates to drawing surface coordinates.
        /// </summary>
        /// <param name="rect">A scaled RectangleF representing the dimensions of a control.</param>
        /// <returns>A RectangleF representing the dimensions of a control in drawing surface coordinates.</returns>
        public RectangleF ReverseScale(RectangleF rect)
        {
            return new RectangleF(ReverseScale(rect.Left), ReverseScale(rect.Top), ReverseScale(rect.Width), ReverseScale(rect.Height));
        }

        internal int HorizontalTwipsToDisplayUnits(float twips)
        {
            // Twips divided by TwipsPerInch give inches, times dpiX give pixels, times
            // ScalingFactor give zoomed pixels. For example, 720 twips at 96 dpi, 1440 twips per
            // inch and zoom 2 gives 96.
            return (int)Math.Round(ScalingFactor * twips * Win.Internal.DesignSettings.dpiX / ReportDesigner.TwipsPerInch);
        }

        internal float HorizontalTwipsToFloatDisplayUnits(float twips)
        {
            // Same chain with no rounding, for drawing that needs sub-pixel positions.
            return ScalingFactor * twips * Win.Internal.DesignSettings.dpiX / ReportDesigner.TwipsPerInch;
        }

        internal int VerticalTwipsToDisplayUnits(float twips)
        {
            // Vertical counterpart; it uses dpiY, which is read separately from dpiX.
            return (int)Math.Round(ScalingFactor * twips * Win.Internal.DesignSettings.dpiY / ReportDesigner.TwipsPerInch);
        }

        internal float VerticalTwipsToFloatDisplayUnits(float twips)
        {
            return ScalingFactor * twips * Win.Internal.DesignSettings.dpiY / ReportDesigner.TwipsPerInch;
        }

        internal int HorizontalLengthToDisplayUnits(Length length)
        {
            // The Length is turned into twips first, so every source unit goes through the same
            // twips-based chain.
            return HorizontalTwipsToDisplayUnits(length.ToTwips());
        }

        internal float HorizontalLengthToFloatDisplayUnits(Length length)
        {
            return HorizontalTwipsToFloatDisplayUnits(length.ToTwips());
        }

        internal float VerticalPixelToTwips(int pixels)
        {
            // Unlike YToDesignTwips this ignores ScalingFactor and treats the pixels as unzoomed.
            return ReportDesigner.TwipsPerInch / Win.Internal.DesignSettings.dpiY * pixels;
        }

        internal int VerticalLengthToDisplayUnits(Length length)
        {
            return VerticalTwipsToDisplayUnits(length.ToTwips());
        }

        internal float VerticalLengthToFloatDisplayUnits(Length length)
        {
            return VerticalTwipsToFloatDisplayUnits(length.ToTwips());
        }

        /// <summary>
        /// ＸからＤｅｓｉｇｎＬｅｎｇｔｈ変換
        /// </summary>
        [Obsolete]
        public Length XToDesignLength(int x, Length.Unit unit)
        {
            // Forwards to the grid-rounding conversion, so results are snapped whenever a grid
            // spacing is in effect.
            return this.XToRoundedDesignLength(x, unit);
        }

        /// <summary>
        /// ＹからＤｅｓｉｇｎＬｅｎｇｔｈ変換
        /// </summary>
        [Obsolete]
        public Length YToDesignLength(int y, Length.Unit unit)
        {
            return this.YToRoundedDesignLength(y, unit);
        }

        internal float XToDesignTwips(int x)
        {
            // Inverse of HorizontalTwipsToFloatDisplayUnits: it divides by both dpi and zoom, with
            // no rounding. At 96 dpi, 1440 twips per inch and zoom 2, x = 96 gives 720 twips.
            return x * TwipsPerInch / (Win.Internal.DesignSettings.dpiX * this.ScalingFactor);
        }

        internal float YToDesignTwips(int y)
        {
            return y * TwipsPerInch / (Win.Internal.DesignSettings.dpiY * this.ScalingFactor);
        }

        internal SizeF ToDesignTwips(Size size)
        {
            return new SizeF(this.XToDesignTwips(size.Width), this.YToDesignTwips(size.Height));
        }

        internal Size ToDisplaySize(Length width, Length height)
        {
            return new Size(this.HorizontalLengthToDisplayUnits(width), this.VerticalLengthToDisplayUnits(height));
        }

        internal Size ToDisplaySize(SizeF twipsSize)
        {
            return new Size(this.HorizontalTwipsToDisplayUnits(twipsSize.Width), this.VerticalTwipsToDisplayUnits(twipsSize.Height));
        }

        internal Point ToDisplayPoint(Length x, Length y)
        {
            return new Point(this.HorizontalLengthToDisplayUnits(x), this.VerticalLengthToDisplayUnits(y));
        }

        /// <summary>
        /// Converts a <see cref="Point"/> struct into a <see cref="DesignPoint"/> structure.
        /// </summary>
        /// <param name="point">The point to convert to a DesignPoint.</param>
        /// <param name="unit">The unit of the design point.</param>
        /// <returns>A <see cref="DesignPoint"/> object using the supplied <paramref name="unit"/> </returns>
        public DesignPoint ToDesignPoint(Point point, Length.Unit unit)
        {
            // The public entry goes through the grid-aware path, so the point is rounded to grid
            // steps when GridSpacingIfSnap gives a defined spacing.
            return DisplayPointToDesignPointWithGridSpacing(point, unit);
        }

        internal DesignPoint DisplayPointToDesignPointWithGridSpacing(Point displayPoint, Length.Unit unit)
        {
            return new DesignPoint(XToRoundedDesignLength(displayPoint.X, unit), YToRoundedDesignLength(displayPoint.Y, unit));
        }

        internal Length DisplayXToDesignX(int x, Length.Unit unit)
        {
            // Zoom is applied but there is no grid rounding, for callers that need the exact
            // design position.
            return Length.FromTwips(this.XToDesignTwips(x), unit);
        }

        internal Length DisplayYToDesignY(int y, Length.Unit unit)
        {
            return Length.FromTwips(this.YToDesignTwips(y), unit);
        }

        /// <summary>
        /// Converts a <see cref="Size"/> struct into a <see cref="DesignSize"/> structure.
        /// </summary>
        /// <param name="size">The <see cref="Size"/>  to convert to a <see cref="DesignSize"/>.</param>
        /// <param name="unit">The unit of the design size.</param>
        /// <returns>A DesignSize using the supplied design unit.</returns>
        public DesignSize ToDesignSize(Size size, Length.Unit unit)
        {
            return DisplaySizeToDesignSizeWithGridSpacing(size, unit);
        }

        internal DesignSize DisplaySizeToDesignSizeWithGridSpacing(Size displaySize, Length.Unit unit)
        {
            // Width takes the horizontal conversion and height the vertical one, each grid-rounded
            // on its own.
            return new DesignSize(XToRoundedDesignLength(displaySize.Width, unit), YToRoundedDesignLength(displaySize.Height, unit));
        }

        /// <summary>
        /// Returns the control's height in display unit coordinates.
        /// </summary>
        public int ToDisplayHeight(Length height)
        {
            return this.VerticalLengthToDisplayUnits(height);
        }

        /// <summary>
        /// Returns the control's width in display unit coordinates.
        /// </summary>
        public int ToDisplayWidth(Length width)
        {
            return this.HorizontalLengthToDisplayUnits(width);
        }

        internal float RoundToHorizontalDisplayUnits(float twips)
        {
            // Snaps a twips value to the nearest whole unzoomed pixel and returns it in twips
            // again. At 96 dpi and 1440 twips per inch one pixel is 15 twips, so 20 becomes 15 and
            // 23 becomes 30.
            return (float)Math.Round(Win.Internal.DesignSettings.dpiX * twips / ReportDesigner.TwipsPerInch) * ReportDesigner.TwipsPerInch / Win.Internal.DesignSettings.dpiX;
        }

        internal float RoundToVerticalDisplayUnits(float twips)
        {
            return (float)Math.Round(Win.Internal.DesignSettings.dpiY * twips / ReportDesigner.TwipsPerInch) * ReportDesigner.TwipsPerInch / Win.Internal.DesignSettings.dpiY;
        }

        /// <summary>
        /// Static and zoom-independent, so it can run without an instance and is not affected by
        /// the current zoom.
        /// </summary>
        internal static int ToDisplayHeightUnscaled(Length length)
        {
            return VerticalLengthToDisplayUnitsUnscaled(length);
        }

        internal static int ToDisplayWidthUnscaled(Length length)
        {
            return HorizontalLengthToDisplayUnitsUnscaled(length);
        }

        private static int HorizontalLengthToDisplayUnitsUnscaled(Length length)
        {
            return HorizontalTwipsToDisplayUnitsUnscaled(length.ToTwips());
        }

        private static int VerticalLengthToDisplayUnitsUnscaled(Length length)
        {
            return VerticalTwipsToDisplayUnitsUnscaled(length.ToTwips());
        }

        private static int HorizontalTwipsToDisplayUnitsUnscaled(float twips)
        {
            return (int)Math.Round(twips * Win.Internal.DesignSettings.dpiX / ReportDesigner.TwipsPerInch);
        }

        private static int VerticalTwipsToDisplayUnitsUnscaled(float twips)
        {
            return (int)Math.Round(twips * Win.Internal.DesignSettings.dpiY / ReportDesigner.TwipsPerInch);
        }

        internal static Length XToDesignLengthUnscaled(int x, Length.Unit unit)
        {
            // Static counterpart of DisplayXToDesignX that leaves out the zoom.
            return Length.FromTwips(XToDesignTwipsUnscaled(x), unit);
        }

        internal static Length YToDesignLengthUnscaled(int y, Length.Unit unit)
        {
            return Length.FromTwips(YToDesignTwipsUnscaled(y), unit);
        }

        internal static float XToDesignTwipsUnscaled(int x)
        {
            return x * TwipsPerInch / Win.Internal.DesignSettings.dpiX;
        }

        internal static float YToDesignTwipsUnscaled(int y)
        {
            return y * TwipsPerInch / Win.Internal.DesignSettings.dpiY;
        }

        internal static DesignSize ToDesignSizeUnscaled(Size size, Length.Unit unit)
        {
            return new DesignSize(XToDesignLengthUnscaled(size.Width, unit), YToDesignLengthUnscaled(size.Height, unit));
        }

        private ReportDesigner ReportDesigner
        {
            get
            {
                // Only a PageReport root yields a designer; any other root component gives null.
                var report = _host.RootComponent as PageReport;
                if (report == null)
                {
                    return null;
                }

                // The designer is looked up for the report's Report object, not for the root
                // component itself.
                return _host.GetDesigner(report.Report) as ReportDesigner;
            }
        }

        private Length GridSpacingIfSnap
        {
            get
            {
                var reportDesigner = ReportDesigner;
                // With snapping off or no designer, Length.Empty is returned instead of the grid
                // spacing.
                if (reportDesigner == null || !(reportDesigner.SnapToGrid))
                {
                    return Length.Empty;
                }

                return reportDesigner.GridSpacing;
            }
        }

        /// <summary>
        /// Returns the designer's default length unit.
        /// </summary>
        public Length.Unit DefaultLengthUnit
        {
            get
            {
                // Fetched from the global service container on each access; without a
                // DesignerCultureService the unit falls back to inches.
                var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
                return cultureService == null ? Length.Unit.Inches : cultureService.DefaultLengthUnit;
            }
        }

        /// <summary>
        /// Grid spacing presets given in inches: the default, the smallest and the largest spacing.
        /// </summary>
        internal static readonly Length DefaultGridSpacing = new Length("0.125in");
        internal static readonly Length MinGridSpacing = new Length("0.025in");
        internal static readonly Length MaxGridSpacing = new Length("2in");

        private static float ToNearestValue(Length value, Length factor)
        {
            return ToNearestValue(value, factor, Math.Round);
        }

        private static float ToNearestValue(Length value, Length factor, Func<double, double> round)
        {
            // Snaps value to a whole multiple of factor in twips using the given rounding; a zero
            // factor returns the value's twips unchanged. For example, a quotient of 2.4 becomes 2
            // steps with Math.Round or 3 with Math.Ceiling, and that step count is multiplied by
            // the factor's twips.
            return factor.ToTwips() == 0 ? value.ToTwips() : (float)round(Length.Divide(value, factor)) * factor.ToTwips();
        }

        private static Length AdjustedLength(Length value, Length factor, bool roundUpIfZero)
        {
            // The snapped twips are stored back in the value's own original unit.
            var twipsValue = Length.FromTwips(roundUpIfZero ? ToNearestValue(value, factor, Math.Ceiling) : ToNearestValue(value, factor), value.OriginalUnit);
            // A snapped length shorter than one grid step is discarded and the unsnapped value is
            // kept, so a short nonzero length that rounds to zero steps stays as it was.
            return twipsValue < factor ? value : twipsValue;
        }

        internal DesignPoint ToGridPoint(Point point)
        {
            return ToGridPoint(point, false);
        }

        /// <summary>
        /// Converts pixels to design units in the default unit first, which already grid-rounds
        /// when a spacing is in effect, and then snaps again in the private overload.
        /// </summary>
        internal DesignPoint ToGridPoint(Point point, bool useGridSpacing)
        {
            var unit = DefaultLengthUnit;
            var displaySizePoint = DisplayPointToDesignPointWithGridSpacing(point, unit);
            return ToGridPoint(displaySizePoint, useGridSpacing);
        }

        private DesignPoint ToGridPoint(DesignPoint point, bool useGridSpacing)
        {
            // Reads ReportDesigner directly, so this path needs a PageReport root that has a
            // ReportDesigner.
            if (!ReportDesigner.SnapToGrid)
            {
                return point;
            }

            var gridSpacing = useGridSpacing || ReportDesigner.SnapToGrid ? ReportDesigner.GridSpacing : Length.Empty;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return point;
            }

            // Each coordinate is rounded to the nearest grid step and kept in its own original
            // unit.
            return new DesignPoint(Length.FromTwips(ToNearestValue(point.Left, gridSpacing), point.Left.OriginalUnit), Length.FromTwips(ToNearestValue(point.Top, gridSpacing), point.Top.OriginalUnit));
        }

        internal DesignPoint AlignToGrid(DesignPoint point)
        {
            // Unlike ToGridPoint, this ignores SnapToGrid and aligns whenever a nonzero spacing is
            // defined.
            var gridSpacing = ReportDesigner.GridSpacing;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return point;
            }

            return new DesignPoint(Length.FromTwips(ToNearestValue(point.Left, gridSpacing), point.Left.OriginalUnit), Length.FromTwips(ToNearestValue(point.Top, gridSpacing), point.Top.OriginalUnit));
        }

        internal DesignSize ToGridSize(Size displaySize)
        {
            // The design size is expressed in the unit from DefaultLengthUnit.
            return ToGridSize(displaySize, DefaultLengthUnit);
        }

        internal DesignSize ToGridSize(Size displaySize, Length.Unit unit)
        {
            return ToGridSize(DisplaySizeToDesignSizeWithGridSpacing(displaySize, unit));
        }

        internal DesignSize ToGridSize(DesignSize size)
        {
            if (!ReportDesigner.SnapToGrid)
            {
                return size;
            }

            var gridSpacing = GridSpacingIfSnap;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return size;
            }

            return ResizeToGrid(size);
        }

        internal DesignSize ResizeToGrid(DesignSize size)
        {
            var gridSpacing = ReportDesigner.GridSpacing;
            if (gridSpacing.IsUndefined || gridSpacing.IsZero)
            {
                return size;
            }

            // Zero dimensions stay zero. Other dimensions round to the nearest grid step through
            // AdjustedLength, which keeps the raw value if rounding would go below one step.
            return new DesignSize(size.Width.IsZero ? size.Width : AdjustedLength(size.Width, gridSpacing, false), size.Height.IsZero ? size.Height : AdjustedLength(size.Height, gridSpacing, false));
        }

        internal Rectangle SnapToGrid(Rectangle displayBounds, bool roundUpIfZero)
        {
            // The local unit holds the grid spacing Length; its OriginalUnit chooses the unit the
            // bounds are converted into.
            var unit = GridSpacingIfSnap;
            if (unit.IsUndefined || unit.IsZero)
            {
                return displayBounds;
            }

            // These conversions go through the grid-rounding path; the location is then snapped
            // again with ToNearestValue in the grid's unit.
            var designBoundsLocation = DisplayPointToDesignPointWithGridSpacing(displayBounds.Location, unit.OriginalUnit);
            var designBoundsSize = DisplaySizeToDesignSizeWithGridSpacing(displayBounds.Size, unit.OriginalUnit);

            // With roundUpIfZero, Math.Ceiling moves the position to the next grid line instead of
            // the nearest one; a quotient of 2.1 gives 3 steps instead of 2.
            var left = roundUpIfZero ? ToNearestValue(designBoundsLocation.Left, unit, Math.Ceiling) : ToNearestValue(designBoundsLocation.Left, unit);
            var top = roundUpIfZero ? ToNearestValue(designBoundsLocation.Top, unit, Math.Ceiling) : ToNearestValue(designBoundsLocation.Top, unit);
            designBoundsLocation = new DesignPoint(Length.FromTwips(left, unit.OriginalUnit), Length.FromTwips(top, unit.OriginalUnit));
            // Sizes are rounded to grid steps, but a size that would fall below one step keeps its
            // raw value.
            designBoundsSize = new DesignSize(AdjustedLength(designBoundsSize.Width, unit, roundUpIfZero), AdjustedLength(designBoundsSize.Height, unit, roundUpIfZero));
            // The snapped design rectangle is turned back into zoomed display pixels, the same
            // space as displayBounds.
            return new Rectangle(ToDisplayPoint(designBoundsLocation.Left, designBoundsLocation.Top), ToDisplaySize(designBoundsSize.Width, designBoundsSize.Height));
        }

        /// <summary>
        /// 幅を移動後のControlの差分より求める。
        /// </summary>
        /// <param name="designerControlWidth">デザイナー上のControlの差分</param>
        /// <param name="unit">単位</param>
        internal Length GetUpdatedWidth(int designerControlWidth, Length.Unit unit)
        {
            // 移動分のControlの差分より求める。
            return this.XToRoundedDesignLength(designerControlWidth, unit);
        }

        /// <summary>
        /// 高さを移動後のControlの差分より求める。
        /// </summary>
        /// <param name="designerControlHeight">デザイナー上のControlの差分</param>
        /// <param name="unit">単位</param>
        internal Length GetUpdatedHeight(int designerControlHeight, Length.Unit unit)
        {
            // 移動分のControlの差分より求める。
            return this.YToRoundedDesignLength(designerControlHeight, unit);
        }

        /// <summary>
        /// 引数で渡された物に最も近く、グリッド間隔で設定されている単位の値に変換する。
        /// </summary>
        /// <param name="value">変換前の単位が設定された値</param>
        /// <returns>グリッド間隔で設定されている単位</returns>
        internal Length AdjustToSnapToGridLength(Length value)
        {
            // Only inches and centimeters are adjusted; a value in any other original unit is
            // returned unchanged.
            var result = value;
            switch (value.OriginalUnit)
            {
                case Length.Unit.Inches:
                    {
                        var valueInInches = value.ToInches();
                        var gridSpacingInInches = GridSpacingIfSnap.ToInches();
                        // Zero and exact grid multiples are left alone; any other value rounds to
                        // the nearest step. For example, 0.3in on a 0.125in grid is 2.4 steps,
                        // which rounds to 2, giving 0.25in.
                        if (valueInInches != 0 && (valueInInches / gridSpacingInInches) != (float)Math.Truncate(valueInInches / gridSpacingInInches))
                        {
                            result = new Length(Math.Round(valueInInches / gridSpacingInInches) * gridSpacingInInches, Length.Unit.Inches);
                        }

                        break;
                    }

                case Length.Unit.Centimeters:
                    {
                        var valueInCentimeters = value.ToCentimeters();
                        var gridSpacingInCentimeters = GridSpacingIfSnap.ToCentimeters();
                        // The centimeter branch skips the adjustment when the spacing is zero in
                        // centimeters.
                        if (gridSpacingInCentimeters != 0L)
                        {
                            if (valueInCentimeters != 0 && (valueInCentimeters / gridSpacingInCentimeters) != (float)Math.Truncate(valueInCentimeters / gridSpacingInCentimeters))
                            {
                                result = new Length(Math.Round(valueInCentimeters / gridSpacingInCentimeters) * gridSpacingInCentimeters, Length.Unit.Centimeters);
                            }
                        }

                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// 表示上の幅を、グリッド間隔に合わせたデザイン上の長さに変換する。
        /// </summary>
        /// <param name="designerControlWidth">コントロールの幅</param>
        /// <param name="unit">単位</param>
        public Length XToRoundedDesignLength(int designerControlWidth, Length.Unit unit)
        {
            // With snapping off or no designer, this is Length.Empty.
            var spacing = this.GridSpacingIfSnap;

            var twips = this.XToDesignTwips(designerControlWidth);
            if (!spacing.IsUndefined)
            {
                var gridSize = spacing.ToTwips();
                // Rounds to a whole number of grid steps: 1000 twips on a 180-twip grid is 5.56
                // steps, which rounds to 6, giving 1080 twips.
                var ret = (int)Math.Round(twips / gridSize) * gridSize;
                // Builds the result as one grid step in the requested unit times the step count,
                // instead of converting the twips total directly.
                return Length.Multiply(Length.FromTwips(gridSize, unit), ret / gridSize);
            }

            // An undefined spacing skips rounding and returns the zoomed pixel distance as it is.
            return Length.FromTwips(twips, unit);
        }

        /// <summary>
        /// 表示上の高さを、グリッド間隔に合わせたデザイン上の長さに変換する。
        /// </summary>
        /// <param name="designerControlHeight">コントロールの高さ</param>
        /// <param name="unit">単位</param>
        public Length YToRoundedDesignLength(int designerControlHeight, Length.Unit unit)
        {
            var spacing = GridSpacingIfSnap;

            // Same rounding as XToRoundedDesignLength, but the pixel conversion uses dpiY.
            var twips = this.YToDesignTwips(designerControlHeight);
            if (!spacing.IsUndefined)
            {
                var gridSize = spacing.ToTwips();
                var ret = (int)Math.Round(twips / gridSize) * gridSize;
                return Length.Multiply(Length.FromTwips(gridSize, unit), ret / gridSize);
            }

            return Length.FromTwips(twips, unit);
        }

        internal Length CalculateWidth(Length before, int scaleAfter, Length width, bool keepAspectRatio)
        {
            // before is converted to twips as the old extent, and the pixel value scaleAfter is
            // converted with zoom as the new extent; width is the length that gets rescaled.
            var widthTwips = before.ToTwips();
            var scaleAfterTwips = this.XToDesignTwips(scaleAfter);

            if (keepAspectRatio)
            {
                // Size is (0,0)
                if (Win.Internal.DesignerHelpers.ApproxEquals(before, Length.Zero))
                {
                    return width;
                }

                // Proportional mode multiplies width by new over old: an old 1440 twips and a new
                // 2880 twips doubles width.
                return Length.Multiply(width, scaleAfterTwips / widthTwips);
            }

            // Non-proportional mode uses the inverse ratio, old over new; a zero pixel input
            // returns width unchanged and skips the division.
            if (scaleAfter == 0)
            {
                return width;
            }

            // For example, an old 1440 twips and a new 2880 twips halves width.
            return Length.Multiply(width, widthTwips / scaleAfterTwips);
        }

        internal Length CalculateHeight(Length before, int scaleAfter, Length height, bool keepAspectRatio)
        {
            var heightTwips = before.ToTwips();
            var scaleAfterTwips = this.YToDesignTwips(scaleAfter);

            // Proportional
            if (keepAspectRatio)
            {
                // Unlike CalculateWidth, this proportional guard tests for an exact zero in twips,
                // not an approximate one.
                if (heightTwips == 0)
                {
                    return height;
                }

                return Length.Multiply(height, scaleAfterTwips / heightTwips);
            }

            // Here the guard tests the converted twips and not the pixel count.
            if (scaleAfterTwips == 0)
            {
                return height;
            }

            return Length.Multiply(height, heightTwips / scaleAfterTwips);
        }

        internal Length CalculateHeight(Length before, Length scaleAfter, Length height, bool keepAspectRatio)
        {
            // This overload takes the new height as a Length, so no pixel conversion or zoom is
            // involved.
            var heightTwips = before.ToTwips();
            var scaleAfterTwips = scaleAfter.ToTwips();

            // Proportional
            if (keepAspectRatio)
            {
                if (heightTwips == 0)
                {
                    return height;
                }

                return Length.Multiply(height, scaleAfterTwips / heightTwips);
            }

            if (scaleAfterTwips == 0)
            {
                return height;
            }

            return Length.Multiply(height, heightTwips / scaleAfterTwips);
        }
    }
}
