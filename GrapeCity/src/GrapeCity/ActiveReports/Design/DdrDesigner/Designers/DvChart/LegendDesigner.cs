global using LegendSeriesDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.LegendDesigner;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System.ComponentModel;
using System.Drawing;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    /// <summary>
    /// Legend designer.
    /// </summary>
    [Designer(typeof (DvChartPartDesigner), typeof (IDesigner))]
    internal class LegendDesigner : ItemDesignerBase<LegendOption>, IDesignerVerbs, IReportItemChild
    {
        /// <summary>
        /// Designer verbs.
        /// </summary>
        public DesignerVerbCollection Verbs { get; private set; }
        /// <summary>
        /// LegendDesigner requires parameterless constructor, because WrapperCollection
        /// generates designers for legends during initialization, before actual report item
        /// is assigned to the corresponding wrapper.
        /// </summary>
        public LegendDesigner() : base(null)
        { }

        /// <summary>
        /// Initializes designer class with option and parent report item. Use designer instead of options, because no way to map options to ReportItem
        /// and ReportItem to designer.
        /// </summary>
        /// <param name="option">Legend option.</param>
        /// <param name="parent">Report item, legend option belongs to.</param>
        /// <param name="verbs">Designer verbs.</param>
        public void Initialize(LegendOption option, ReportItem parent, DesignerVerbCollection verbs)
        {
            // Component must be set before the property registrations below, because they resolve
            // against it.
            Component = option;
            Verbs = verbs;
            Parent = parent;

            ComponentProperties(Categories.Appearance, x => x.Orientation, x => x.Title);
            ComponentProperty(x => x.Position, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartGlobalLegendPositionDescription));
            ComponentProperty(x => x.Hidden, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartLegendHiddenDescription));
            // Type is read-only here. The properties shown below are chosen by it once, during
            // Initialize, so changing it in the grid would leave the wrong set of properties on
            // display.
            ComponentProperty(x => x.Type, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartLegendTypeDescription), new ReadOnlyAttribute(true));

            ComponentProperty(m => m.MaxHeight, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartLegendMaxHeightDescription), new TypeConverterAttribute(typeof(PercentageConverter)));
            ComponentProperty(m => m.MaxWidth, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartLegendMaxWidthDescription), new TypeConverterAttribute(typeof(PercentageConverter)));

            // color of the icon is shown only when legend has type == Shape or type == Size
            if ((option.Type == LegendType.Shape) || (option.Type == LegendType.Size))
            {
                // An empty string is the default, so an unset icon colour is not marked as
                // changed.
                ComponentProperty(x => x.IconColor, Categories.Appearance,
                    new DescriptionAttribute(Ddr.PropertyDvChartLegendIconColorDescription),
                    new DisplayNameAttribute(Ddr.PropertyDvChartLegendIconColorDisplayName),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<object, DefaultValueAttribute>(ExpressionInfo.EmptyString),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<ColorStandardValuesConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
            }
            TextStyle = new StyleDesignerEx(option.TextStyle, Styles.Color, Styles.Font, Styles.TextDecoration);
            AddProperty(this, x => TextStyle, Categories.Appearance);

            TitleStyle = new StyleDesignerEx(option.TitleStyle, Styles.Color, Styles.Font, Styles.TextDecoration);
            AddProperty(this, x => TitleStyle, Categories.Appearance);

            Border = new LineStyleDesigner(option.Style, false, false, false);
            AddProperty(this, x => Border, Categories.Appearance);

            BackgroundColor = new StyleDesigner(Component.Style, new[] { Styles.BackgroundColor }, false);
            GrabProperties(BackgroundColor);

            Padding = new PaddingDesigner(option.Style);
            AddProperty(this, x => Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding), new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));

            // Ranges exist only for a Size legend. For any other type, Ranges stays null, and code
            // that reads it must allow for that.
            if (option.Type == LegendType.Size)
            {
                Ranges = new RangeOptionCollection(option);
                // The Ranges property is edited with RangeOptionCollectionEditor, which labels
                // each item by its position.
                AddProperty(this, x => Ranges, Categories.Appearance, new EditorAttribute(typeof(RangeOptionCollectionEditor), typeof(UITypeEditor)), new DescriptionAttribute(Ddr.PropertySizeLegendRangesDescription), new DisplayNameAttribute(Ddr.PropertySizeLegendRangesDisplayName));
            }
        }
        /// <summary>
        /// BackgroundColor designer
        /// </summary>
        public StyleDesigner BackgroundColor { get; set; }
        /// <summary>
        /// Border style designer
        /// </summary>
        public LineStyleDesigner Border { get; private set; }
        /// <summary>
        /// Padding designer
        /// </summary>
        public PaddingDesigner Padding { get; set; }
        /// <summary>
        /// TextStyle designer
        /// </summary>
        public StyleDesignerEx TextStyle { get; set; }
        /// <summary>
        /// Title style designer
        /// </summary>
        public StyleDesignerEx TitleStyle { get; private set; }
        /// <summary>
        /// Report item that contains this legend.
        /// </summary>
        public ReportItem Parent { get; private set; }
        /// <summary>
        /// Ranges collection designer.
        /// </summary>
        public RangeOptionCollection Ranges { get; private set; }
        internal override string GetDisplayName()
        {
            // The legend type is appended to the display name, e.g. "Legend - Size", so legends of
            // different types can be told apart.
            return $"{CommonResources.DvChartLegend} - {Component.Type}";
        }
    }
}
