/*
 * Designers for the parts of a chart shown in the property grid: header and footer, their text and
 * alignment, border lines and the plot area. Each wraps a model object and registers descriptors
 * on itself with AddProperty, with ComponentProperty, or by taking over a child designer's
 * properties with GrabProperties. Nested designers such as LineStyleDesigner, PaddingDesigner and
 * StyleDesigner edit the same Style instance. Header and footer titles go through the report's
 * localization helpers before falling back to the chart model. The plot area hands its axes to an
 * AxesCollection tied to the chart designer.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using Align = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.VAlign;
using HAlign = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.HAlign;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using HeaderFooter = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.HeaderFooter;
using PlotArea = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotArea;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal abstract class DvChartPartDesigner<T> : ItemDesignerBase<T>, IReportItemChild, IDesignerVerbsProvider, IUiContextProvider
        where T : class
    {
        /// <summary>
        /// Component starts as null; derived constructors must call Initialize before anything
        /// reads Component or Parent.
        /// </summary>
        protected DvChartPartDesigner() : base(default(T))
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DesignerVerbCollection Verbs { get; private set; }

        /// <summary>
        /// Stores the verbs, the model object and the owning report item; it is virtual so derived
        /// parts can extend the setup.
        /// </summary>
        public virtual void Initialize(T itemStyle, ReportItem parent, DesignerVerbCollection verbs)
        {
            Verbs = verbs;
            Component = itemStyle;
            Parent = parent;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ReportItem Parent { get; private set; }

        /// <summary>
        /// Every chart part designer reports the chart's UI context.
        /// </summary>
        public Guid UiContextGuid => UIContexts.DvChartUIContext;
    }

    internal class HeaderFooterDesigner : DvChartPartDesigner<HeaderFooter>
    {
        public HeaderFooterDesigner(HeaderFooter itemStyle, Core.ReportItems.Chart.Definition.Chart parent, DesignerVerbCollection verbs, bool isHeader)
        {
            // Initialize runs first so Parent is set. IsHeader must be assigned before
            // TextWithAlignDesigner is built below, because that designer reads it to pick the
            // header or footer title.
            Initialize(itemStyle, parent, verbs);
            IsHeader = isHeader;
            Component = itemStyle;
            // The Border, Padding and BackgroundColor designers all edit the same itemStyle.Style
            // object, and each exposes a different subset of its settings.
            Border = new LineStyleDesigner(itemStyle.Style);
            this.AddProperty(this, x => x.Border, Categories.Appearance);

            // Height is read from the HeaderFooter model directly and shown through
            // PercentageConverter.
            ComponentProperty(m => m.Height,
                Categories.Appearance,
                new DisplayNameAttribute(Resources.Ddr.Resources.HeaderFooterDesigner_Height_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.HeaderFooterDesigner_Height_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));

            Padding = new PaddingDesigner(itemStyle.Style);
            this.AddProperty(this, x => x.Padding,
                Categories.Appearance,
                new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
                new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));

            // Only BackgroundColor is exposed from this StyleDesigner. Its property is taken over
            // by this designer instead of appearing as a nested object.
            BackgroundColor = new StyleDesigner(Component.Style, new[] { Styles.BackgroundColor }, false);
            this.GrabProperties(BackgroundColor);

            // Text is not added as a property. Its Title, alignment and text style appear directly
            // on this designer through GrabProperties.
            Text = new TextWithAlignDesigner(itemStyle, IsHeader, Parent as Core.ReportItems.Chart.Definition.Chart);
            this.GrabProperties(Text);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsHeader { get; private set; }

        public StyleDesigner BackgroundColor { get; set; }

        public PaddingDesigner Padding { get; set; }

        public LineStyleDesigner Border { get; private set; }

        public TextWithAlignDesigner Text { get; private set; }

    }

    internal class TextWithAlignDesigner : ItemDesignerBase<HeaderFooter>
    {
        private readonly bool _isHeader;
        private readonly Core.ReportItems.Chart.Definition.Chart _parent;

        public TextWithAlignDesigner(HeaderFooter itemStyle, bool isHeader, Core.ReportItems.Chart.Definition.Chart parent) : base(itemStyle)
        {
            _isHeader = isHeader;
            _parent = parent;
            this.AddProperty(this, x => x.Title, Categories.Appearance);

            // HAlign defaults to Center and VAlign to Middle in the grid. Style exposes only the
            // colour, font and text decoration of the header or footer style.
            ComponentProperty(m => m.HAlign, Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.PropertyTextAlignDescription),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyTextAlign), Attributes.Get<object, DefaultValueAttribute>(HAlign.Center));
            ComponentProperty(m => m.VAlign, Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.PropertyVerticalAlignDescription),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyVerticalAlign), Attributes.Get<object, DefaultValueAttribute>(Align.Middle));

            Style = new StyleDesignerEx(itemStyle.Style, new[] { Styles.Color, Styles.Font, Styles.TextDecoration });
            this.GrabProperties(Style);
        }

        public StyleDesignerEx Style { get; }

        public ExpressionInfo Title
        {
            // Reads a localized title from the report of the root PageReport, keyed by chart name
            // and "Header.Title" or "Footer.Title". It passes the chart's own title as the
            // fallback and ExpressionInfo.FromString for conversion. With no site, no designer
            // host, or a root that is not a PageReport, the report argument is null.
            get => DesignerHelpers.GetLocalizedValue<ExpressionInfo>(((_parent.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport)?.Report,
                _parent.Name, $"{(_isHeader ? "Header." : "Footer.")}Title", _isHeader ? _parent.Header.Title : _parent.Footer.Title, ExpressionInfo.FromString);
            set
            {
                // When the localization helper does not store the value, the title is written
                // straight to the chart's header or footer, chosen by _isHeader.
                if (!DesignerHelpers.SetLocalizedValue(((_parent.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport)?.Report, _parent.Name, $"{(_isHeader ? "Header." : "Footer.")}Title", value))
                {
                    if (_isHeader)
                        _parent.Header.Title = value;
                    else
                        _parent.Footer.Title = value;
                }

            }
        }
    }

    internal class LineStyleDesigner : ItemDesignerBase<Style>, IMappedStyleDesigner
    {
        /// <summary>
        /// withInheritColor switches the colour default from "Inherit" to an empty string.
        /// withInheritStyle turns an inherited border style into Solid. useDefaultPaletteColor only
        /// adds a palette hint to the colour description.
        /// </summary>
        public LineStyleDesigner(Style style, bool withInheritColor = false,
            bool withInheritStyle = false, bool useDefaultPaletteColor = false) : base(style)
        {
            this.AddProperty(this, x => Color,
                Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(withInheritColor ? ExpressionInfo.EmptyString : Defaults.BorderColor),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<TransparentColorConverter>)),
                Attributes.Get<EditorAttribute>(typeof(TransparentColorTypeEditor)),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineColorDescription + (useDefaultPaletteColor ? Resources.Ddr.Resources.LeaveEmptyToApplyPalette : "")),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineColor));

            // This changes the wrapped Style model itself when it still holds an inherited value,
            // not only what the grid shows as default.
            if (style.BorderStyle.Default.IsInheritedValue() && withInheritStyle)
            {
                style.BorderStyle.Default = ExpressionInfo.FromString("Solid");
            }

            if (style.BorderColor.Default.IsInheritedValue() && withInheritColor)
            {
                style.BorderColor.Default = ExpressionInfo.EmptyString;
            }

            this.AddProperty(this, x => Style,
                Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderStyle),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
                Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<EnumExpressionInfoConverter>)),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineStyleDescription),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineStyle));
            this.AddProperty(this, x => x.Width,
                Categories.Border,
                Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderWidth),
                Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<LengthExpressionInfoConverter>)),
                Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
                Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineWidthDescription),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyLineWidth)
                );
        }

        private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

        /// <summary>
        /// InheritValue is a static field of the outer class, so it is initialized before any
        /// constructor runs and these fields copy a non-null value. All three defaults share that
        /// one instance.
        /// </summary>
        private static class Defaults
        {
            public static readonly ExpressionInfo BorderColor = InheritValue;
            public static readonly ExpressionInfo BorderStyle = InheritValue;
            public static readonly ExpressionInfo BorderWidth = InheritValue;
        }

        /// <summary>
        /// Each property reads and writes the Default member of the matching Style border property,
        /// so the designer holds no state of its own.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Color { get => Component.BorderColor.Default; set => Component.BorderColor.Default = value; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Width { get => Component.BorderWidth.Default; set => Component.BorderWidth.Default = value; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Style { get => Component.BorderStyle.Default; set => Component.BorderStyle.Default = value; }

        /// <summary>
        /// Maps a designer property to its Style member name. Together with GetPropertyName
        /// returning "Default", this names BorderColor.Default for Color. Any other property name
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetParentPropertyName(PropertyDescriptor prop)
        {
            switch (prop.Name)
            {
                case nameof(Color):
                    return "BorderColor";
                case nameof(Style):
                    return "BorderStyle";
                case nameof(Width):
                    return "BorderWidth";
                default:
                    throw new ArgumentOutOfRangeException(nameof(prop));
            }
        }

        public string GetPropertyName(PropertyDescriptor prop)
        {
            return "Default";
        }
    }

    internal class PlotAreaDesigner : ItemDesignerBase<PlotArea>, IReportItemChild
    {
        public PlotAreaDesigner(PlotArea plotAreaStyle, ReportItem parent, DvChartDesigner chart) : base(plotAreaStyle)
        {
            Parent = parent;

            Border = new LineStyleDesigner(plotAreaStyle.Style);
            this.AddProperty(this, x => x.Border, Categories.Appearance);

            // Border, BackgroundColor and Padding all wrap plotAreaStyle.Style, as in
            // HeaderFooterDesigner.
            BackgroundColor = new StyleDesigner(plotAreaStyle.Style, new[] { Styles.BackgroundColor }, false);
            this.GrabProperties(BackgroundColor);

            // The chart designer is passed only to AxesCollection.
            Axes = new AxesCollection(plotAreaStyle.Axes, Parent, chart);
            // Axes is edited with AxesCollectionEditor, registered as a UITypeEditor.
            this.AddProperty(this, x => x.Axes,
                Categories.Common,
                new EditorAttribute(typeof(AxesCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
                new DisplayNameAttribute(Resources.Ddr.Resources.PlotAreaDesigner_Axes_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.PlotAreaDesigner_Axes_Description));

            Padding = new PaddingDesigner(plotAreaStyle.Style);
            this.AddProperty(this, x => x.Padding,
                    Categories.Appearance,
                    new DefaultValueAttribute(PaddingDesigner.DefaultPadding),
                    new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleDesigner BackgroundColor { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PaddingDesigner Padding { get; set; }

        public LineStyleDesigner Border { get; }

        public AxesCollection Axes { get; }

        public ReportItem Parent { get; }
    }
}
