using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using VAlign = GrapeCity.DataVisualization.Options.VAlign;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Defines options for the bar shape.
    /// </summary>
    public class BarOption
    {
        /// <summary>
        /// All widths default to 0.55 of the available slot, the neck height to the full 1, and the
        /// overlap to none.
        /// </summary>
        private double? _bottomWidth = 0.55;
        private double? _neckHeight = 1;
        private double? _overlap = 0;
        private double? _topWidth = 0.55;
        private double? _width = 0.55;

        /// <summary>
        /// Gets or sets a value for the bar bottom width.
        /// </summary>
        [DefaultValue(0.55)]
        public double? BottomWidth
        {
            get { return _bottomWidth; }
            set
            {
                // Comparisons with a null value are false in C#, so null passes and is stored. The
                // bounds 0 and 1 are both allowed.
                if (value < 0 || value > 1)
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, 0, 1));

                _bottomWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets a value for the bar neck height. Should be between 0 and 1
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Value value is out of range.</exception>
        [DefaultValue(1d)]
        public double? NeckHeight
        {
            get { return _neckHeight; }
            set
            {
                // Null is accepted. Otherwise the value must be within 0 to 1 inclusive.
                if (value < 0 || value > 1)
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, 0, 1));

                _neckHeight = value;
            }
        }  

        /// <summary>
        /// Gets or sets a value for the bars overlap. Should be between -1 and 1
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Value is out of range.</exception>
        [DefaultValue(0d)]
        public double? Overlap
        {
            get { return _overlap; }
            set
            {
                // Overlap alone also allows negative values, down to -1. A negative value spaces
                // bars apart, while a positive value overlaps them.
                if (value < -1 || value > 1)
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, -1, 1));

                _overlap = value;
            }
        }  
        /// <summary>
        /// Gets or sets a value for the bar top width.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Value value is out of range.</exception>
        [DefaultValue(0.55)]
        public double? TopWidth
        {
            get { return _topWidth; }
            set
            {
                // Null passes unchecked. Values outside 0 to 1 throw before the field changes.
                if (value < 0 || value > 1)
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, 0, 1));

                _topWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets a value for the bar width. Should be between 0 and 1
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">Value is out of range.</exception>
        [DefaultValue(0.55)]
        public double? Width
        {
            get { return _width; }
            set
            {
                // Null is accepted. Otherwise the value is limited to 0 to 1 inclusive.
                if (value < 0 || value > 1)
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, 0, 1));

                _width = value;
            }
        }
    }
    /// <summary>
    /// Contains a list of required settings for the <see cref="Chart"/>.
    /// </summary>
    [LocalizedDisplayName("DvChartDisplayName")]
    [ToolboxItem(false)]
    public class Chart : DataRegion
    {
        /// <summary>
        /// Default value of the chart FontSize.
        /// </summary>
        public static readonly ExpressionInfo DefaultFontSize = ExpressionInfo.FromString("8pt");

        /// <summary>
        /// Default value of the padding.
        /// </summary>
        public static readonly int DefaultPadding = 2;

        /// <summary>
        /// This single service is shared by the header, footer, legends and axes that the Create
        /// methods build, so all their localized titles resolve through this chart.
        /// </summary>
        private ILocalizable _localizationService;

        /// <summary>
        /// Gets or sets a <see cref="BarOption"/>.
        /// </summary>
        /// <value>
        /// The <see cref="BarOption"/>
        /// </value>
        public BarOption Bar { get; set; } = new BarOption();

        /// <summary>
        /// Gets or sets a <see cref="GlobalLegendOption"/> .
        /// </summary>
        public GlobalLegendOption Legend { get; set; } = new GlobalLegendOption();

        /// <summary>
        /// Gets or sets a <see cref="ChartPalette"/>.
        /// </summary>
        public ChartPalette Palette { get; set; } = ChartPalette.Office;

        /// <summary>
        /// Gets or sets a representation of the custom palette.
        /// </summary>
        public ExpressionInfoCollection CustomPalette { get; set; } = new ExpressionInfoCollection();

        /// <summary>
        /// Gets or sets a <see cref="PlotArea"/>.
        /// </summary>
        public PlotArea PlotArea { get; set; } = new PlotArea();

        /// <summary>
        /// Gets or sets a collection of <see cref="Plot"/> objects.
        /// </summary>
        public Collection<Plot> Plots { get; set; } = new Collection<Plot>();

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> of the accessible description of the chart.
        /// </summary>
        public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Initializes a new instance of the <see cref="Chart"/> class.
        /// </summary>
        public Chart()
        {
            // The service must exist before the header and footer are created, because they
            // capture it in their constructors.
            _localizationService = new LocalizedExpressionProvider(this);
            // The header and footer are always created here, so GetExpressions can read their
            // titles without null checks unless a caller replaces them with null.
            Header = CreateHeader();
            Footer = CreateFooter();
        }

        /// <summary>
        /// Creates a header of a chart.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="HeaderFooterOption"/>.
        /// </returns>
        public HeaderFooterOption CreateHeader()
        {
            // "Header" becomes the localization key prefix, giving "Header.Title".
            return new HeaderFooterOption($"{ nameof(Header) }", _localizationService);
        }

        /// <summary>
        /// Creates a footer of a chart.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="HeaderFooterOption"/>.
        /// </returns>
        public HeaderFooterOption CreateFooter()
        {
            // "Footer" becomes the localization key prefix, giving "Footer.Title".
            return new HeaderFooterOption($"{ nameof(Footer) }", _localizationService);
        }

        public LegendOption CreateLegend(string name)
        {
            return new LegendOption(name, _localizationService);
        }

        public LegendOption CreateLegend()
        {
            // The default name is based on the current legend count. For example, with two legends
            // it returns "Legend3". The legend is not added to PlotArea.Legends, so repeated calls
            // before adding one return the same name.
            return new LegendOption($"Legend{PlotArea.Legends.Count + 1}", _localizationService);
        }

        public Axis CreateAxis()
        {
            return new Axis(_localizationService);
        }
        /// <summary>
        /// Sets default values for the <see cref="Chart"/>.
        /// <list type="bullet">
        /// <item>
        /// <description><see cref="Chart.PlotArea"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Chart.Header"/> default values for <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingBottom"/> are <c>"2pt"</c>, for <see cref="Style.PaddingTop"/> is <c>"4pt"</c> and <see cref="HeaderFooterOption.Title"/> is <c>"Chart title"</c></description></item>
        /// <item>
        /// <description><see cref="Chart.Footer"/> default values for <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingTop"/> are <c>"2pt"</c>, for <see cref="Style.PaddingBottom"/> is <c>"4pt"</c> and <see cref="HeaderFooterOption.Title"/> is empty</description></item>
        /// <item>
        /// <description><see cref="HeaderFooterOption.Title"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.Style"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.TextStyle"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="GlobalLegendOption.TitleStyle"/> default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="Chart"/> that contains values set to default.</returns>
        public Chart SetDefault()
        {
            // Border color, style and width are copied side by side from the report default style,
            // so the chart frame matches other report items.
            Style.BackgroundColor = PageReportModel.Style.DefaultStyle.BackgroundColor;

            Style.BorderColor.Default = PageReportModel.Style.DefaultStyle.BorderColor.Default;
            Style.BorderColor.Left = PageReportModel.Style.DefaultStyle.BorderColor.Left;
            Style.BorderColor.Right = PageReportModel.Style.DefaultStyle.BorderColor.Right;
            Style.BorderColor.Top = PageReportModel.Style.DefaultStyle.BorderColor.Top;
            Style.BorderColor.Bottom = PageReportModel.Style.DefaultStyle.BorderColor.Bottom;

            Style.BorderStyle.Default = PageReportModel.Style.DefaultStyle.BorderStyle.Default;
            Style.BorderStyle.Left = PageReportModel.Style.DefaultStyle.BorderStyle.Left;
            Style.BorderStyle.Right = PageReportModel.Style.DefaultStyle.BorderStyle.Right;
            Style.BorderStyle.Top = PageReportModel.Style.DefaultStyle.BorderStyle.Top;
            Style.BorderStyle.Bottom = PageReportModel.Style.DefaultStyle.BorderStyle.Bottom;

            Style.BorderWidth.Default = PageReportModel.Style.DefaultStyle.BorderWidth.Default;
            Style.BorderWidth.Left = PageReportModel.Style.DefaultStyle.BorderWidth.Left;
            Style.BorderWidth.Right = PageReportModel.Style.DefaultStyle.BorderWidth.Right;
            Style.BorderWidth.Top = PageReportModel.Style.DefaultStyle.BorderWidth.Top;
            Style.BorderWidth.Bottom = PageReportModel.Style.DefaultStyle.BorderWidth.Bottom;

            Style.FontSize = DefaultFontSize;
            // Child defaults run after the chart's own style is set. Each child sets its own font
            // size, so nothing is inherited from the chart style here.
            PlotArea.SetDefault();
            // The header gets a larger top padding and the footer a larger bottom padding, both 2
            // × DefaultPadding, which is "4pt".
            Header.SetHeaderDefault();
            Footer.SetFooterDefault();
            Legend.SetDefault();
            // If Plots is null it is skipped, and each plot resets itself.
            Plots?.ForEach(x => x.SetDefault());
            return this;
        }

        /// <summary>
        /// Gets or sets an <see cref="HeaderFooterOption"/> of the Footer.
        /// </summary>
        public HeaderFooterOption Footer { get; set; }

        /// <summary>
        /// Gets or sets an <see cref="HeaderFooterOption"/> of the Header.
        /// </summary>
        public HeaderFooterOption Header { get; set; }

        /// <summary>
        /// Determines whether displays selector of the chart types. 
        /// </summary>
        /// <value>
        ///   <c>true</c> if selector should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayTypeSelector { get; set; }

        #region IScopeDefinition

        ///<inheritdoc />
        public override IEnumerable ChildScopes => System.Linq.Enumerable.Empty<IScopeDefinition>();

        ///<inheritdoc />
        public override IEnumerable ReportItemsInScope => System.Linq.Enumerable.Empty<ReportItem>();

        #endregion IScopeDefinition

        /// <summary>
        /// This collects every expression the chart can evaluate: base data region expressions,
        /// legend styles, plot encodings and styles, axis values and styles, header and footer, and
        /// global styles. The result may contain duplicates.
        /// </summary>
        public override ExpressionInfo[] GetExpressions()
        {
            var result = new System.Collections.Generic.List<ExpressionInfo>();

            result.AddRange(base.GetExpressions());

            // Per-legend titles are not collected here, only their styles.
            foreach (var legend in PlotArea.Legends)
            {
                extractExpressionForStyle(legend.Style, result);
                extractExpressionForStyle(legend.TextStyle, result);
                extractExpressionForStyle(legend.TitleStyle, result);
            }

            foreach (var plot in Plots)
            {
                // These are the field expressions bound through each plot's encodings.
                result.AddRange(plot.Encodings.GetFieldItems().Select(x => x.Value));
                extractExpressionForStyle(plot.Config.Style, result);
                extractExpressionForStyle(plot.Config.SymbolStyle, result);
                extractExpressionForStyle(plot.Config.Text.Style, result);
                extractExpressionForStyle(plot.Config.Text.ConnectingLine, result);
            }

            foreach (var axis in PlotArea.Axes)
            {
                result.Add(axis.Format);
                result.Add(axis.MajorUnit);
                result.Add(axis.MinorUnit);
                result.Add(axis.Min);
                result.Add(axis.Max);
                // Title goes through localization, so the collected value is the localized title
                // when one exists.
                result.Add(axis.Title);

                extractExpressionForStyle(axis.Style, result);
                extractExpressionForStyle(axis.LabelStyle, result);
                extractExpressionForStyle(axis.LineStyle, result);
                extractExpressionForStyle(axis.MajorGridStyle, result);
                extractExpressionForStyle(axis.MinorGridStyle, result);
                extractExpressionForStyle(axis.MajorTickStyle, result);
                extractExpressionForStyle(axis.MinorTickStyle, result);
                extractExpressionForStyle(axis.TextStyle, result);
                extractExpressionForStyle(axis.TitleStyle, result);

            }

            // These are localized titles as well. The footer title is empty by default.
            result.Add(Header.Title);
            result.Add(Footer.Title);

            extractExpressionForStyle(Header.Style, result);
            extractExpressionForStyle(Header.TextStyle, result);
            extractExpressionForStyle(Footer.Style, result);
            extractExpressionForStyle(Footer.TextStyle, result);
            extractExpressionForStyle(Legend.Style, result);
            extractExpressionForStyle(Legend.TextStyle, result);
            extractExpressionForStyle(Legend.TitleStyle, result);
            extractExpressionForStyle(PlotArea.Style, result);
            // Unset values such as Min, Max, MajorUnit and MinorUnit are null by default. They are
            // dropped here so callers receive only real expressions.
            return result.Where(x => x != null).ToArray();
        }

        private void extractExpressionForStyle(Style style, System.Collections.Generic.List<ExpressionInfo> result)
        {
            // The cast to IExpressionSource lets Style supply its own expressions through that
            // interface member.
            IExpressionSource source = style;
            result.AddRange(source.GetExpressions());
        }
    }

    /// <summary>
    /// Defines options for the chart header and footer.
    /// </summary>
    public class HeaderFooterOption
    {
        private ILocalizable _localization;
        private ExpressionInfo _title;
        private string _type;
        private double? _height;

        /// <summary>
        /// This is the stored fallback title, read without localization.
        /// </summary>
        internal ExpressionInfo DefaultTitle => _title;

        /// <summary>
        /// Construction is internal. The type string ("Header" or "Footer") becomes the
        /// localization key prefix.
        /// </summary>
        internal HeaderFooterOption(string type, ILocalizable localization)
        {
            _type = type;
            _localization = localization;
        }

        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
        public VAlign VAlign { get; set; } = VAlign.Middle;

        /// <summary>
        /// Gets or sets the text style setting.
        /// </summary>
        public Style TextStyle { get; set; } = new Style();

        /// <summary>
        /// Gets or sets the text style setting.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Sets default values for the <see cref="HeaderFooterOption"/> header.  
        /// /// <list type="bullet">
        /// <item>
        /// <description><see cref="Title"/> default value is <c>"Chart title"</c></description></item>
        /// <item>
        /// <description><see cref="TextStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Style"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Style"/> default values for <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingBottom"/> are <c>"2pt"</c> and for <see cref="Style.PaddingTop"/> is <c>"4pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="HeaderFooterOption"/> that contains values set to default.</returns>
        public HeaderFooterOption SetHeaderDefault()
        {
            // The title is assigned through the property, so it goes through localization and may
            // only fill the fallback if one is already set.
            Title = "Chart title";
            // The argument order is left, right, top, bottom, so only the top padding is doubled
            // to "4pt".
            Style.SetPaddings(Chart.DefaultPadding, Chart.DefaultPadding, Chart.DefaultPadding * 2, Chart.DefaultPadding);
            Style.FontSize = Chart.DefaultFontSize;
            TextStyle.FontSize = Chart.DefaultFontSize;
            return this;
        }

        /// <summary>
        /// Sets default values for the <see cref="HeaderFooterOption"/> footer.  
        /// /// <list type="bullet">
        /// <item>
        /// <description><see cref="Title"/> default value is empty</description></item>
        /// <item>
        /// <description><see cref="TextStyle"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Style"/> default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="Style"/> default values for <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingTop"/> are <c>"2pt"</c> and for <see cref="Style.PaddingBottom"/> is <c>"4pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="HeaderFooterOption"/> that contains values set to default.</returns>
        public HeaderFooterOption SetFooterDefault()
        {
            // The footer title is set to empty, which also passes through the localized setter.
            Title = string.Empty;
            // Only the bottom padding is doubled to "4pt". All others are "2pt".
            Style.SetPaddings(Chart.DefaultPadding, Chart.DefaultPadding, Chart.DefaultPadding, Chart.DefaultPadding * 2);
            Style.FontSize = Chart.DefaultFontSize;
            TextStyle.FontSize = Chart.DefaultFontSize;
            return this;
        }


        /// <summary>
        /// Gets or sets a text or expression for the title.
        /// </summary>
        public ExpressionInfo Title
        {
            get
            {
                if (_localization == null) return _title;
                // The key is the type prefix plus ".Title", for example "Header.Title". The stored
                // title is the fallback.
                return _localization.GetLocalizedValue(_type + ".Title", _title);
            }
            set
            {
                if (_localization != null)
                {
                    if (_localization.SetLocalizedValue(_type + ".Title", value))
                    {
                        // The service accepted the value. The local field is set only while empty,
                        // so it keeps the first title as the fallback.
                        if (_title.IsNullOrEmpty()) _title = value;
                    }
                    else
                    {
                        _title = value;
                    }
                }
                else
                {
                    _title = value;
                }
            }
        }

        /// <summary>
        ///Gets or sets a text or expression containing the height that should be taken by the header.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value is out of range.</exception>
        public double? Height
        {
            get { return _height; }
            set
            {
                // Null clears the height. Otherwise the value must be a fraction from 0 to 1.
                if (value.HasValue && (value < 0 || value > 1))
                    throw new System.ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpqv, 0, 1));
                _height = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        public HAlign HAlign { get; set; }
    }

    /// <summary>
    /// Contains a list of required settings for the <see cref="PlotArea"/>.
    /// </summary>
    public class PlotArea
    {
        /// <summary>
        /// Sets default values for the <see cref="PlotArea"/>. 
        ///  <list type="bullet">
        /// <item>
        /// <description><see cref="PlotArea.Axes"/> each item default value for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="PlotArea.Legends"/> each item default value for <see cref="FontSize"/> is  <c>"8pt"</c></description></item>
        /// <item>
        /// <description><see cref="PlotArea.Style"/> default values for <see cref="Style.PaddingBottom"/>, <see cref="Style.PaddingLeft"/>, <see cref="Style.PaddingRight"/> and <see cref="Style.PaddingTop"/> are <c>"2pt"</c></description></item>
        /// <item>
        /// <description><see cref="PlotArea.Style"/> default values for <see cref="FontSize"/> is <c>"8pt"</c></description></item>
        /// </list>
        /// </summary>
        /// <returns><see cref="PlotArea"/> that contains values set to default.</returns>
        public PlotArea SetDefault()
        {
            // The plot area copies the default background and the whole Border in one assignment,
            // unlike Chart, which copies each border side separately.
            Style.BackgroundColor = PageReportModel.Style.DefaultStyle.BackgroundColor;
            Style.Border = PageReportModel.Style.DefaultStyle.Border;
            // All four paddings are set to "2pt".
            Style.SetPaddings(Chart.DefaultPadding);
            Style.FontSize = Chart.DefaultFontSize;
            // Both collections and their items may be null and are skipped. This resets every
            // per-plot legend and axis.
            Legends?.ForEach(x => x?.SetDefault());
            Axes?.ForEach(x => x?.SetDefault());
            return this;
        }

        /// <summary>
        /// Gets <see cref="PlotArea"/> axes.
        /// </summary>
        public Collection<Axis> Axes { get; set; } = new Collection<Axis>();

        /// <summary>
        /// Gets <see cref="PlotArea"/> legends.
        /// </summary>
        public Collection<LegendOption> Legends { get; set; } = new Collection<LegendOption>();

        /// <summary>
        /// Gets or <see cref="PlotArea"/> style.
        /// </summary>
        public Style Style { get; set; } = new Style();
    }
}
