/*
 * Builds the property-grid surface for a whole chart. It wraps the chart model in child designers
 * and collection wrappers for the palette, plot area, header, footer, plots, dataset parameters,
 * filters and no-rows settings. It registers some model properties directly, and pulls in a subset
 * of the chart's background and border style entries. Page-break settings are added only outside
 * dashboard reports. The designer subscribes to the owning DvChartDesigner's component-change
 * notifications to rebuild the custom-palette wrapper, and it unsubscribes in Dispose.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using ModelHierarchy = Core.ReportItems.Chart.Definition.Chart;

	sealed class DvChartItemDesigner : ItemDesignerBase<ModelHierarchy>
	{
		/// <summary>
		/// The owning chart designer. It is kept so that Dispose can detach from the same
		/// notification service.
		/// </summary>
		private DvChartDesigner _chart;
		/// <summary>
		/// This is the same model as Component. It is held here so ComponentChanged can rebuild the
		/// palette wrapper from it.
		/// </summary>
		private ModelHierarchy _chartModel;

		public PlotCollection Plots { get; }
		public HeaderFooterDesigner Header { get; }
		public HeaderFooterDesigner Footer { get; }
		public PlotAreaDesigner PlotArea { get; }
		public BarDesigner Bar { get; }
		/// <summary>
		/// The setter is private because ComponentChanged replaces this wrapper after construction.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DesignColorExpressionCollection CustomPalette { get; private set; }
		public DatasetParameterCollection DataSetParameters { get; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public List<Filter> Filters { get; private set; }

		public NoRowsDesigner NoRows { get; }

		public DvChartItemDesigner(ModelHierarchy model, DvChartDesigner designer) : base(model)
		{
			_chartModel = model;
			_chart = designer;
			// The model's site is copied so that this designer shares the model's site.
			Site = model.Site;
			// The handler must be removed in Dispose, or the notification service keeps this
			// designer alive and keeps rebuilding its palette.
			designer.NotificationService.ComponentChanged += ComponentChanged;

			ComponentProperty(x => x.Palette);
			// The wrapper is built over the model's current CustomPalette collection, and
			// ComponentChanged rebuilds it the same way.
			CustomPalette = new DesignColorExpressionCollection(model.CustomPalette, model);
			AddProperty(this, x => x.CustomPalette,
				new System.ComponentModel.EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
				new System.ComponentModel.DescriptionAttribute(Resources.DvChartItemDesigner_CustomPalette_Description),
				new System.ComponentModel.DisplayNameAttribute(Resources.DvChartItemDesigner_CustomPalette_DisplayName));

			PlotArea = new PlotAreaDesigner(model.PlotArea, model, _chart);
			AddProperty(this, x => x.PlotArea,
				new System.ComponentModel.DescriptionAttribute(Resources.DvChartItemDesigner_PlotArea_Description),
				new System.ComponentModel.DisplayNameAttribute(Resources.DvChartItemDesigner_PlotArea_DisplayName));

			Header = new HeaderFooterDesigner(model.Header, model, _chart.Verbs, true);
			AddProperty(this, x => x.Header,
				new System.ComponentModel.DescriptionAttribute(Resources.DvChartItemDesigner_Header_Description),
				new System.ComponentModel.DisplayNameAttribute(Resources.DvChartItemDesigner_Header_DisplayName));

			Footer = new HeaderFooterDesigner(model.Footer, model, _chart.Verbs, false);
			AddProperty(this, x => x.Footer,
				new System.ComponentModel.DescriptionAttribute(Resources.DvChartItemDesigner_Footer_Description),
				new System.ComponentModel.DisplayNameAttribute(Resources.DvChartItemDesigner_Footer_DisplayName));
			
			// The plot collection also receives the chart designer, unlike the dataset-parameter
			// wrapper below.
			Plots = new PlotCollection(model.Plots, model, designer);
			AddProperty(this, x => x.Plots,
				new System.ComponentModel.DescriptionAttribute(Resources.DvChartItemDesigner_Plots_Description),
				new System.ComponentModel.DisplayNameAttribute(Resources.DvChartItemDesigner_Plots_DisplayName),
				new System.ComponentModel.EditorAttribute(typeof(PlotCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)));

			// Registered against the model rather than this designer, so edits go straight to the
			// chart definition.
			AddProperty(model, x => x.DataSetName, Categories.Data, Attributes.Get<System.ComponentModel.TypeConverterAttribute>(typeof(DataSetNameConverter)));

			DataSetParameters = new DatasetParameterCollection(model.DataSetParameters);
			AddProperty(this, x => x.DataSetParameters, Categories.Data);

			Filters = model.Filters.ToList();
			AddProperty(this, x => x.Filters,
				Categories.Data,
				new System.ComponentModel.EditorAttribute(typeof(FiltersUiTypeEditor<PageReportModel.ReportItem>), typeof(System.Drawing.Design.UITypeEditor))
				);

			// Dashboard reports get no PageBreakAtStart, PageBreakAtEnd or NewPage entries.
			if (!DesignerHelpers.IsDashboardReport(model))
			{
				AddProperty(model, x => x.PageBreakAtStart, Categories.Layout,
				new System.ComponentModel.DescriptionAttribute(Resources.DVChartItemDesigner_PageBreakAtStart_Description));
				AddProperty(model, x => x.PageBreakAtEnd, Categories.Layout,
				new System.ComponentModel.DescriptionAttribute(Resources.DVChartItemDesigner_PageBreakAtEnd_Description));
				AddProperty(model, x => x.NewPage, Categories.Layout);
			}
			NoRows = new NoRowsDesigner(model);
			AddProperty(this, x => x.NoRows, Categories.Data);

			AddProperty(model, x => x.AccessibleDescription, Categories.Misc);

			// Only the seven listed background and border style entries are pulled into this
			// designer's properties.
			GrabProperties(new StyleDesigner(model.Style, new[] {
				Styles.BackgroundColor,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.BackgroundGradientEndColor,
				Styles.BackgroundGradientType,
				Styles.BackgroundImage,
			}, false));
		}

		/// <summary>
		/// The wrapper is rebuilt on every component change, whatever the sender. This keeps it
		/// tracking whatever model.CustomPalette currently holds.
		/// </summary>
		private void ComponentChanged(object sender, System.EventArgs e)
		{
			CustomPalette = new DesignColorExpressionCollection(_chartModel.CustomPalette, _chartModel);
		}

		public override void Dispose()
		{
			// Unsubscribes before the base class disposes, undoing the subscription made in the
			// constructor.
			_chart.NotificationService.ComponentChanged -= ComponentChanged;
			base.Dispose();
		}
	}
}
