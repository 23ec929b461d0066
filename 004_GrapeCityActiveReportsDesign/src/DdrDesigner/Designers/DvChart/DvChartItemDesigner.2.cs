/*
 * Builds the property-grid view of a chart report item by registering designer-side properties
 * that wrap parts of the chart model. The constructor creates child designers for the plot area,
 * header, footer, plots, global legend and bar, and creates the header, footer and legend as host
 * components named after the chart's site name. It then registers these with display attributes,
 * alongside data, layout and style properties read straight from the model. A handler for the
 * designer's component-changed notifications rebuilds the custom palette wrapper from the model,
 * and Dispose detaches that handler.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal sealed class DvChartItemDesigner : ItemDesignerBase<Chart>
	{
        /// <summary>
        /// Set once in the constructor to a new list built by ToList over the model's filters, so
        /// adding or removing entries here does not change the model's own collection.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        public DvChartItemDesigner(Chart dvChart, DvChartDesigner designer)
            : base(dvChart)
		{
		    _chartModel = dvChart;
			_chart = designer;
		    Site = dvChart.Site;
            // The notification service keeps this designer referenced through the handler until
            // Dispose removes it.
            designer.NotificationService.ComponentChanged += ComponentChanged;

			#region Properties

			ComponentProperty(c => (object) c.Palette);
		    CustomPalette = new DesignColorExpressionCollection(dvChart.CustomPalette, dvChart);
			AddProperty(this, x => x.CustomPalette, 
				new EditorAttribute(typeof(PaletteColorEditor),
					typeof(UITypeEditor)));

			PlotArea = new PlotAreaDesigner(dvChart.PlotArea,dvChart,_chart);

			// For a chart sited as Chart1, this gives the header component the name Chart1_Header;
			// the footer and legend follow the same pattern with their own suffixes.
			var hName = Component.Site.Name + "_Header";
			var h = designer.DesignerHost.CreateComponent(typeof(HeaderFooterDesigner), hName) as HeaderFooterDesigner;
		    // The final argument is true here and false for the footer below, and it is the only
		    // difference between the two Initialize calls.
		    h.Initialize(dvChart.Header, dvChart, _chart.Verbs, true);

			Header = h;

			var fName = Component.Site.Name + "_Footer";
			var f = designer.DesignerHost.CreateComponent(typeof(HeaderFooterDesigner), fName) as HeaderFooterDesigner;
		    f.Initialize(dvChart.Footer, dvChart, _chart.Verbs, false);

			Footer = f;

		    // Plots, unlike the header, footer and legend, is not created through the designer
		    // host and gets no site name of its own.
		    Plots = new PlotCollection(dvChart.Plots,dvChart,designer);

			var glName = Component.Site.Name + "_GlobalLegend";
			var dlg = designer.DesignerHost.CreateComponent(typeof(GlobalLegendDesigner), glName) as GlobalLegendDesigner;
		    dlg.Initialize(dvChart.Legend, dvChart, _chart.Verbs);

		    GlobalLegend = dlg;

		    Bar = new BarDesigner(dvChart.Bar);

            AddProperty(this, x => x.PlotArea,
                new DescriptionAttribute(Resources.PropertyDvChartPlotAreaDescription),
                new DisplayNameAttribute(Resources.PropertyDvChartPlotArea));

            AddProperty(this, x => x.Header,
                new DescriptionAttribute(Resources.PropertyDvChartHeaderDescription),
                new DisplayNameAttribute(Resources.PropertyDvChartHeader));

            AddProperty(this, x => x.Footer,
                new DescriptionAttribute(Resources.PropertyDvChartFooterDescription),
                new DisplayNameAttribute(Resources.PropertyDvChartFooter));
            AddProperty(this, x => x.Plots,
                new DescriptionAttribute(Resources.PropertyDvChartPlotsDescription),
                new DisplayNameAttribute(Resources.PropertyDvChartPlots),
                new EditorAttribute(typeof(PlotCollectionEditor),
                    typeof(UITypeEditor)));
            AddProperty(this, x => x.GlobalLegend);

            AddProperty(this, x => x.Bar,
                Categories.Design);

            #region Data

           AddProperty(dvChart, x => (object) x.DataSetName,
                Categories.Data, Attributes.Get<TypeConverterAttribute>(typeof(DataSetNameConverter)));

            DataSetParameters = new DatasetParameterCollection(dvChart.DataSetParameters);
            AddProperty(this, x => x.DataSetParameters,
                Categories.Data);

			// FiltersUiTypeEditor edits this list, not dvChart.Filters.
			Filters = dvChart.Filters.ToList();
            AddProperty(this, x => x.Filters,
				Categories.Data,
				new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)),
				new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
				new DisplayNameAttribute(CommonResources.PropertyFilters)
				);
			#endregion
			#region Layout
			// PageBreakAtStart and PageBreakAtEnd are registered only when the chart is not in a
			// dashboard report. NewPage below is registered in both cases.
			if (!_chartModel.IsDashboardReport())
			{
				AddProperty(dvChart, x => (object)x.PageBreakAtStart,
					new DescriptionAttribute(Resources.PropertyPageBreakAtDVChartStartDescription), Categories.Layout);
				AddProperty(dvChart, x => (object)x.PageBreakAtEnd,
					new DescriptionAttribute(Resources.PropertyPageBreakAtDVChartEndDescription), Categories.Layout);
			}
			AddProperty(dvChart, x => (object)x.NewPage,
				new DisplayNameAttribute(Resources.PropertyNewPage),
				new DescriptionAttribute(Resources.PropertyNewPageDescription), Categories.Layout);
			#endregion
			NoRows = new NoRowsDesigner(dvChart);
			AddProperty(this, x => x.NoRows, Categories.Data);
			AddProperty(dvChart, x => (object)x.AccessibleDescription,
				Categories.Misc, new DescriptionAttribute(Resources.PropertyAccessibleDescriptionDescription));

			#endregion

			#region Style

			// Only the listed style entries are pulled into this designer's properties; other
			// members of the chart style stay hidden from the grid.
			GrabProperties(new StyleDesigner(dvChart.Style, new[] {
				Styles.BackgroundColor,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.BackgroundGradientEndColor,
				Styles.BackgroundGradientType,
				Styles.BackgroundImage,
				Styles.Direction,
				Styles.WritingMode,
				Styles.Language,
				Styles.UnicodeBiDi,
				Styles.Calendar,
				Styles.NumeralLanguage,
				Styles.NumeralVariant }, false));
			#endregion
		}

		/// <summary>
		/// The handler ignores its sender and event arguments, so a change to any component
		/// replaces CustomPalette with a new wrapper over the model's current palette.
		/// </summary>
		void ComponentChanged(object sender, System.EventArgs e)
		{
            CustomPalette = new DesignColorExpressionCollection(_chartModel.CustomPalette, _chartModel);
        }

		public override void Dispose()
		{
		    // The handler is removed from the same _chart service it was added to, and this
		    // happens before base disposal runs.
		    _chart.NotificationService.ComponentChanged -= ComponentChanged;
            base.Dispose();
		}
	}
}
