/*
 * Builds the property-grid view of one chart plot. Initialize attaches the plot model and its
 * parent report item, then creates child designers for encodings, config, line style, labels and
 * symbols. The encodings and config properties are merged into this designer, while line style,
 * labels and symbols appear as nested objects. When data unpivoting is switched on, the config
 * designer's event clears the encodings' detail and color values. Renaming a plot checks the name
 * against the chart's plots and updates axis references before changing the model.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	[Designer(typeof(DvChartPartDesigner))]
	[TypeConverter(typeof(PlotVisibilityConverter))]
	internal class PlotDesigner : ItemDesignerBase<Plot>, IReportItemChild, IComponent, IDisposable, IDesignerVerbs
	{
		/// <summary>
		/// The base receives null, so Component, Parent and the child designers are only set once
		/// Initialize runs.
		/// </summary>
		public PlotDesigner() : base(null)
		{
		}

		public DesignerVerbCollection Verbs { get; private set; }

		/// <summary>
		/// Initializes this plot designer with the given Plot object.
		/// </summary>
		/// <param name="plot">Object to create design object around</param>
		/// <param name="parent">Parent object to chart</param>
		public void Initialize(Plot plot, ReportItem parent, DesignerVerbCollection verbs)
		{
			Verbs = verbs;
			Parent = parent;
			Component = plot;
			AddProperty(plot.Config.Tooltip, x => x.Template, Categories.Common,
				new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
				new TypeConverterAttribute(typeof(DvChartTemplateConverter)));
			AddProperty(this, x => x.Name, Categories.Common, 
				new DescriptionAttribute(Ddr.Resources.PropertyDvChartPlotNameDescription), 
				new DisplayNameAttribute(Ddr.Resources.PropertyDvChartPlotName),
				new TypeConverterAttribute(typeof(NameConverter))
			);
			ComponentProperty(x => x.Type, 
				Categories.Config, 
				new DescriptionAttribute(Ddr.Resources.PropertyDvChartPlotTypeDescription),
				new DisplayNameAttribute(Ddr.Resources.PropertyDvChartPlotType));

			// The chart type and subtype passed here choose how new value fields are created and
			// whether new details stack or cluster.
			Encodings = new PlotEncodingsDesigner(plot.Encodings, Parent, plot.PlotChartType, plot.PlotChartSubtype);
			GrabProperties(Encodings);

			Config = new PlotConfigDesigner(plot.Config, parent, plot);
			Config.OnUnpivotDataChanged += (by, cb) =>
			{
				// Only switching unpivoting on clears anything; switching it off leaves details
				// and colors as they are.
				if (Config.UnpivotData)
				{
					Encodings.Details.ClearWithNotify();
					Encodings.Color.Values.ClearWithNotify();
				}
			};
			GrabProperties(Config);

			LineStyle = new LineStyleDesigner(plot.Config.Style, true, false, true);
			AddProperty(this, x => x.LineStyle, Categories.Common);

			Labels = new PlotLabelsDesigner(plot.Config, plot);
			AddProperty(this, x => x.Labels, Categories.Common);

			Symbols = new PlotSymbolsDesigner(plot.Config, plot.PlotChartType);
			AddProperty(this, x => x.Symbols, Categories.Common);
		}
		public PlotEncodingsDesigner Encodings { get; private set; }
		public PlotConfigDesigner Config { get; private set; }
		public LineStyleDesigner LineStyle { get; private set; }
		public PlotSymbolsDesigner Symbols { get; private set; }
		public PlotLabelsDesigner Labels { get; private set; }

		public ReportItem Parent { get; private set; }
		/// <summary>
		/// The name of the plot.
		/// </summary>
		public string Name
		{
			get
			{
				return Component.Name;
			}
			set
			{
				// A name with leading or trailing whitespace is ignored rather than rejected, so "
				// Plot1" leaves the name unchanged.
				if (value != value.Trim())
					return;

				if (Parent is Chart chart)
				{
					// scan all plots
					foreach (var plot in chart.Plots)
					{
						// The comparison uses string equality, so it is ordinal and
						// case-sensitive: "plot1" and "Plot1" are different names.
						if (plot.Name == value)
							throw new Exception(Ddr.Resources.NotUniquePlotName);
					}
					// scan plots in axes
					foreach (var axis in chart.PlotArea.Axes.Where(a => a.Plots.Contains(Component.Name)))
					{
						// The Where filter already guarantees a match, and only the first
						// occurrence of the old name in each axis is replaced.
						var index = axis.Plots.IndexOf(Component.Name);
						if (index != -1)
							axis.Plots[index] = value;
					}
				}

				// When Parent is not a Chart, the name is set with no uniqueness check and no axis
				// update.
				Component.Name = value;
			}
		}

		internal override string GetDisplayName()
		{
			return CommonResources.DvChartPlot + " - " + Name;
		}
	}

	class NameConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			var val = value as string;
			// Null, non-string and empty values throw. A whitespace-only string passes here but is
			// then ignored by the Name setter.
			if (string.IsNullOrEmpty(value as string))
				throw new ArgumentOutOfRangeException(string.Format(Ddr.Resources.EmptyName));
			return val;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Every source type is reported as convertible, so a non-string value fails in
			// ConvertFrom instead.
			return true;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return true;
		}
	}
}
