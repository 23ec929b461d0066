using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr;
	/// <summary>
	/// Represents a plot symbols designer.
	/// </summary>
	internal class PlotSymbolsDesigner : ItemDesignerBase<PlotConfig>, IMappedStyleDesigner
	{
		/// <summary>
		/// Initializes this PlotSymbolsDesigner with a PlotConfig object.
		/// </summary>
		/// <param name="plotConfig">Object used to create design object</param>
		/// <param name="type">PlotChartType of parent plot</param>
		public PlotSymbolsDesigner(PlotConfig plotConfig, PlotChartType type) : base(plotConfig)
		{
			// Set default values if they are "inherit" 
			if (plotConfig.SymbolStyle.BorderWidth.Default.IsInheritedValue())
				plotConfig.SymbolStyle.BorderWidth.Default = ExpressionInfo.FromString("1pt");
			if (plotConfig.SymbolStyle.BorderStyle.Default.IsInheritedValue())
				plotConfig.SymbolStyle.BorderStyle.Default = ExpressionInfo.FromString("None");

			Line = new LineStyleDesigner(plotConfig.SymbolStyle, false, false, false);
			// we need to rewrite parent object for border attributes, to read/write style of the symbols instead of of the plot
			GrabProperties(Line);
			// Both branches add the same background colour style. For Scatter and RadarScatter,
			// the Symbols "Visible" flag is hidden from the grid, so it cannot be switched off
			// there.
			if (type != PlotChartType.Scatter && type != PlotChartType.RadarScatter)
			{
				GrabProperties(new StyleDesigner(plotConfig.SymbolStyle, new Styles[] { Styles.BackgroundColor }, false));
				AddProperty(Component, x => x.Symbols, Categories.Symbols, new DisplayNameAttribute("Visible"));
			}
			else
			{
				GrabProperties(new StyleDesigner(plotConfig.SymbolStyle, new Styles[] { Styles.BackgroundColor }, false));
				AddProperty(Component, x => x.Symbols, Categories.Symbols, new DisplayNameAttribute("Visible"), new BrowsableAttribute(false));
			}
			AddProperty(plotConfig, x => x.SymbolShape, Categories.Symbols, new DisplayNameAttribute("Shape"),
				new DescriptionAttribute(Ddr.Resources.PropertyPlotSymbolShapeDescription));
		}

		/// <summary>
		/// Gets or sets the symbol line border designer.
		/// </summary>
		public LineStyleDesigner Line { get; }

		/// <inheritdoc />
		public string GetParentPropertyName(PropertyDescriptor prop)
		{
			// workaround design issues with properties Symbols.Line
			try
			{
				return Line.GetParentPropertyName(prop);
			}
			catch 
			{
				return null;
			}
		}

		/// <inheritdoc />
		public string GetPropertyName(PropertyDescriptor prop)
		{
			// Line properties are mapped to their symbol style names, and every other property
			// keeps its own descriptor name.
			if (Line.GetProperties().Contains(prop))
				return Line.GetPropertyName(prop);

			return prop.Name;
		}
	}
}
