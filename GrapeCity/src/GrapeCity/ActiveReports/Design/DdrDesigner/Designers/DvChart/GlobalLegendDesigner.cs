using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System.ComponentModel;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Global legend designer.
    /// </summary>
    [Designer(typeof(DvChartPartDesigner), typeof(IDesigner))]
    internal class GlobalLegendDesigner : ItemDesignerBase<GlobalLegendOption>, IDesignerVerbs, IReportItemChild
    {
        /// <summary>
        /// Verbs of the designer.
        /// </summary>
        public DesignerVerbCollection Verbs { get; private set; }
        /// <summary>
        /// Creates designer instance of GlobalLegendDesigner.
        /// </summary>
        public GlobalLegendDesigner() : base(null) {}
        /// <summary>
        /// Initializes designer class with option and parent report item. Use designer instead of options, because no way to map options to ReportItem
        /// and ReportItem to designer.
        /// </summary>
        /// <param name="option">Legend option.</param>
        /// <param name="parent">Report item, legend option belongs to.</param>
        /// <param name="verbs">Designer verbs.</param>
        public void Initialize(GlobalLegendOption option, ReportItem parent, DesignerVerbCollection verbs)
        {
            // Component must be set first, because ComponentProperty and the style designers below
            // read the option through it.
            Component = option;
            Verbs = verbs;
            Parent = parent;

            #region Grabbed properties

            ComponentProperty(x => x.Wrapping, Categories.Appearance);
            ComponentProperty(x => x.Position, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartGlobalLegendPositionDescription));
            ComponentProperty(x => x.Orientation, Categories.Appearance); 
            // The Hidden descriptor is kept so other code can reach the legend's visibility
            // property directly.
            Hidden = ComponentProperty(b => b.Hidden, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyDvChartLegendHiddenDescription));
            #endregion

            // Border and padding both edit option.Style, so the two designers share one style
            // object.
            Border = new LineStyleDesigner(option.Style, false, false, false);
            AddProperty(this, x => Border, Categories.Appearance);

            // GrabProperties lifts the background colour onto this designer as its own property,
            // instead of nesting it under an expandable node like Border.
            BackgroundColor = new StyleDesigner(Component.Style, new[] {Styles.BackgroundColor}, false);
            GrabProperties(BackgroundColor);

            // Text and title get separate style designers, each limited to colour, font and text
            // decoration.
            TextStyle = new StyleDesignerEx(option.TextStyle, Styles.Color, Styles.Font, Styles.TextDecoration);
            TitleStyle = new StyleDesignerEx(option.TitleStyle, Styles.Color, Styles.Font, Styles.TextDecoration);

            AddProperty(this, x => TextStyle, Categories.Appearance);
            AddProperty(this, x => TitleStyle, Categories.Appearance);

            Padding = new PaddingDesigner(option.Style);
            // Padding is shown with its default and converter, so an unchanged padding is not
            // marked as modified.
            AddProperty(this, x => Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding), new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
        }
        /// <summary>
        /// BackgroundColor designer
        /// </summary>
        public StyleDesigner BackgroundColor { get; set; }
        /// <summary>
        /// Padding designer
        /// </summary>
        public PaddingDesigner Padding { get; private set; }
        /// <summary>
        /// Border style designer
        /// </summary>
        public LineStyleDesigner Border { get; private set; }
        /// <summary>
        /// Text style designer
        /// </summary>
        public StyleDesignerEx TextStyle { get; private set; }
        /// <summary>
        /// Title style designer
        /// </summary>
        public StyleDesignerEx TitleStyle { get; private set; }
        /// <summary>
        /// Hidden property designer
        /// </summary>
        public PropertyDescriptor Hidden { get; private set; }
        /// <summary>
        /// Returns report item, which contains this legend.
        /// </summary>
        public ReportItem Parent { get; private set; }
    }
}
