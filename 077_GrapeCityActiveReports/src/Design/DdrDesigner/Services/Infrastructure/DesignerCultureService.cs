/*
 * Builds the designer's unit-dependent defaults: sizes for new report items, page and margin
 * sizes, and the starting definition markup for each report type, all switched by a single
 * IsMetric flag. That flag is set once at construction, from the user's Windows locale or from the
 * caller. Page sizes come first from PaperSizeService and fall back to the locale paper size when
 * it reports no usable size. GetDefaultReportStructure builds the custom-properties block and then
 * fills one of four format templates. A per-instance map of preferred item sizes, keyed by
 * designer type, is filled through AddPreferableComponentSize and read with inheritance fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    /// <summary>
    /// Every Length property below re-reads IsMetric on each call, so none of the returned values
    /// are cached.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DesignerCultureService
    {
        #region Constants
        /// <summary>
        /// Feeds GridUIMinCellSize, so grid cells in the designer are never smaller than the thin
        /// selection frame's hit-test area.
        /// </summary>
        private static readonly Size GridBoundaryHitTestSize = ControlBodyGlyph.ThinSelectionFrameSize;
        private const int LOCALE_IMEASURE = 13;
        private const int LOCALE_IPAPERSIZE = 0x100A;
        /// <summary>
        /// Placeholders: {0} body width, {1} and {2} page width and height, {3} used for all four
        /// margins, {4} body height, {5} the custom-properties block or an empty string.
        /// </summary>
        private const string DefaultRdlFormat =
"<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
"	<Width>{0}</Width>\r\n" +
"	<PageWidth>{1}</PageWidth>\r\n" +
"	<PageHeight>{2}</PageHeight>\r\n" +
"	<LeftMargin>{3}</LeftMargin>\r\n" +
"	<TopMargin>{3}</TopMargin>\r\n" +
"	<RightMargin>{3}</RightMargin>\r\n" +
"	<BottomMargin>{3}</BottomMargin>\r\n" +
"	<Body>\r\n" +
"		<Height>{4}</Height>\r\n" +
"	</Body>\r\n" +
"{5}" +
"</Report>";
        /// <summary>
        /// Unlike the RDL template, {0} fills both Width and PageWidth and {1} fills both
        /// PageHeight and body Height. {2} sets every margin and {3} is the report-level
        /// custom-properties block. {4} and {5} become a name/value property on the single fixed
        /// page.
        /// </summary>
        private const string DefaultFplFormat =
"<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition\">\r\n" +
"	<Width>{0}</Width>\r\n" +
"	<PageWidth>{0}</PageWidth>\r\n" +
"	<PageHeight>{1}</PageHeight>\r\n" +
"	<LeftMargin>{2}</LeftMargin>\r\n" +
"	<TopMargin>{2}</TopMargin>\r\n" +
"	<RightMargin>{2}</RightMargin>\r\n" +
"	<BottomMargin>{2}</BottomMargin>\r\n" +
"	<Body>\r\n" +
"		<Height>{1}</Height>\r\n" +
"		<ReportItems><FixedPage Name=\"FixedPage1\"><Pages><Page>\r\n" +
"	<CustomProperties>\r\n" +
"		<CustomProperty>\r\n" +
"			<Name>{4}</Name>\r\n" +
"			<Value>{5}</Value>\r\n" +
"		</CustomProperty>\r\n" +
"	</CustomProperties>\r\n" +
"		</Page></Pages></FixedPage></ReportItems>\r\n" +
"	</Body>\r\n" +
"{3}" +
"</Report>";

        /// <summary>
        /// These templates are instance fields rather than constants because they concatenate
        /// ToolboxResources strings, which C# does not allow in a const.
        /// </summary>
        internal string DefaultMultiSectionSectionName = ToolboxResources.ReportSection;
        /// <summary>
        /// Same placeholders as DefaultRdlFormat, with {5} placed at report level and {6}/{7} as a
        /// name/value property inside the single section named with the resource string plus "1".
        /// </summary>
        private string DefaultRdlMultiSectionFormat =
"<Report xmlns=\"http://cdn.grapecity.com/ActiveReports/reporting/2022/01/reportdefinition\">\r\n" +
"	<ReportSections>\r\n" +
"	<ReportSection Name=\"" + ToolboxResources.ReportSection + "1\">\r\n" +
"	<Width>{0}</Width>\r\n" +
"	<Page>\r\n" +
"	<PageWidth>{1}</PageWidth>\r\n" +
"	<PageHeight>{2}</PageHeight>\r\n" +
"	<LeftMargin>{3}</LeftMargin>\r\n" +
"	<TopMargin>{3}</TopMargin>\r\n" +
"	<RightMargin>{3}</RightMargin>\r\n" +
"	<BottomMargin>{3}</BottomMargin>\r\n" +
"	</Page>\r\n" +
"	<Body>\r\n" +
"	<Height>{4}</Height>\r\n" +
"	</Body>\r\n" +
"	<CustomProperties>\r\n" +
"		<CustomProperty>\r\n" +
"			<Name>{6}</Name>\r\n" +
"			<Value>{7}</Value>\r\n" +
"		</CustomProperty>\r\n" +
"	</CustomProperties>\r\n" +
"	</ReportSection>\r\n" +
"	</ReportSections>\r\n" +
"{5}" +
"</Report>";

        internal string DefaultDashboardSectionName = ToolboxResources.DashboardSection;
        /// <summary>
        /// {0} section width, {1} body height, {2} custom-properties block; the template has no
        /// page or margin elements.
        /// </summary>
        private string DefaultRdlDashboardFormat =
"<Report xmlns=\"http://cdn.grapecity.com/ActiveReports/reporting/2022/01/reportdefinition\">\r\n" +
"	<ReportSections>\r\n" +
"	<ReportSection Name=\"" + ToolboxResources.DashboardSection + "1\">\r\n" +
"	<Width>{0}</Width>\r\n" +
"	<Body>\r\n" +
"	<Height>{1}</Height>\r\n" +
"	</Body>\r\n" +
"	</ReportSection>\r\n" +
"	</ReportSections>\r\n" +
"{2}" +
"</Report>";

        #endregion Constants

        /// <summary>
        /// The runtime runs this once before the first instance is built, so the ToolboxResources
        /// reads in the instance field initializers happen after the injection.
        /// </summary>
        static DesignerCultureService()
        {
            EmbeddedResourceManager.InjectTo(typeof(ToolboxResources));
        }

        /// <summary>
        /// Takes the unit system from the current user's locale.
        /// </summary>
        internal DesignerCultureService()
        {
            IsMetric = IsMetricSystem();
        }

        /// <summary>
        /// Lets a caller force the unit system instead of reading the locale.
        /// </summary>
        internal DesignerCultureService(bool isMetric)
        {
            IsMetric = isMetric;
        }

        private static bool IsMetricSystem()
        {
            var sb = new StringBuilder(10);
            // A zero return means the query failed (off Windows there is no kernel32 to ask), so the region's own
            // IsMetric is used instead. Otherwise LOCALE_IMEASURE gives "0" for metric and "1" for US units.
            return GetLocaleInfo(LOCALE_IMEASURE, sb) == 0 ? RegionInfo.CurrentRegion.IsMetric : sb.ToString() == "0";
        }

        /// <summary>
        /// Returns the Win32 character count, including the terminating null, or 0 when the call
        /// fails or the native entry point or library is missing; callers treat 0 as "no answer".
        /// </summary>
        private static int GetLocaleInfo(int type, StringBuilder sb)
        {
            try { return NativeMethods.GetLocaleInfo(NativeMethods.GetUserDefaultLCID(), type, sb, sb.Capacity); }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException) { return 0; }
        }

        /// <summary>
        /// Body width for new CPL, master, multi-section and dashboard reports; the page itself is
        /// sized by PageDefaultWidth.
        /// </summary>
        internal string DefaultReportWidth { get { return IsMetric ? "16cm" : "6.5in"; } }

        internal string DefaultReportHeight { get { return IsMetric ? "5cm" : "2in"; } }

        internal string DefaultFplReportWidth => PageDefaultWidth.ToString();

        internal string DefaultFplReportHeight => PageDefaultHeight.ToString();

        /// <summary>
        /// Builds at most three properties in fixed order: IsMaster, ViewerType, MasterReport. For
        /// example, ReportType.Cpl with a null masterReport yields an empty string.
        /// ReportType.Master with no master name yields a block holding only IsMaster=True.
        /// </summary>
        internal string GetCustomProperties(ReportType reportType, string masterReport)
        {
            string customProperties = "	<CustomProperties>\r\n";
            if (reportType == ReportType.Master)
                customProperties += "		<CustomProperty>\r\n			<Name>IsMaster</Name>\r\n			<Value>True</Value>\r\n		</CustomProperty>\r\n";
            if (reportType == ReportType.CplDashboard)
                customProperties += "		<CustomProperty>\r\n			<Name>ViewerType</Name>\r\n			<Value>Dashboard</Value>\r\n		</CustomProperty>\r\n";
            // The name is inserted as given, without escaping.
            if (!string.IsNullOrEmpty(masterReport))
                customProperties += "		<CustomProperty>\r\n			<Name>MasterReport</Name>\r\n" +
                                    "			<Value>" + masterReport + "</Value>\r\n		</CustomProperty>\r\n";
            customProperties += "	</CustomProperties>\r\n";
            // Remove the custom properties if there are no items in it
            return customProperties.Contains("<CustomProperty>") ? customProperties : string.Empty;
        }

        /// <summary>
        /// Maps the default paper size's name to a paper kind and returns the enum name, which ends
        /// up as a custom property value in FPL and multi-section templates.
        /// </summary>
        private string GetPaperKind()
        {
            GrapeCity.ActiveReports.Printing.PaperKind paperKind = PaperSizeResolver.GetPaperKind(PaperSizeService.DefaultPaperSize.Name);
            string pk = paperKind.ToString();

            // custom paperkind is incorrectly mapped to the empty string.
            if (string.IsNullOrWhiteSpace(pk)) pk = PaperKind.Custom.ToString();
            return pk;
        }

        /// <summary>
        /// Cpl and Master share one template and differ only in the customProperties passed in. FPL
        /// pages use the full page size as the body size. Any other ReportType throws
        /// ArgumentOutOfRangeException. For example, with metric units and no paper size from
        /// PaperSizeService on an A4 locale, the Cpl result has Width 16cm, a 21cm by 29.7cm page,
        /// 2.5cm margins and a body height of 5cm.
        /// </summary>
        internal string GetDefaultReport(ReportType reportType, string customProperties)
        {
            string paperKind = GetPaperKind();

            switch (reportType)
            {
                case ReportType.Cpl:
                case ReportType.Master:
                    return string.Format(DefaultRdlFormat, DefaultReportWidth, DefaultFplReportWidth,
                        DefaultFplReportHeight,  FplMarginDefault, DefaultReportHeight, customProperties);
                // Arguments are ordered to match DefaultFplFormat, whose {3} is the
                // custom-properties block and {4}/{5} the paper-kind pair.
                case ReportType.Fpl:
                    return string.Format(DefaultFplFormat, DefaultFplReportWidth, DefaultFplReportHeight,
                        FplMarginDefault, customProperties, ReportDefaults.PaperKindKey, paperKind);
                // Eight arguments: {5} is the report-level block and {6}/{7} the section's
                // paper-kind property.
                case ReportType.CplMultiSection:
                    return string.Format(DefaultRdlMultiSectionFormat, DefaultReportWidth, DefaultFplReportWidth,
                        DefaultFplReportHeight, FplMarginDefault, DefaultReportHeight, customProperties,
                        ReportDefaults.PaperKindKey, paperKind);
                // Only width, height and custom properties apply, since the dashboard template has
                // no page settings.
                case ReportType.CplDashboard:
                    return string.Format(DefaultRdlDashboardFormat, DefaultReportWidth, DefaultReportHeight, customProperties);
                default:
                    throw new ArgumentOutOfRangeException("reportType", reportType, null);
            }
        }

        /// <summary>
        /// Entry point that chains GetCustomProperties into GetDefaultReport, so the report type
        /// decides both the template and the properties.
        /// </summary>
        internal string GetDefaultReportStructure(ReportType reportType, string masterName)
        {
            string customProperties = GetCustomProperties(reportType, masterName);
            return GetDefaultReport(reportType, customProperties);
        }

        /// <summary>
        /// Applies to every default report template, not only FPL; MarginDefault below is a
        /// separate zero value.
        /// </summary>
        internal Length FplMarginDefault { get { return (Length)(IsMetric ? "2.5cm" : "1in"); } }

        internal Length MapDefaultWidth { get { return new Length(IsMetric ? "15cm" : "6in"); } }

        internal Length MapDefaultHeight { get { return new Length(IsMetric ? "10cm" : "4in"); } }

        /// <summary>
        /// 1440 twips is one inch, so the non-metric value is 1in against 2.5cm metric; the other
        /// twip counts read the same way, for example 360 is 0.25in and 720 is 0.5in.
        /// </summary>
        internal Length TextboxDefaultWidth { get { return IsMetric ? new Length("2.5cm") : Length.FromTwips(1440, Length.Unit.Inches); } }

        internal Length TextboxDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length ReportItemDefaultWidth { get { return IsMetric ? new Length("2.5cm") : Length.FromTwips(1440, Length.Unit.Inches); } }

        internal Length ReportItemDefaultHeight { get { return IsMetric ? new Length("2.5cm") : Length.FromTwips(1440, Length.Unit.Inches); } }

        /// <summary>
        /// Both branches pass 4500 twips (3.125in); the two settings differ only in the unit
        /// argument.
        /// </summary>
        internal Length SvgImageDefaultWidth { get { return Length.FromTwips(IsMetric ? 4500 : 4500, IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches); } }

        internal Length SvgImageDefaultHeight { get { return Length.FromTwips(IsMetric ? 2250 : 2250, IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches); } }

        internal Length FormattedTextDefaultWidth { get { return IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches); } }

        internal Length FormattedTextDefaultHeight { get { return IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches); } }

        internal Length ChartDefaultWidth { get { return IsMetric ? new Length("7.5cm") : Length.FromTwips(4320, Length.Unit.Inches); } }

        internal Length ChartDefaultHeight { get { return IsMetric ? new Length("7.5cm") : Length.FromTwips(4320, Length.Unit.Inches); } }

        internal Length DvChartDefaultWidth { get { return IsMetric ? new Length("10cm") : Length.FromTwips(4320, Length.Unit.Inches); } }

        internal Length DvChartDefaultHeight { get { return IsMetric ? new Length("7.5cm") : Length.FromTwips(4320, Length.Unit.Inches); } }

        internal Length BandedListHeaderFooterDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length BandedListDetailDefaultHeight { get { return IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches); } }

        internal Length BandedListDefaultWidth { get { return IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches); } }

        internal Length BandedListDefaultHeight { get { return IsMetric ? new Length("3cm") : Length.FromTwips(1440, Length.Unit.Inches); } }

        internal Length MatrixDefaultHeight { get { return IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches); } }

        internal Length MatrixDefaultWidth { get { return IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches); } }

        internal Length MatrixCellDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length MatrixCellDefaultWidth { get { return IsMetric ? new Length("2.5cm") : Length.FromTwips(1440, Length.Unit.Inches); } }

        /// <summary>
        /// Shared by the barcode quiet-zone defaults and MarginDefault, so all of them are zero in
        /// the current unit.
        /// </summary>
        internal Length ZeroLength { get { return new Length(IsMetric ? "0cm" : "0in"); } }

        internal Length ColumnSpacingDefault { get { return IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches); } }

        /// <summary>
        /// PaperSizeService wins whenever it reports a positive height in twips. Otherwise the
        /// Windows locale paper code decides.
        /// </summary>
        internal Length PageDefaultHeight
        {
            get
            {
                var paperSize = PaperSizeService.DefaultPaperSize.Height;
                if (paperSize.ToTwips() > 0)
                    return paperSize;
                // Codes other than Legal, A3 and A4, including the fallback 1 from
                // LocalePaperSize, give the letter height of 11in or 27.94cm.
                switch (LocalePaperSize)
                {
                    case (int)PaperKind.Legal: return new Length(IsMetric ? "35.6cm" : "14in");
                    case (int)PaperKind.A3:  return new Length(IsMetric ? "42cm" : "16.5in");
                    case (int)PaperKind.A4:  return new Length(IsMetric ? "29.7cm" : "11.7in");
                    default: return new Length(IsMetric ? "27.94cm" : "11in");
                }
            }
        }

        /// <summary>
        /// Mirrors PageDefaultHeight with the same precedence and locale fallback, so an A4 locale
        /// gives 21cm by 29.7cm in metric mode.
        /// </summary>
        internal Length PageDefaultWidth
        {
            get
            {
                var paperSize = PaperSizeService.DefaultPaperSize.Width;
                if (paperSize.ToTwips() > 0)
                    return paperSize;
                switch (LocalePaperSize)
                {
                    case (int)PaperKind.Legal: return new Length(IsMetric ? "21.6cm" : "8.5in");
                    case (int)PaperKind.A3: return new Length(IsMetric ? "29.7cm" : "11.7in");
                    case (int)PaperKind.A4: return new Length(IsMetric ? "21cm" : "8.3in");
                    default: return new Length(IsMetric ? "21.59cm" : "8.5in");
                }
            }
        }

        /// <summary>
        /// 180 twips is 0.125in against 0.2cm in metric mode.
        /// </summary>
        internal Length GridSpacingDefault { get { return IsMetric ? new Length("0.2cm") : Length.FromTwips(180, Length.Unit.Inches); } }

        internal Length PageHeaderDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length PageFooterDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length TablixDefaultWidth { get { return IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches); } }

        internal Length TablixDefaultHeight { get { return IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches); } }

        internal Length TablixRowDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length TableDefaultWidth { get { return IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches); } }

        internal Length TableDefaultHeight { get { return IsMetric ? new Length("2.25cm") : Length.FromTwips(1080, Length.Unit.Inches); } }

        internal Length TableRowDefaultHeight { get { return IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches); } }

        internal Length BarcodeQuietZoneDefault { get { return ZeroLength; } }

        internal Length BarcodeQuietZoneTopDefault { get { return ZeroLength; } }

        internal Length BarcodeQuietZoneBottomDefault { get { return ZeroLength; } }

        internal Length MarginDefault { get { return ZeroLength; } }

        /// <summary>
        /// Converts the pixel-based hit-test size into design units in the current default unit,
        /// without display scaling.
        /// </summary>
        internal DesignSize GridUIMinCellSize
        {
            get
            {
                return ConversionService.ToDesignSizeUnscaled(GridBoundaryHitTestSize, DefaultLengthUnit);
            }
        }

        internal Length.Unit DefaultLengthUnit
        {
            get
            {
                return IsMetric ? Length.Unit.Centimeters : Length.Unit.Inches;
            }
        }

        /// <summary>
        /// Preferred sizes keyed by item designer type. Entries are only ever added, and the first
        /// size registered for a type is kept.
        /// </summary>
        private readonly Dictionary<Type, DesignSize> _preferableSizes = new Dictionary<Type, DesignSize>();

        private static readonly Type DefaultDesignerType = typeof(ReportItemDesigner);

        /// <summary>
        /// A later call for an already registered type is ignored, not overwritten.
        /// </summary>
        public void AddPreferableComponentSize(Type itemDesignerType, DesignSize size)
        {
            if (!_preferableSizes.ContainsKey(itemDesignerType))
                _preferableSizes.Add(itemDesignerType, size);
        }

        /// <summary>
        /// Looks for an exact entry first, then runs the type's static initializer and looks again,
        /// then repeats the whole search on the base type. The walk ends with DesignSize.Empty once
        /// BaseType becomes null above object. A subclass without its own entry therefore inherits
        /// its nearest registered ancestor's size.
        /// </summary>
        public DesignSize GetPreferableComponentSize(Type itemDesignerType)
        {
            if (itemDesignerType == null)
                return DesignSize.Empty;
            DesignSize res;
            if (_preferableSizes.TryGetValue(itemDesignerType, out res))
                return res;
            // TypeInitializer.Invoke runs the static constructor even if it has already run, so a
            // size registered there is found on the second lookup.
            if (itemDesignerType.TypeInitializer != null)
            {
                itemDesignerType.TypeInitializer.Invoke(null, null);
                if (_preferableSizes.TryGetValue(itemDesignerType, out res))
                    return res;
            }
            return GetPreferableComponentSize(itemDesignerType.BaseType);
        }

        /// <summary>
        /// Reads the locale's paper-size code as text and returns 1 when the query fails or the
        /// text does not parse.
        /// </summary>
        internal static int LocalePaperSize
        {
            get
            {
                var sb = new StringBuilder(10);
                int i = GetLocaleInfo(LOCALE_IPAPERSIZE, sb);
                int paperSize = 1;
                if (i > 0)
                {
                    // The returned count includes the terminating null, so i - 1 characters are
                    // the digits; a return of 3 for "9" plus a null would make this parse "9" into
                    // 9.
                    if (!int.TryParse(sb.ToString().Substring(0, i - 1), out paperSize))
                        paperSize = 1;
                }
                return paperSize;
            }
        }

        /// <summary>
        /// Private setter: only the constructors assign it, so the unit system is fixed for the
        /// life of the instance.
        /// </summary>
        public bool IsMetric { get; private set; }

        public Length BulletChartDefaultWidth => IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches);

        public Length BulletChartDefaultHeight => IsMetric ? new Length("1.5cm") : Length.FromTwips(720, Length.Unit.Inches);

        public Length SparklineChartDefaultWidth => IsMetric ? new Length("5cm") : Length.FromTwips(2880, Length.Unit.Inches);

        public Length SparklineChartDefaultHeight => IsMetric ? new Length("0.75cm") : Length.FromTwips(360, Length.Unit.Inches);

        /// <summary>
        /// 7920 twips is 5.5in and the height's 5760 twips is 4in, against 14cm by 10cm metric.
        /// </summary>
        public Length CalendarDefaultWidth => IsMetric ? new Length("14cm") : Length.FromTwips(7920, Length.Unit.Inches);

        public Length CalendarDefaultHeight => IsMetric ? new Length("10cm") : Length.FromTwips(5760, Length.Unit.Inches);
    }
}
