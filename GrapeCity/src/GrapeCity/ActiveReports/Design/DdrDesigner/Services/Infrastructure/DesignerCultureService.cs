/*
 * Supplies the designer's default sizes in centimeters or inches. The unit system is fixed at
 * construction, either from the current user's Windows locale or from the caller. Every size
 * property is recomputed on each read from IsMetric. Page sizes first take the paper size
 * catalog's default and fall back to the locale paper code only when that default is not positive.
 * GetDefaultReport fills one of four XML report templates with these values and caller-supplied
 * content. A separate registry maps designer types to preferred component sizes and resolves
 * lookups through type initializers and base types.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    /// <summary>
    /// Provides culture-spesific information for implementing design classes.
    /// </summary>
    public sealed class DesignerCultureService
    {
        /// <summary>
        /// Win32 locale-info identifiers passed to GetLocaleInfo: the first asks for the
        /// measurement system, where "0" means metric, and the second asks for the default paper
        /// size code.
        /// </summary>
        private const int LOCALE_IMEASURE = 13;
        private const uint LOCALE_IPAPERSIZE = 0x100A;
        /// <summary>
        /// Template for Cpl and Master reports: {0} is the report width, {1} and {2} are the page
        /// width and height, {3} is one margin used for all four sides, {4} is the body height, and
        /// {5} is caller content inserted verbatim just before the closing Report tag.
        /// </summary>
        private const string DefaultRdlFormat =
            "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
            "\t<Width>{0}</Width>\r\n" + "\t<PageWidth>{1}</PageWidth>\r\n" + "\t<PageHeight>{2}</PageHeight>\r\n" +
            "\t<LeftMargin>{3}</LeftMargin>\r\n" + "\t<TopMargin>{3}</TopMargin>\r\n" +
            "\t<RightMargin>{3}</RightMargin>\r\n" + "\t<BottomMargin>{3}</BottomMargin>\r\n" + "\t<Body>\r\n" +
            "\t\t<Height>{4}</Height>\r\n" + "\t</Body>\r\n" + "{5}" + "</Report>";

        /// <summary>
        /// Fixed-page template: {0} is both the report width and the page width, and {1} is both
        /// the page height and the body height, so the body fills exactly one page; {2} is the
        /// shared margin and {3} the appended content. The body holds a single FixedPage with one
        /// empty page.
        /// </summary>
        private const string DefaultFplFormat =
            "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
            "\t<Width>{0}</Width>\r\n" + "\t<PageWidth>{0}</PageWidth>\r\n" + "\t<PageHeight>{1}</PageHeight>\r\n" +
            "\t<LeftMargin>{2}</LeftMargin>\r\n" + "\t<TopMargin>{2}</TopMargin>\r\n" +
            "\t<RightMargin>{2}</RightMargin>\r\n" + "\t<BottomMargin>{2}</BottomMargin>\r\n" + "\t<Body>\r\n" +
            "\t\t<Height>{1}</Height>\r\n" +
            "\t\t<ReportItems><FixedPage Name=\"FixedPage1\"><Pages><Page>\r\n" +
            "\t\t</Page></Pages></FixedPage></ReportItems>\r\n" + "\t</Body>\r\n" + "{3}" + "</Report>";


        internal string DefaultMultiSectionSectionName =
            ToolboxResources.ResourceManager.GetString("ReportSection");

        /// <summary>
        /// Same placeholders as the Cpl template, but wrapped in one ReportSection named by the
        /// ReportSection resource string followed by "1", with page size and margins inside a Page
        /// element. This is an instance field rather than a constant because it concatenates a
        /// resource string read at construction.
        /// </summary>
        private string DefaultRdlMultiSectionFormat =
            "<Report xmlns=\"http://cdn.grapecity.com/ActiveReports/reporting/2022/01/reportdefinition\">\r\n" +
            "\t<ReportSections>\r\n" +
            "\t<ReportSection Name=\"" + ToolboxResources.ResourceManager.GetString("ReportSection") + "1\">\r\n" +
            "\t<Width>{0}</Width>\r\n" +
            "\t<Page>\r\n" +
            "\t<PageWidth>{1}</PageWidth>\r\n" + "\t<PageHeight>{2}</PageHeight>\r\n" +
            "\t<LeftMargin>{3}</LeftMargin>\r\n" + "\t<TopMargin>{3}</TopMargin>\r\n" +
            "\t<RightMargin>{3}</RightMargin>\r\n" + "\t<BottomMargin>{3}</BottomMargin>\r\n" + "\t</Page>\r\n" +
            "\t<Body>\r\n" + "\t<Height>{4}</Height>\r\n" + "\t</Body>\r\n" + "\t</ReportSection>\r\n" +
            "\t</ReportSections>\r\n" + "{5}" + "</Report>";

        internal string DefaultDashboardSectionName = ToolboxResources.ResourceManager.GetString("DashboardSection");

        /// <summary>
        /// Dashboard template with only three placeholders: {0} is the section width, {1} the body
        /// height and {2} the content. It has no Page element, so no page size or margins are
        /// written. The section name is the DashboardSection resource string plus "1".
        /// </summary>
        private string DefaultRdlDashboardFormat =
            "<Report xmlns=\"http://cdn.grapecity.com/ActiveReports/reporting/2022/01/reportdefinition\">\r\n" +
            "\t<ReportSections>\r\n" +
            "\t<ReportSection Name=\"" + ToolboxResources.ResourceManager.GetString("DashboardSection") + "1\">\r\n" +
            "\t<Width>{0}</Width>\r\n" +
            "\t<Body>\r\n" + "\t<Height>{1}</Height>\r\n" + "\t</Body>\r\n" + "\t</ReportSection>\r\n" +
            "\t</ReportSections>\r\n" + "{2}" + "</Report>";

        /// <summary>
        /// Source of GridUIMinCellSize, which converts this frame size into the active unit.
        /// </summary>
        private static readonly Size GridBoundaryHitTestSize = ControlBodyGlyph.ThinSelectionFrameSize;
        private static readonly Type DefaultDesignerType = typeof(ReportItemDesigner);
        /// <summary>
        /// Preferred sizes keyed by designer type. The first registration for a type wins, and
        /// lookups fall back through base types.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Type, DesignSize> _preferableSizes =
            new System.Collections.Generic.Dictionary<Type, DesignSize>();

        /// <summary>
        /// IsMetric is fixed here for the life of the instance, because its setter is private and
        /// only the two constructors assign it.
        /// </summary>
        internal DesignerCultureService()
        {
            IsMetric = IsMetricSystem();
        }

        /// <summary>
        /// Lets the caller force centimeters (true) or inches (false) regardless of the user's
        /// locale.
        /// </summary>
        internal DesignerCultureService(bool isMetric)
        {
            IsMetric = isMetric;
        }

        private static bool IsMetricSystem()
        {
            var lcid = NativeMethods.GetUserDefaultLCID();
            var data = new StringBuilder(10);
            // GetLocaleInfo returns 0 on failure, and the .NET region info decides instead.
            if (NativeMethods.GetLocaleInfo(lcid, LOCALE_IMEASURE, data, data.Capacity) == 0)
                return RegionInfo.CurrentRegion.IsMetric; // probably a custom locale
            // Only the exact text "0" counts as metric; any other answer from the locale is
            // treated as non-metric.
            return data.ToString() == "0";
        }

        /// <summary>
        /// Paper size code from the user's locale, defaulting to 1 (letter) when the call fails or
        /// the text is not a number.
        /// </summary>
        private static int LocalePaperSize
        {
            get
            {
                var lcid = NativeMethods.GetUserDefaultLCID();
                var data = new StringBuilder(10);
                // The returned length counts the terminating null character, so length - 1 is the
                // number of digits; an A4 locale returns 2 and the text "9", which parses to 9.
                var length = NativeMethods.GetLocaleInfo(lcid, LOCALE_IPAPERSIZE, data, data.Capacity);
                int paperSize = 1;
                // A failed TryParse sets paperSize to 0, so it is put back to 1. When length is 0,
                // the parse is skipped and the initial 1 stays.
                if (length > 0 && !int.TryParse(data.ToString().Substring(0, length - 1), out paperSize))
                    paperSize = 1;
                return paperSize;
            }
        }

        /// <summary>
        /// Specifies how to use measurement units (inch or cm) for item properties and metrics.
        /// </summary>
        public bool IsMetric { get; private set; }

        /// <summary>
        /// Gets the default width of a report.
        /// </summary>
        internal string DefaultReportWidth
        {
            // The report width and body height strings fill placeholders {0} and {4} of the Cpl
            // and multi-section templates, and {0} and {1} of the dashboard template.
            get { return !IsMetric ? "6.5in" : "16cm"; }
        }

        /// <summary>
        /// Gets the default height of a report.
        /// </summary>
        internal string DefaultReportHeight
        {
            get { return !IsMetric ? "2in" : "5cm"; }
        }

        /// <summary>
        /// Gets the default width of a fpl report
        /// </summary>
        internal string DefaultFplReportWidth
        {
            // Fixed-page width and height come from PageDefaultWidth and PageDefaultHeight,
            // formatted through Length.ToString. They therefore follow the paper catalog or the
            // locale paper code, not IsMetric alone.
            get { return PageDefaultWidth.ToString(); }
        }

        /// <summary>
        /// Gets the default height of a fpl report
        /// </summary>
        internal string DefaultFplReportHeight
        {
            get { return PageDefaultHeight.ToString(); }
        }

        /// <summary>
        /// Gets the default report file content of the specified type.
        /// </summary>
        /// <param name="reportType">Specifies the desired report type.</param>
        /// <returns>The default report file content of the specified type.</returns>
        internal string GetDefaultReport(ReportType reportType, string content)
        {
            // Each call formats a fresh string, so a changed paper catalog default is picked up on
            // the next call. For example, with IsMetric false and the letter fallback, the Cpl
            // template receives 6.5in, 8.5in, 11in, 1in and 2in.
            switch (reportType)
            {
                case ReportType.Cpl:
                case ReportType.Master:
                return string.Format(DefaultRdlFormat, DefaultReportWidth, DefaultFplReportWidth, DefaultFplReportHeight, FplMarginDefault, DefaultReportHeight, content);
                case ReportType.Fpl:
                // Fixed-page reports take no separate report-width string; the page width fills
                // the Width element too.
                return string.Format(DefaultFplFormat, DefaultFplReportWidth, DefaultFplReportHeight, FplMarginDefault, content);
                case ReportType.CplMultiSection:
                return string.Format(DefaultRdlMultiSectionFormat, DefaultReportWidth, DefaultFplReportWidth, DefaultFplReportHeight, FplMarginDefault, DefaultReportHeight, content);
                case ReportType.CplDashboard:
                // Dashboards use the item-style report width and height rather than the page size.
                return string.Format(DefaultRdlDashboardFormat, DefaultReportWidth, DefaultReportHeight, content);
                default:
                // Any other ReportType value is rejected with an ArgumentOutOfRangeException that
                // names the parameter and carries the value.
                throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        /// <summary>
        /// Margin written to all four sides in every template that has margins.
        /// </summary>
        internal Length FplMarginDefault
        {
            get { return new Length(IsMetric ? "2.5cm" : "1in"); }
        }

        internal Length MapDefaultWidth
        {
            get { return new Length(IsMetric ? "15cm" : "6in"); }
        }

        internal Length MapDefaultHeight
        {
            get { return new Length(IsMetric ? "10cm" : "4in"); }
        }

        /// <summary>
        /// Imperial defaults are built from twips at 1440 per inch, so 1440f gives 1in and 360f a
        /// quarter inch. Metric defaults are rounded centimeter strings, not exact conversions:
        /// 2.5cm here against 1in, which is 2.54cm.
        /// </summary>
        internal Length TextboxDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("2.5cm")
                    : Length.FromTwips(1440f, Length.Unit.Inches);
            }
        }

        internal Length TextboxDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length ReportItemDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("2.5cm")
                    : Length.FromTwips(1440f, Length.Unit.Inches);
            }
        }

        internal Length ReportItemDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("2.5cm")
                    : Length.FromTwips(1440f, Length.Unit.Inches);
            }
        }

        /// <summary>
        /// Unlike the other sizes, both modes use the same 4500 twips, and only the unit of the
        /// resulting Length changes.
        /// </summary>
        internal Length SvgImageDefaultWidth
        {
            get { return Length.FromTwips(4500f, IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches); }
        }

        internal Length SvgImageDefaultHeight
        {
            get { return Length.FromTwips(2250f, IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches); }
        }

        internal Length FormattedTextDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        internal Length FormattedTextDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }

        internal Length ChartDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("7.5cm")
                    : Length.FromTwips(4320f, Length.Unit.Inches);
            }
        }

        internal Length ChartDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("7.5cm")
                    : Length.FromTwips(4320f, Length.Unit.Inches);
            }
        }

        /// <summary>
        /// The metric width of 10cm is wider than the imperial 4320 twips (3in), so this width
        /// differs noticeably between the two modes.
        /// </summary>
        internal Length DvChartDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("10cm")
                    : Length.FromTwips(4320f, Length.Unit.Inches);
            }
        }

        internal Length DvChartDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("7.5cm")
                    : Length.FromTwips(4320f, Length.Unit.Inches);
            }
        }

        internal Length BandedListHeaderFooterDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length BandedListDetailDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }
        internal Length BandedListDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        internal Length BandedListDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("3cm")
                    : Length.FromTwips(1440f, Length.Unit.Inches);
            }
        }

        internal Length MatrixDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }

        internal Length MatrixDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        internal Length MatrixCellDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length MatrixCellDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("2.5cm")
                    : Length.FromTwips(1440f, Length.Unit.Inches);
            }
        }

        /// <summary>
        /// Zero expressed in the active unit; the barcode quiet-zone defaults and MarginDefault
        /// below return this value.
        /// </summary>
        internal Length ZeroLength
        {
            get
            {
                return new Length(IsMetric ? "0cm" : "0in");
            }
        }

        internal Length ColumnSpacingDefault
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }

        /// <summary>
        /// Uses the paper size catalog's default height when it is positive in twips. Only
        /// otherwise does the locale paper code pick a height, and any code other than 5, 8 and 9
        /// gets the letter height.
        /// </summary>
        internal Length PageDefaultHeight
        {
            get
            {
                var defaultSize = GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeCatalog.DefaultPaperSize.Height;
                if (defaultSize.ToTwips() > 0) return defaultSize;
                switch (LocalePaperSize)
                {
                    case 5: // DMPAPER_LEGAL = 5,
                        return new Length(IsMetric ? "35.6cm" : "14in");
                    case 8: // DMPAPER_A3 = 8, 297x420
                        return new Length(IsMetric ? "42cm" : "16.5in");
                    case 9: // DMPAPER_A4 = 9, 210x297 mm, 8.27x11.69 in
                        return new Length(IsMetric ? "29.7cm" : "11.7in");
                    default: // DMPAPER_LETTER = 1
                        return new Length(IsMetric ? "27.94cm" : "11in");
                }
            }
        }

        /// <summary>
        /// Width mirrors PageDefaultHeight: the catalog value wins when positive, then the locale
        /// code decides. With IsMetric true and code 9, the page becomes 21cm by 29.7cm.
        /// </summary>
        internal Length PageDefaultWidth
        {
            get
            {
                var defaultSize = GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeCatalog.DefaultPaperSize.Width;
                if (defaultSize.ToTwips() > 0) return defaultSize;
                switch (LocalePaperSize)
                {
                    case 5: // DMPAPER_LEGAL = 5,
                        return new Length(IsMetric ? "21.6cm" : "8.5in");
                    case 8: // DMPAPER_A3 = 8, 297x420
                        return new Length(IsMetric ? "29.7cm" : "11.7in");
                    case 9: // DMPAPER_A4 = 9, 210x297 mm, 8.27x11.69 in
                        return new Length(IsMetric ? "21cm" : "8.3in");
                    default: // DMPAPER_LETTER = 1
                        return new Length(IsMetric ? "21.59cm" : "8.5in");
                }
            }
        }

        /// <summary>
        /// Grid spacing is 0.2cm when metric, or 180 twips (an eighth of an inch) otherwise.
        /// </summary>
        internal Length GridSpacingDefault
        {
            get
            {
                return IsMetric
                    ? new Length("0.2cm")
                    : Length.FromTwips(180f, Length.Unit.Inches);
            }
        }

        internal Length PageHeaderDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length PageFooterDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length TablixDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        internal Length TablixDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }

        internal Length TablixRowDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length TableDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        internal Length TableDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("2.25cm")
                    : Length.FromTwips(1080f, Length.Unit.Inches);
            }
        }

        internal Length TableRowDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        internal Length BarcodeQuietZoneDefault
        {
            get
            {
                return ZeroLength;
            }
        }

        internal Length BarcodeQuietZoneTopDefault
        {
            get
            {
                return ZeroLength;
            }
        }

        internal Length BarcodeQuietZoneBottomDefault
        {
            get
            {
                return ZeroLength;
            }
        }

        internal Length MarginDefault
        {
            get
            {
                return ZeroLength;
            }
        }

        /// <summary>
        /// The thin selection frame size, converted without scaling into DefaultLengthUnit.
        /// </summary>
        internal DesignSize GridUIMinCellSize
        {
            get
            {
                return ConversionService.ToDesignSizeUnscaled(GridBoundaryHitTestSize, DefaultLengthUnit);
            }
        }

        /// <summary>
        /// Unit for conversions such as GridUIMinCellSize: centimeters when metric, inches
        /// otherwise.
        /// </summary>
        internal Length.Unit DefaultLengthUnit
        {
            get
            {
                return IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches;
            }
        }

        /// <summary>
        /// A second registration for the same type is ignored, so the first size stays in place.
        /// </summary>
        public void AddPreferableComponentSize(Type itemDesignerType, DesignSize size)
        {
            if(_preferableSizes.ContainsKey(itemDesignerType))
                return;

            _preferableSizes.Add(itemDesignerType, size);
        }

        /// <summary>
        /// Resolves a size by walking up the designer's type hierarchy. Reaching a null type, such
        /// as the base of object, returns DesignSize.Empty.
        /// </summary>
        public DesignSize GetPreferableComponentSize(Type itemDesignerType)
        {
            if (itemDesignerType == null)
                return DesignSize.Empty;

            DesignSize size;
            if (_preferableSizes.TryGetValue(itemDesignerType, out size))
                return size;

            // With no entry yet, the type's static constructor is invoked through reflection, so
            // any registration made there can take effect, and the lookup is tried again.
            if (itemDesignerType.TypeInitializer != null)
            {
                itemDesignerType.TypeInitializer.Invoke(null, null);

                if (_preferableSizes.TryGetValue(itemDesignerType, out size))
                    return size;
            }
            // Recurses to the base type, so a designer derived from one with a registered size
            // gets the base's size.
            return GetPreferableComponentSize(itemDesignerType.BaseType);
        }


        public Length BulletChartDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        public Length BulletChartDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("1.5cm")
                    : Length.FromTwips(720f, Length.Unit.Inches);
            }
        }

        public Length SparklineChartDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("5cm")
                    : Length.FromTwips(2880f, Length.Unit.Inches);
            }
        }

        public Length SparklineChartDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("0.75cm")
                    : Length.FromTwips(360f, Length.Unit.Inches);
            }
        }

        /// <summary>
        /// 14cm by 10cm when metric, or 7920 by 5760 twips (5.5in by 4in) otherwise.
        /// </summary>
        public Length CalendarDefaultWidth
        {
            get
            {
                return IsMetric
                    ? new Length("14cm")
                    : Length.FromTwips(7920f, Length.Unit.Inches);
            }
        }

        public Length CalendarDefaultHeight
        {
            get
            {
                return IsMetric
                    ? new Length("10cm")
                    : Length.FromTwips(5760f, Length.Unit.Inches);
            }
        }
    }
}
