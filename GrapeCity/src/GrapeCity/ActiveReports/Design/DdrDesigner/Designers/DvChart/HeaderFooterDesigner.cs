using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Header/footer designer.
    /// </summary>
    [Designer(typeof (DvChartPartDesigner), typeof (IDesigner))]
    internal class HeaderFooterDesigner : ItemDesignerBase<HeaderFooterOption>, IReportItemChild, IDesignerVerbs
    {
        /// <summary>
        /// Verbs of the designer.
        /// </summary>
        public DesignerVerbCollection Verbs { get; private set; }
        /// <summary>
        /// Header or footer?
        /// </summary>
        public bool IsHeader { get; private set; }
        /// <summary>
        /// HeaderFooterDesigner would use WrapperCollection, which does not use default constructor.
        /// </summary>
        public HeaderFooterDesigner() : base(null) { }
        /// <summary>
        /// Initializes designer class with option and parent report item. Use designer instead of options, because no way to map options to ReportItem
        /// and ReportItem to designer.
        /// </summary>
        /// <param name="option">Header or footer.</param>
        /// <param name="parent">Report item, legend option belongs to.</param>
        /// <param name="verbs">Designer verbs.</param>
        /// <param name="isHeader">Header or footer option?</param>
        public void Initialize(HeaderFooterOption option, ReportItem parent, DesignerVerbCollection verbs, bool isHeader)
        {
            // The state fields are set before Component, and Component is set before any property
            // is added. Every descriptor below reads the header or footer option through
            // Component.
            IsHeader = isHeader;
            Verbs = verbs;
            Parent = parent;
            Component = option;

            Border = new LineStyleDesigner(option.Style, false, false, false);
            AddProperty(this, x => x.Border, Categories.Appearance);

            // Height is edited through PercentageConverter, so it is entered and shown as a
            // percentage.
            ComponentProperty(m => m.Height, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartHeaderFooterHeightDescription), new TypeConverterAttribute(typeof(PercentageConverter)));

            Padding = new PaddingDesigner(option.Style);
            AddProperty(this, x => x.Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding), new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));

            BackgroundColor = new StyleDesigner(Component.Style, new[] { Styles.BackgroundColor }, false);
            GrabProperties(BackgroundColor);

            // The title, alignment and text-style properties are grabbed to the top level, so the
            // header or footer shows them directly and not as a nested object.
            Text = new TextWithAlignDesigner(option);
            GrabProperties(Text);
        }

        /// <summary>
        /// BackgroundColor designer
        /// </summary>
        public StyleDesigner BackgroundColor { get; set; }
        /// <summary>
        /// Padding designer
        /// </summary>
        public PaddingDesigner Padding { get; set; }
        /// <summary>
        /// Border style designer
        /// </summary>
        public LineStyleDesigner Border { get; private set; }
        /// <summary>
        /// Text designer
        /// </summary>
        public TextWithAlignDesigner Text { get; private set; }
        /// <summary>
        /// Returns report item, which contains this designer
        /// </summary>
        public ReportItem Parent { get; private set; }
    }
}
