/*
 * Exposes one chart axis definition for editing in the designer's property grid. Initialize
 * registers every editable setting in a category with localized descriptions and display names.
 * Most settings map straight onto the axis through ComponentProperty. Type, DateMode, Scale, Title
 * and the style designers are properties of this designer that forward to the axis. Setting Type
 * raises TypeChanged, and setting Scale rewrites the axis format through the Format descriptor
 * captured in Initialize, so Initialize must run before Scale is set. Title reads and writes
 * through the report's localized values, keyed by the axis's position in its chart.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using AxisDateMode = GrapeCity.ActiveReports.PageReportModel.DV.AxisDateMode;
    using Axis = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Axis;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    [TypeConverter(typeof(AxisVisibilityConverter))]
    internal class AxisDesigner : DvChartPartDesigner<Axis>
    {
        /// <inheritdoc/>
        public AxisDesigner(
            Axis chartAxis, ReportItem partParent, System.ComponentModel.Design.DesignerVerbCollection verbs)
        {
            // Registration happens during construction: the axis, its parent report item and the
            // verbs go to Initialize, so the designer has all its properties as soon as it is
            // created.
            this.Initialize(chartAxis, partParent, verbs);
        }

        /// <inheritdoc/>
        public override void Initialize(
           Axis chartAxis, ReportItem partParent, System.ComponentModel.Design.DesignerVerbCollection verbs)
        {
            base.Initialize(chartAxis, partParent, verbs);

            // Type is registered as a property of this designer rather than of the axis, so that
            // its setter can raise TypeChanged after updating the axis; the same pattern is used
            // for DateMode, Title, Scale and the style designers.
            this.AddProperty(this, x => this.Type, Categories.Common, 
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Type_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Type_DisplayName));
            this.AddProperty(this, x => this.DateMode, Categories.Common, 
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_DateMode_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_DateMode_DisplayName));
            // Plots gets a dedicated drop-down editor and a list converter instead of the default
            // grid editing for a collection.
            this.ComponentProperty(x => x.Plots, Categories.Common,
                new EditorAttribute(typeof(DvChartAxisPropertyEditor), typeof(System.Drawing.Design.UITypeEditor)),
                new TypeConverterAttribute(typeof(PlotListConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Plots_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Plots_DisplayName));
            // Title is registered without description or display name attributes, unlike most
            // entries here; its getter and setter route through the report's localized values
            // rather than reading the axis field directly.
            this.AddProperty(this, x => this.Title, Categories.Title);
            // The title style designer wraps the axis's own TitleStyle object and exposes only
            // color, font, padding and text decoration. It is assigned before being registered on
            // the next line, so the grid entry has a designer to show.
            this.TitleStyle = new StyleDesignerEx(chartAxis.TitleStyle, Styles.Color, Styles.Font, Styles.Padding, Styles.TextDecoration);
            this.AddProperty(this, x => this.TitleStyle, Categories.Title);
            this.ComponentProperty(x => x.OverlappingLabels, Categories.Layout,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_OverlappingLabels_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_OverlappingLabels_DisplayName));
            this.ComponentProperty(x => x.Origin, Categories.Layout,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Origin_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Origin_DisplayName));
            this.ComponentProperty(x => x.Position, Categories.Layout,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Position_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Position_DisplayName));
            this.ComponentProperty(x => x.Reversed, Categories.Layout,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Reversed_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Reversed_DisplayName));
            this.ComponentProperty(x => x.AxisLine, Categories.Line,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_AxisLine_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_AxisLine_DisplayName));
            // The axis line style is wrapped the same way, over chartAxis.LineStyle, and
            // registered under the Line category next to the AxisLine switch.
            this.LineStyle = new LineStyleDesigner(chartAxis.LineStyle);
            this.AddProperty(this, x => this.LineStyle, Categories.Line);

            this.ComponentProperty(x => x.Labels, Categories.Labels,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Labels_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Labels_DisplayName));
            // Label style offers the same style groups as the title style plus WritingMode.
            this.LabelStyle = new StyleDesignerEx(chartAxis.LabelStyle, Styles.Color, Styles.Font, Styles.Padding, Styles.TextDecoration, Styles.WritingMode);
            this.AddProperty(this, x => this.LabelStyle, Categories.Labels,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_LabelStyle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_LabelStyle_DisplayName));
            // Typed row counts go through LabelRowCountConverter, which only accepts whole numbers
            // from 1 to 10 inclusive.
            this.ComponentProperty(x => x.LabelRowCount, Categories.Labels,
                new TypeConverterAttribute(typeof(LabelRowCountConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_LabelRowCount_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_LabelRowCount_DisplayName));
            // The descriptor returned for Format is kept in the Format property.
            // ScalePropertyChanged later writes the axis format through this descriptor, so this
            // assignment must happen before Scale can be set. Its converter and editor attributes
            // come from ItemDesignerBase.Attributes.Get instead of being constructed here.
            this.Format = this.ComponentProperty(
                x => x.Format,
                Categories.Labels,
                ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(Win.Internal.WrappedExpressionConverter<FormatExpressionInfoConverter>)),
                ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(FormatUITypeEditor)));
            // Typed angles go through LabelAngleConverter, which only accepts whole numbers from
            // -90 to 90 inclusive; for example, "45" is accepted and "120" throws.
            this.ComponentProperty(x => x.LabelAngle, Categories.Labels,
                new TypeConverterAttribute(typeof(LabelAngleConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_LabelAngle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_LabelAngle_DisplayName));
            this.ComponentProperty(x => x.LabelLayout, Categories.Labels,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_LabelLayout_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_LabelLayout_DisplayName));

            this.ComponentProperty(x => x.LogBase, Categories.Scale,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_LogBase_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_LogBase_DisplayName));
            this.ComponentProperty(x => x.Max, Categories.Scale,
                new TypeConverterAttribute(typeof(MaxConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Max_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Max_DisplayName));
            this.ComponentProperty(x => x.Min, Categories.Scale,
                new TypeConverterAttribute(typeof(MinConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Min_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Min_DisplayName));
            // Scale is a designer property so that its setter can adjust the label format after
            // the scale type changes.
            this.AddProperty(this, x => this.Scale, Categories.Scale,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Scale_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Scale_DisplayName));

            // The major and minor grid and tick styles each get their own LineStyleDesigner over
            // the matching style object of the axis. Each one is registered next to the switch,
            // unit and size settings it belongs with.
            this.MajorGridStyle = new LineStyleDesigner(chartAxis.MajorGridStyle);
            this.AddProperty(this, x => this.MajorGridStyle, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorGridStyle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorGridStyle_DisplayName));
            this.ComponentProperty(x => x.MajorGrid, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorGrid_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorGrid_DisplayName));
            this.MajorTickStyle = new LineStyleDesigner(chartAxis.MajorTickStyle);
            this.AddProperty(this, x => this.MajorTickStyle, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTickStyle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTickStyle_DisplayName));
            this.ComponentProperty(x => x.MajorTicks, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTicks_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTicks_DisplayName));
            this.ComponentProperty(x => x.MajorUnit, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorUnit_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorUnit_DisplayName));
            this.ComponentProperty(x => x.MajorTickSize, Categories.Major,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTickSize_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MajorTickSize_DisplayName));

            this.MinorGridStyle = new LineStyleDesigner(chartAxis.MinorGridStyle);
            this.AddProperty(this, x => this.MinorGridStyle, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorGridStyle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorGridStyle_DisplayName));
            this.ComponentProperty(x => x.MinorGrid, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorGrid_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorGrid_DisplayName));
            this.MinorTickStyle = new LineStyleDesigner(chartAxis.MinorTickStyle);
            this.AddProperty(this, x => this.MinorTickStyle, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTickStyle_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTickStyle_DisplayName));
            this.ComponentProperty(x => x.MinorTicks, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTicks_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTicks_DisplayName));
            this.ComponentProperty(x => x.MinorUnit, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorUnit_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorUnit_DisplayName));
            this.ComponentProperty(x => x.MinorTickSize, Categories.Minor,
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTickSize_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MinorTickSize_DisplayName));
            // The four size limits (MaxHeight, MaxWidth, Height, Width) all use
            // PercentageConverter for display and entry in the grid.
            this.ComponentProperty(
                m => m.MaxHeight,
                Categories.Appearance,
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MaxHeight_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MaxHeight_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));
            this.ComponentProperty(
                m => m.MaxWidth,
                Categories.Appearance,
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_MaxWidth_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_MaxWidth_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));
            this.ComponentProperty(
                m => m.Height,
                Categories.Appearance,
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Height_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Height_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));
            this.ComponentProperty(
                m => m.Width,
                Categories.Appearance,
                new DisplayNameAttribute(Resources.Ddr.Resources.AxisDesigner_Width_DisplayName),
                new DescriptionAttribute(Resources.Ddr.Resources.AxisDesigner_Width_Description),
                new TypeConverterAttribute(typeof(PercentageConverter)));
        }

        /// <summary>
        /// Gets the style designer for labels of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleDesignerEx LabelStyle { get; private set; }

        /// <summary>
        /// Gets the style designer for title of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleDesignerEx TitleStyle { get; private set; }

        /// <summary>
        /// Gets the line style designer for line of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner LineStyle { get; private set; }

        /// <summary>
        /// Gets the line style designer for major grid lines of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner MajorGridStyle { get; private set; }

        /// <summary>
        /// Gets the line style designer for minor grid lines of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner MinorGridStyle { get; private set; }

        /// <summary>
        /// Gets the line style designer for major ticks of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner MajorTickStyle { get; private set; }

        /// <summary>
        /// Gets the line style designer for minor ticks of Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LineStyleDesigner MinorTickStyle { get; private set; }

        /// <summary>
        /// Gets or sets value that indicates how DateTime type is treated on Axis.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AxisDateMode DateMode
        {
            get
            {
                // DateMode has no side effects; reads and writes pass straight through to the
                // axis.
                return Component.DateMode;
            }

            set
            {
                Component.DateMode = value;
            }
        }

        /// <summary>
        /// Gets or sets value that indicates how processed with data of Axis. 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AxisType Type
        {
            get
            {
                return Component.Type;
            }

            set
            {
                // The axis is updated before TypeChanged fires, so handlers that read
                // Component.Type see the new value. The null-conditional call makes the setter
                // work when nothing is subscribed.
                Component.Type = value;
                this.TypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Type"/> property gets or sets its value.
        /// </summary>
        public event EventHandler<EventArgs> TypeChanged;

        /// <summary>
        /// Gets or sets a value that indicates whether the axis is logarithmic or linear.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ValueScaleType Scale
        {
            get
            {
                return Component.Scale;
            }

            set
            {
                // The new scale is stored on the axis first, because ScalePropertyChanged decides
                // what to do by reading Component.Scale.
                Component.Scale = value;
                this.ScalePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a <see cref="System.ComponentModel.PropertyDescriptor"/> of Format.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PropertyDescriptor Format { get; private set; }

        /// <summary>
        /// Gets or sets the title of an axis.
        /// </summary>
        public ExpressionInfo Title
        {
            get
            {
                // The owning PageReport is found through the designer host of the parent's site.
                // If the parent has no site, no host, or a root component that is not a
                // PageReport, report stays null and null is passed on as the report.
                var report = (this.Parent.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as
                                     System.ComponentModel.Design.IDesignerHost)?.RootComponent as
                         PageReport;
                // The localization key is built from the axis's index in the parent chart's
                // PlotArea.Axes; the second axis, for example, uses "Axis1.Title". The parent is
                // cast to the chart type, so this property assumes the parent is a chart.
                var index = ((Core.ReportItems.Chart.Definition.Chart)this.Parent).PlotArea.Axes.IndexOf(this.Component);
                // The lookup receives the axis's own Title, read back by index, together with
                // ExpressionInfo.FromString as the factory for building an ExpressionInfo value.
                return Win.Internal.DesignerUtilities.GetLocalizedValue(report?.Report, this.Parent.Name, $"Axis{index}.Title", ((Core.ReportItems.Chart.Definition.Chart)this.Parent).PlotArea.Axes[index].Title,
                new Win.Internal.DesignerUtilities.ValueFactory<ExpressionInfo>(ExpressionInfo.FromString));
            }

            set
            {
                var report = (this.Parent.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as
                                     System.ComponentModel.Design.IDesignerHost)?.RootComponent as
                         PageReport;
                var index = ((Core.ReportItems.Chart.Definition.Chart)this.Parent).PlotArea.Axes.IndexOf(this.Component);
                // When SetLocalizedValue returns false, the new title is written directly onto the
                // axis at the same index. When it returns true, the axis Title field is left
                // untouched.
                if (!Win.Internal.DesignerUtilities.SetLocalizedValue(report?.Report, this.Parent.Name, $"Axis{index}.Title", value))
                    ((Core.ReportItems.Chart.Definition.Chart)this.Parent).PlotArea.Axes[index].Title = value;
            }
        }

        /// <summary>
        /// Keeps the label format in step with the scale type. Switching to Percentage sets the
        /// format to "p0". Switching to any other scale clears the format only if it matches ^p\d*$
        /// (for example "p" or "p2"); any other format, such as "n2", is kept as the user set it.
        /// </summary>
        private void ScalePropertyChanged()
        {
            if (this.Component.Scale == ValueScaleType.Percentage)
            {
                // The format is set through the Format property descriptor captured in Initialize
                // rather than by assigning to the axis directly.
                this.Format.SetValue((this.Component), ExpressionInfo.Parse("p0"));
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(this.Component.Format, @"^p\d*$"))
            /* if scale type is changed to something other than Percentage, revert the format back to default */
            {
                // Reverting to an empty format only happens when the current format is one of the
                // percent patterns that this method itself would produce or that match the same
                // pattern.
                this.Format.SetValue((this.Component), ExpressionInfo.EmptyString);
            }
        }

        /// <summary>
        /// Builds the caption shown for the axis from its type and the localized axis word. When
        /// plots are assigned, their names are appended in brackets, separated by commas. For
        /// example, an axis with plots A and B gets "&lt;type&gt; &lt;axis word&gt; - [A, B]".
        /// </summary>
        internal override string GetDisplayName()
        {
            var displayName = $"{ this.Component.Type} {Resources.CommonResources.DvChartAxis}";

            // Plots is checked for null before Any, because Any throws on a null sequence. An
            // empty list leaves the caption without the bracketed part.
            if (this.Component.Plots != null)
            {
                if (Component.Plots.Any())
                    displayName += $" - [{string.Join(", ", Component.Plots)}]";
            }

            return displayName;
        }
    }
}
