/*
 * Exposes a chart axis model in the property grid by registering descriptors, grouped into
 * categories, for the axis itself and for wrapper style designers created over its style objects.
 * Initialize must run first, because it stores the verbs, the axis and the parent report item
 * before registering anything. After that, the Type setter keeps LabelField registered only for X
 * axes and raises TypeChanged. ScalePropertyChanged, hooked to the Scale descriptor, keeps the
 * Format value in step with a percentage scale. GetDisplayName builds the node label from the axis
 * type and its plot names.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using System.Linq.Expressions;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using System.ComponentModel.Design.Serialization;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
	[Designer(typeof(DvChartPartDesigner), typeof(IDesigner))]
	[TypeConverter(typeof(Designers.Converters.AxisVisibilityConverter))]
	class AxisDesigner : ItemDesignerBase<Axis>, IReportItemChild, IDesignerVerbs
	{
		/// <summary>
		/// The base receives null, and the axis is supplied later by Initialize, so members that
		/// read Component depend on that call having been made.
		/// </summary>
		public AxisDesigner() : base(null)
		{
		}

		/// <summary>
		/// Set from the caller's collection in Initialize and null until then.
		/// </summary>
		public DesignerVerbCollection Verbs { get; private set; }

		/// <summary>
		/// Properties whose value is a wrapper designer or needs a custom setter are added on this
		/// designer through AddProperty(this, ...), while the others map straight to the axis
		/// through ComponentProperty.
		/// </summary>
		public void Initialize(Axis axis, ReportItem parent, DesignerVerbCollection verbs)
		{
			Verbs = verbs;
			Component = axis;
			Parent = parent;
			// The component Type entry is registered and then the designer's own Type is added
			// below it; the designer version rebuilds LabelField and raises TypeChanged when set.
			ComponentProperty(x => x.Type, Categories.Common,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisTypeDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartAxisType));
			AddProperty(this, x => Type, Categories.Common,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisTypeDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartAxisType));
			// DateMode is a pass-through property of this designer that reads and writes
			// Component.DateMode.
			AddProperty(this, x => DateMode, Categories.Common,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartDateModeDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartDateMode));
			ComponentProperty(x => x.Plots, Categories.Common,
				new EditorAttribute(typeof(DvChartAxisPropertyEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(PlotListConverter)));
			// Title, like Format and Scale, is kept as a descriptor in a public property rather
			// than only registered.
			Title = ComponentProperty(x => x.Title, Categories.Title);
			// Style designers wrap the axis style objects and expose only the listed style groups.
			TitleStyle = new StyleDesignerEx(axis.TitleStyle,
				Styles.Color,
				Styles.Font,
				Styles.Padding,
				Styles.TextDecoration
				);
			// The grid shows the StyleDesignerEx wrapper rather than the raw axis style, so only
			// the style groups passed above are visible.
			AddProperty(this, x => x.TitleStyle, Categories.Title);
			ComponentProperty(x => x.OverlappingLabels, Categories.Layout);
			ComponentProperty(x => x.Origin, Categories.Layout);
			ComponentProperty(x => x.Position, Categories.Layout,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisPositionDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartAxisPosition));
			ComponentProperty(x => x.Reversed, Categories.Layout);
			ComponentProperty(x => x.AxisLine, Categories.Line);
			// The axis line, both grids and both tick marks all use LineStyleDesigner with the
			// same three false arguments.
			LineStyle = new LineStyleDesigner(axis.LineStyle, false, false, false);
			AddProperty(this, x => x.LineStyle, Categories.Line);
			ComponentProperty(x => x.Labels, Categories.Labels,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisShowLabelsDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartAxisShowLabels));
			LabelStyle = new StyleDesignerEx(axis.LabelStyle,
				Styles.Color,
				Styles.Font,
				Styles.Padding,
				Styles.TextDecoration,
				Styles.WritingMode
				);
			AddProperty(this, x => x.LabelStyle, Categories.Labels);
			ComponentProperty(x => x.LabelRowCount, Categories.Labels, new TypeConverterAttribute(typeof(LabelRowCountConverter)));
			// This descriptor is kept so that ScalePropertyChanged can write the axis format
			// through it instead of assigning Component.Format directly.
			Format = ComponentProperty(x => x.Format, Categories.Labels, Attributes.Get<TypeConverterAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<Tools.FormatExpressionInfoConverter>)), Attributes.Get<EditorAttribute>(typeof(Tools.FormatUITypeEditor)));
			ComponentProperty(x => x.LabelAngle, Categories.Labels, new TypeConverterAttribute(typeof(LabelAngleConverter)));
			ComponentProperty(x => x.LogBase, Categories.Scale);
			// MaxConverter throws when a constant Max typed here evaluates below a non-empty Min,
			// while an empty Max or an expression passes unchecked.
			ComponentProperty(x => x.Max, Categories.Scale, new TypeConverterAttribute(typeof(MaxConverter)));
			ComponentProperty(x => x.Min, Categories.Scale, new TypeConverterAttribute(typeof(MinConverter)));
			// Kept so percentage scale can rewrite the Format property through its descriptor.
			Scale = AddProperty(axis, x => x.Scale, Categories.Scale);
			// Reacts to Scale changes made through this descriptor on the axis.
			Scale.AddValueChanged(axis, ScalePropertyChanged);

			MajorGridStyle = new LineStyleDesigner(axis.MajorGridStyle, false, false, false);
			AddProperty(this, x => x.MajorGridStyle, Categories.Major);
			ComponentProperty(x => x.MajorGrid, Categories.Major);
			MajorTickStyle = new LineStyleDesigner(axis.MajorTickStyle, false, false, false);
			AddProperty(this, x => x.MajorTickStyle, Categories.Major);
			ComponentProperty(x => x.MajorTicks, Categories.Major);
			ComponentProperty(x => x.MajorUnit, Categories.Major);
			ComponentProperty(x => x.MajorTickSize, Categories.Major);

			MinorGridStyle = new LineStyleDesigner(axis.MinorGridStyle, false, false, false);
			AddProperty(this, x => x.MinorGridStyle, Categories.Minor);
			ComponentProperty(x => x.MinorGrid, Categories.Minor);
			MinorTickStyle = new LineStyleDesigner(axis.MinorTickStyle, false, false, false);
			AddProperty(this, x => x.MinorTickStyle, Categories.Minor);
			ComponentProperty(x => x.MinorTicks, Categories.Minor);
			ComponentProperty(x => x.MinorUnit, Categories.Minor);
			ComponentProperty(x => x.MinorTickSize, Categories.Minor);

			ComponentProperty(m => m.MaxHeight, Categories.Appearance,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisMaxHeightDescription),
				new TypeConverterAttribute(typeof(PercentageConverter)));
			ComponentProperty(m => m.MaxWidth, Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisMaxWidthDescription), new TypeConverterAttribute(typeof(PercentageConverter)));
			ComponentProperty(m => m.Height, Categories.Appearance,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisHeightDescription),
				new TypeConverterAttribute(typeof(PercentageConverter)));
			ComponentProperty(m => m.Width, Categories.Appearance,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisWidthDescription),
				new TypeConverterAttribute(typeof(PercentageConverter)));

			// LabelField is shown only for category axes; the Type setter keeps this in step.
			if (axis.Type == AxisType.X)
			{
				ComponentProperty(m => m.LabelField, Categories.Labels,
					new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisLabelFieldDescription));
			}
		}

		public StyleDesignerEx LabelStyle { get; private set; }
		public StyleDesignerEx TitleStyle { get; private set; }
		public LineStyleDesigner LineStyle { get; private set; }
		public LineStyleDesigner MajorGridStyle { get; private set; }
		public LineStyleDesigner MinorGridStyle { get; private set; }
		public LineStyleDesigner MajorTickStyle { get; private set; }
		public LineStyleDesigner MinorTickStyle { get; private set; }
		/// <summary>
		/// Reads and writes the axis directly with no validation of its own.
		/// </summary>
		public AxisDateMode DateMode { get { return Component.DateMode; } set { Component.DateMode = value; } }
		/// <summary>
		/// Refreshes the whole grid, since a type change adds or removes LabelField.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public AxisType Type
		{
			get => Component.Type;
			set
			{
				// The axis is updated before LabelField is reconsidered, so the check below sees
				// the new type.
				Component.Type = value;
				// Removed first so switching between category types never registers LabelField
				// twice.
				RemoveProperty("LabelField");
				// Switching from X to another type leaves LabelField removed; switching back to X
				// adds it again.
				if (Component.Type == AxisType.X)
				{
					ComponentProperty(m => m.LabelField, Categories.Labels,
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartAxisLabelFieldDescription));
				}
				// Raised only after the property list has been adjusted, so handlers see
				// LabelField in its new state.
				TypeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler<EventArgs> TypeChanged;
		/// <summary>
		/// Assigned from AddProperty on the axis during Initialize; ScalePropertyChanged is
		/// attached to it there.
		/// </summary>
		public PropertyDescriptor Scale { get; private set; }
		public PropertyDescriptor Format { get; private set; }
		public PropertyDescriptor Title { get; private set; }
		/// <summary>
		/// The report item passed to Initialize, needed by IReportItemChild.
		/// </summary>
		public ReportItem Parent { get; private set; }

		/// <summary>
		/// For example, setting Scale to Percentage turns any Format into p0, and setting it back
		/// clears a Format of "p", "p0" or "p2", while "n2" or "p0 %" fail the ^p\d*$ match and are
		/// left as they are.
		/// </summary>
		private void ScalePropertyChanged(object sender, EventArgs e)
		{
			// Percentage scale forces "p0" format, for example 0.25 shows as 25 %.
			if (Component.Scale == ValueScaleType.Percentage)
			{
				// Written through the descriptor, so the change goes through the same path as an
				// edit made in the grid.
				Format.SetValue(Component, ExpressionInfo.Parse("p0"));
			}
			else if (Regex.IsMatch((string)Component.Format, @"^p\d*$"))
			{
				// Clearing to an empty string means a percent format left over from the percentage
				// scale is not kept on a linear or other scale.
				Format.SetValue(Component, ExpressionInfo.EmptyString);
			}
		}

		internal override string GetDisplayName()
		{
			// For example "Y Axis - [Plot1, Plot2]"; the plot list is left off when null or empty.
			var text = $"{Component.Type} {CommonResources.DvChartAxis}";
			// A null list is checked separately, so Any is never called on null.
			if (Component.Plots != null)
			{
				if (Component.Plots.Any())
				{
					// Plot names appear in list order, separated by a comma and a space.
					text += $" - [{string.Join(", ", Component.Plots)}]";
				}
			}
			return text;
		}
	}
}
